/*
 * Reads numeric readings from a serial device, checks each one and shows running statistics for
 * the samples collected so far. Connecting sets up the MSComm control and hooks OnComm. Each
 * receive event reads the input buffer, and ProcessResponseText uses AnalyseData to validate the
 * text before adding good values to arrData and the list box. CalculateData then works out the
 * mean, the sample standard deviation and the ±1, ±2 and ±3 S.D. bands. arrData is shared by the
 * statistics, both clipboard exports and SetStateOfControls, which runs on every idle pass. The
 * port number is read from isolated storage at construction and written back on close.
 */
using System;
using System.Data;
using System.Drawing;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using IsolatedStorage;

namespace Spc
{
	public class FormMain : System.Windows.Forms.Form
	{
		private IsolatedStorage.ConfigurationManager config;
		private AxMSCommLib.AxMSComm com;
		private System.Windows.Forms.Button btn_connect;
		private System.Windows.Forms.Button btn_disconnect;
		private System.Windows.Forms.Button btn_clear;
		private System.Windows.Forms.Button btn_graph;
		private System.Windows.Forms.MenuStrip menuMain;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ListBox listSamples;
		private System.Windows.Forms.Label lblSample;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.Label lblNoSamples;
		private System.Windows.Forms.TextBox txtNoSamples;
		private System.Windows.Forms.TextBox txtXbar;
		private System.Windows.Forms.Label lblXbar;
		private System.Windows.Forms.TextBox txtSD;
		private System.Windows.Forms.Label lblSD;
		private System.Windows.Forms.TextBox txtMSD1;
		private System.Windows.Forms.Label lblSD1;
		private System.Windows.Forms.TextBox txtPSD1;
		private System.Windows.Forms.TextBox txtPSD2;
		private System.Windows.Forms.TextBox txtMSD2;
		private System.Windows.Forms.Label lblSD2;
		private System.Windows.Forms.TextBox txtPSD3;
		private System.Windows.Forms.TextBox txtMSD3;
		private System.Windows.Forms.Label lblSD3;
		private System.Windows.Forms.Label lblMSD;
		private System.Windows.Forms.Label lblPSD;
		/// <summary>
		/// Accepted readings, held as boxed doubles in the order they arrived; index i matches list
		/// box row i.
		/// </summary>
		private ArrayList arrData;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;

		private System.Windows.Forms.Label Message;

		private int m_nComPort;

		/// <summary>
		/// True from a connect until the first receive event has been handled; while it is true,
		/// invalid text is dropped without a message box. It is also cleared when setting the port
		/// number or opening the port throws.
		/// </summary>
		private bool m_bFirst;
		private System.Windows.Forms.PrintPreviewDialog printPreviewDialog1;
		private ToolStripMenuItem copyToClipboardToolStripMenuItem;
		private ToolStripMenuItem copyToClipboardTextToolStripMenuItem;
		private PrintDialog printDialog1;

		public FormMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Icon = Properties.Resources.Icon1;

			this.printPreviewDialog1 = new System.Windows.Forms.PrintPreviewDialog();
			// 
			// printPreviewDialog1
			// 
			this.printPreviewDialog1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
			this.printPreviewDialog1.ClientSize = new System.Drawing.Size(400, 300);
			this.printPreviewDialog1.Enabled = true;
			this.printPreviewDialog1.Name = "printPreviewDialog1";
			this.printPreviewDialog1.Visible = false;

			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.printDialog1.UseEXDialog = true;

			//
			// Initialize configuration parameters from isolated storage
			//
			config = IsolatedStorage.ConfigurationManager.GetConfigurationManager(Application.ProductName);
			// The COM port defaults to 1 when none has been saved. It is written back in
			// FormMain_FormClosing.
			m_nComPort = config.ReadInteger("ComPort", 1);

			arrData = new ArrayList();

			// Runs after every pass of the message loop, so buttons and menus follow the port
			// state and sample count without each handler updating them.
			Application.Idle += delegate { SetStateOfControls(); };

			// With arrData still empty, this only blanks the result boxes.
			CalculateData();
		}

		public void SetStateOfControls()
		{
			// Setup is disabled while the port is open, so a new port number can only be picked
			// while disconnected and takes effect on the next connect.
			if (com.PortOpen)
			{
				setupToolStripMenuItem.Enabled = false;
				btn_connect.Enabled = false;
				btn_disconnect.Enabled = true;
			}
			else
			{
				setupToolStripMenuItem.Enabled = true; 
				btn_connect.Enabled = true;
				btn_disconnect.Enabled = false;
			}

			// Copying needs at least two samples, the same threshold that CalculateData and both
			// copy handlers check.
			copyToClipboardToolStripMenuItem.Enabled = arrData.Count > 1;
			copyToClipboardTextToolStripMenuItem.Enabled = arrData.Count > 1;
		}

		private void ConnectComPort()
		{
			// Closes an open port first, so the port number and settings below are applied to a
			// closed port.
			if (com.PortOpen)
			{
				com.PortOpen = false;
			}

			
			m_bFirst = true;

			try
			{
				// If this throws, the message is shown but the method carries on and still tries
				// to configure and open the port.
				com.CommPort = (short)m_nComPort;
			}
			catch (Exception)
			{
				MessageBox.Show(
					"To enable connection, make sure that power is on and the serial cable is connected.",
					this.Text,
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				m_bFirst = false;
			}

			// With a threshold of 1, the control raises OnComm as soon as a single character has
			// been received.
			com.RThreshold = 1;


			//Set parameters
			com.Settings = "4800,e,7,2";


			com.RTSEnable = true;
			com.Handshaking = MSCommLib.HandshakeConstants.comRTS;
			com.InputMode = MSCommLib.InputModeConstants.comInputModeText;
			// Text mode makes Input return a string, which the cast in OnComm depends on; an
			// InputLen of 0 makes one read of Input drain the whole buffer.
			com.InputLen = 0;
			com.NullDiscard = false;

			// This runs on every connect, so the handler is removed first to keep it to one.
			com.OnComm -= new System.EventHandler(this.OnComm);
			com.OnComm += new System.EventHandler(this.OnComm);


			//Open the port
			try
			{
				com.PortOpen = true;
			}
			catch (Exception)
			{
				MessageBox.Show(
					"To enable connection, make sure that power is on and the serial cable is connected.",
					this.Text,
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				m_bFirst = false;
			}
		}

		private void DisconnectComPort()
		{
			if (com.PortOpen)
			{
				com.PortOpen = false;
				Message.Text = "";
			}
		}

		private void OnComm(object sender, EventArgs e)
		{
			// Blocks the UI thread for 200 ms so more characters can collect after the first one
			// triggers the event, before Input drains the buffer.
			Thread.Sleep(200);

			if (com.InBufferCount > 0)
			{
				// Any exception from parsing or adding the reading is swallowed; m_bFirst is still
				// cleared and the statistics are still recomputed.
				try
				{
					ProcessResponseText((string)com.Input);
				}
				catch (Exception)
				{
				}
				m_bFirst = false;
				CalculateData();
			}
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.Message = new System.Windows.Forms.Label();
			this.btn_disconnect = new System.Windows.Forms.Button();
			this.btn_connect = new System.Windows.Forms.Button();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToClipboardTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuMain = new System.Windows.Forms.MenuStrip();
			this.btn_clear = new System.Windows.Forms.Button();
			this.btn_graph = new System.Windows.Forms.Button();
			this.listSamples = new System.Windows.Forms.ListBox();
			this.lblSample = new System.Windows.Forms.Label();
			this.lblValue = new System.Windows.Forms.Label();
			this.lblNoSamples = new System.Windows.Forms.Label();
			this.txtNoSamples = new System.Windows.Forms.TextBox();
			this.txtXbar = new System.Windows.Forms.TextBox();
			this.lblXbar = new System.Windows.Forms.Label();
			this.txtSD = new System.Windows.Forms.TextBox();
			this.lblSD = new System.Windows.Forms.Label();
			this.txtMSD1 = new System.Windows.Forms.TextBox();
			this.lblSD1 = new System.Windows.Forms.Label();
			this.txtPSD1 = new System.Windows.Forms.TextBox();
			this.txtPSD2 = new System.Windows.Forms.TextBox();
			this.txtMSD2 = new System.Windows.Forms.TextBox();
			this.lblSD2 = new System.Windows.Forms.Label();
			this.txtPSD3 = new System.Windows.Forms.TextBox();
			this.txtMSD3 = new System.Windows.Forms.TextBox();
			this.lblSD3 = new System.Windows.Forms.Label();
			this.lblMSD = new System.Windows.Forms.Label();
			this.lblPSD = new System.Windows.Forms.Label();
			this.com = new AxMSCommLib.AxMSComm();
			this.menuMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.com)).BeginInit();
			this.SuspendLayout();
			// 
			// Message
			// 
			this.Message.BackColor = System.Drawing.Color.Transparent;
			this.Message.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Message.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Message.ForeColor = System.Drawing.Color.MidnightBlue;
			this.Message.Location = new System.Drawing.Point(113, 230);
			this.Message.Name = "Message";
			this.Message.Size = new System.Drawing.Size(280, 23);
			this.Message.TabIndex = 18;
			this.Message.Visible = false;

			// 
			// btn_disconnect
			// 
			this.btn_disconnect.Location = new System.Drawing.Point(22, 110);
			this.btn_disconnect.Name = "btn_disconnect";
			this.btn_disconnect.Size = new System.Drawing.Size(105, 23);
			this.btn_disconnect.TabIndex = 2;
			this.btn_disconnect.Text = "&No More Data";
			this.btn_disconnect.Click += new System.EventHandler(this.btn_disconnect_Click);
			// 
			// btn_connect
			// 
			this.btn_connect.Location = new System.Drawing.Point(22, 68);
			this.btn_connect.Name = "btn_connect";
			this.btn_connect.Size = new System.Drawing.Size(105, 25);
			this.btn_connect.TabIndex = 1;
			this.btn_connect.Text = "&Gather Data";
			this.btn_connect.Click += new System.EventHandler(this.btn_connect_Click);
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.setupToolStripMenuItem,
				this.printToolStripMenuItem,
				this.toolStripSeparator1,
				this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// setupToolStripMenuItem
			// 
			this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
			this.setupToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
			this.setupToolStripMenuItem.Text = "&Setup";
			this.setupToolStripMenuItem.Click += new System.EventHandler(this.setupToolStripMenuItem_Click);
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			this.printToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
			this.printToolStripMenuItem.Text = "&Print";
			this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(101, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(104, 22);
			this.exitToolStripMenuItem.Text = "&Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.copyToClipboardToolStripMenuItem,
				this.copyToClipboardTextToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
			this.editToolStripMenuItem.Text = "&Edit";
			// 
			// copyToClipboardToolStripMenuItem
			// 
			this.copyToClipboardToolStripMenuItem.Name = "copyToClipboardToolStripMenuItem";
			this.copyToClipboardToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
			this.copyToClipboardToolStripMenuItem.Text = "&Copy to Clipboard (CSV format)";
			this.copyToClipboardToolStripMenuItem.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.aboutToolStripMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// aboutToolStripMenuItem
			// 
			this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
			this.aboutToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
			this.aboutToolStripMenuItem.Text = "&About...";
			this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
			// 
			// menuMain
			// 
			this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.editToolStripMenuItem,
				this.helpToolStripMenuItem});
			this.menuMain.Location = new System.Drawing.Point(0, 0);
			this.menuMain.Name = "menuMain";
			this.menuMain.Size = new System.Drawing.Size(573, 24);
			this.menuMain.TabIndex = 19;
			this.menuMain.Text = "menu";
			// 
			// btn_clear
			// 
			this.btn_clear.Location = new System.Drawing.Point(22, 150);
			this.btn_clear.Name = "btn_clear";
			this.btn_clear.Size = new System.Drawing.Size(105, 23);
			this.btn_clear.TabIndex = 3;
			this.btn_clear.Text = "&Clear Data";
			this.btn_clear.Click += new System.EventHandler(this.btn_clear_Click);
			// 
			// btn_graph
			// 
			this.btn_graph.Location = new System.Drawing.Point(22, 190);
			this.btn_graph.Name = "btn_graph";
			this.btn_graph.Size = new System.Drawing.Size(105, 23);
			this.btn_graph.TabIndex = 4;
			this.btn_graph.Text = "&Graph";
			this.btn_graph.Click += new System.EventHandler(this.btn_graph_Click);
			// 
			// listSamples
			// 
			this.listSamples.FormattingEnabled = true;
			this.listSamples.Location = new System.Drawing.Point(147, 54);
			this.listSamples.Name = "listSamples";
			this.listSamples.Size = new System.Drawing.Size(185, 173);
			this.listSamples.TabIndex = 20;
			// 
			// lblSample
			// 
			this.lblSample.AutoSize = true;
			this.lblSample.Location = new System.Drawing.Point(151, 37);
			this.lblSample.Name = "lblSample";
			this.lblSample.Size = new System.Drawing.Size(52, 13);
			this.lblSample.TabIndex = 21;
			this.lblSample.Text = "Sample #";
			// 
			// lblValue
			// 
			this.lblValue.AutoSize = true;
			this.lblValue.Location = new System.Drawing.Point(246, 37);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(34, 13);
			this.lblValue.TabIndex = 22;
			this.lblValue.Text = "Value";
			// 
			// lblNoSamples
			// 
			this.lblNoSamples.AutoSize = true;
			this.lblNoSamples.Location = new System.Drawing.Point(407, 57);
			this.lblNoSamples.Name = "lblNoSamples";
			this.lblNoSamples.Size = new System.Drawing.Size(79, 13);
			this.lblNoSamples.TabIndex = 23;
			this.lblNoSamples.Text = "No. of Samples";
			this.lblNoSamples.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtNoSamples
			// 
			this.txtNoSamples.Location = new System.Drawing.Point(492, 54);
			this.txtNoSamples.Name = "txtNoSamples";
			this.txtNoSamples.ReadOnly = true;
			this.txtNoSamples.Size = new System.Drawing.Size(58, 20);
			this.txtNoSamples.TabIndex = 24;
			// 
			// txtXbar
			// 
			this.txtXbar.Location = new System.Drawing.Point(492, 80);
			this.txtXbar.Name = "txtXbar";
			this.txtXbar.ReadOnly = true;
			this.txtXbar.Size = new System.Drawing.Size(58, 20);
			this.txtXbar.TabIndex = 26;
			// 
			// lblXbar
			// 
			this.lblXbar.AutoSize = true;
			this.lblXbar.Location = new System.Drawing.Point(407, 83);
			this.lblXbar.Name = "lblXbar";
			this.lblXbar.Size = new System.Drawing.Size(78, 13);
			this.lblXbar.TabIndex = 25;
			this.lblXbar.Text = "Average (Xbar)";
			this.lblXbar.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtSD
			// 
			this.txtSD.Location = new System.Drawing.Point(492, 106);
			this.txtSD.Name = "txtSD";
			this.txtSD.ReadOnly = true;
			this.txtSD.Size = new System.Drawing.Size(58, 20);
			this.txtSD.TabIndex = 28;
			// 
			// lblSD
			// 
			this.lblSD.AutoSize = true;
			this.lblSD.Location = new System.Drawing.Point(357, 109);
			this.lblSD.Name = "lblSD";
			this.lblSD.Size = new System.Drawing.Size(128, 13);
			this.lblSD.TabIndex = 27;
			this.lblSD.Text = "Standard Deviation (S.D.)";
			this.lblSD.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtMSD1
			// 
			this.txtMSD1.Location = new System.Drawing.Point(428, 152);
			this.txtMSD1.Name = "txtMSD1";
			this.txtMSD1.ReadOnly = true;
			this.txtMSD1.Size = new System.Drawing.Size(58, 20);
			this.txtMSD1.TabIndex = 30;
			// 
			// lblSD1
			// 
			this.lblSD1.AutoSize = true;
			this.lblSD1.Location = new System.Drawing.Point(337, 156);
			this.lblSD1.Name = "lblSD1";
			this.lblSD1.Size = new System.Drawing.Size(88, 13);
			this.lblSD1.TabIndex = 29;
			this.lblSD1.Text = "Xbar    -/+    S.D.";
			this.lblSD1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtPSD1
			// 
			this.txtPSD1.Location = new System.Drawing.Point(492, 152);
			this.txtPSD1.Name = "txtPSD1";
			this.txtPSD1.ReadOnly = true;
			this.txtPSD1.Size = new System.Drawing.Size(58, 20);
			this.txtPSD1.TabIndex = 31;
			// 
			// txtPSD2
			// 
			this.txtPSD2.Location = new System.Drawing.Point(492, 178);
			this.txtPSD2.Name = "txtPSD2";
			this.txtPSD2.ReadOnly = true;
			this.txtPSD2.Size = new System.Drawing.Size(58, 20);
			this.txtPSD2.TabIndex = 34;
			// 
			// txtMSD2
			// 
			this.txtMSD2.Location = new System.Drawing.Point(428, 178);
			this.txtMSD2.Name = "txtMSD2";
			this.txtMSD2.ReadOnly = true;
			this.txtMSD2.Size = new System.Drawing.Size(58, 20);
			this.txtMSD2.TabIndex = 33;
			// 
			// lblSD2
			// 
			this.lblSD2.AutoSize = true;
			this.lblSD2.Location = new System.Drawing.Point(337, 182);
			this.lblSD2.Name = "lblSD2";
			this.lblSD2.Size = new System.Drawing.Size(89, 13);
			this.lblSD2.TabIndex = 32;
			this.lblSD2.Text = "Xbar  -/+ 2 * S.D.";
			this.lblSD2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtPSD3
			// 
			this.txtPSD3.Location = new System.Drawing.Point(492, 204);
			this.txtPSD3.Name = "txtPSD3";
			this.txtPSD3.ReadOnly = true;
			this.txtPSD3.Size = new System.Drawing.Size(58, 20);
			this.txtPSD3.TabIndex = 37;
			// 
			// txtMSD3
			// 
			this.txtMSD3.Location = new System.Drawing.Point(428, 204);
			this.txtMSD3.Name = "txtMSD3";
			this.txtMSD3.ReadOnly = true;
			this.txtMSD3.Size = new System.Drawing.Size(58, 20);
			this.txtMSD3.TabIndex = 36;
			// 
			// lblSD3
			// 
			this.lblSD3.AutoSize = true;
			this.lblSD3.Location = new System.Drawing.Point(337, 208);
			this.lblSD3.Name = "lblSD3";
			this.lblSD3.Size = new System.Drawing.Size(89, 13);
			this.lblSD3.TabIndex = 35;
			this.lblSD3.Text = "Xbar  -/+ 3 * S.D.";
			this.lblSD3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblMSD
			// 
			this.lblMSD.AutoSize = true;
			this.lblMSD.Location = new System.Drawing.Point(443, 135);
			this.lblMSD.Name = "lblMSD";
			this.lblMSD.Size = new System.Drawing.Size(31, 13);
			this.lblMSD.TabIndex = 38;
			this.lblMSD.Text = "-S.D.";
			this.lblMSD.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblPSD
			// 
			this.lblPSD.AutoSize = true;
			this.lblPSD.Location = new System.Drawing.Point(502, 135);
			this.lblPSD.Name = "lblPSD";
			this.lblPSD.Size = new System.Drawing.Size(34, 13);
			this.lblPSD.TabIndex = 39;
			this.lblPSD.Text = "+S.D.";
			this.lblPSD.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// com
			// 
			this.com.Enabled = true;
			this.com.Location = new System.Drawing.Point(9, 211);
			this.com.Name = "com";
			this.com.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("com.OcxState")));
			this.com.Size = new System.Drawing.Size(38, 38);
			this.com.TabIndex = 14;
			// 
			// copyToClipboardTextToolStripMenuItem
			// 
			this.copyToClipboardTextToolStripMenuItem.Name = "copyToClipboardTextToolStripMenuItem";
			this.copyToClipboardTextToolStripMenuItem.Size = new System.Drawing.Size(242, 22);
			this.copyToClipboardTextToolStripMenuItem.Text = "C&opy to Clipboard (Text)";
			this.copyToClipboardTextToolStripMenuItem.Click += new System.EventHandler(this.copyToClipboardTextToolStripMenuItem_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(573, 251);
			this.Controls.Add(this.lblPSD);
			this.Controls.Add(this.lblMSD);
			this.Controls.Add(this.txtPSD3);
			this.Controls.Add(this.txtMSD3);
			this.Controls.Add(this.lblSD3);
			this.Controls.Add(this.txtPSD2);
			this.Controls.Add(this.txtMSD2);
			this.Controls.Add(this.lblSD2);
			this.Controls.Add(this.txtPSD1);
			this.Controls.Add(this.txtMSD1);
			this.Controls.Add(this.lblSD1);
			this.Controls.Add(this.txtSD);
			this.Controls.Add(this.lblSD);
			this.Controls.Add(this.txtXbar);
			this.Controls.Add(this.lblXbar);
			this.Controls.Add(this.txtNoSamples);
			this.Controls.Add(this.lblNoSamples);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.lblSample);
			this.Controls.Add(this.listSamples);
			this.Controls.Add(this.btn_graph);
			this.Controls.Add(this.btn_clear);
			this.Controls.Add(this.btn_connect);
			this.Controls.Add(this.btn_disconnect);
			this.Controls.Add(this.com);
			this.Controls.Add(this.Message);
			this.Controls.Add(this.menuMain);
			this.MainMenuStrip = this.menuMain;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Statistical Process Control";
			this.Load += new System.EventHandler(this.FormMain_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
			this.menuMain.ResumeLayout(false);
			this.menuMain.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.com)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		[STAThread]
		private static void Main() 
		{
			Application.Run(new FormMain());
		}

		private bool AnalyseData(string strData)
		{
			int len = strData.Length;

			int posDecPoint;

			// Accepts only a sign followed by six characters: seven characters means the decimal
			// point sits at index 4, as in "+123.45", and eight means it sits at index 3, as in
			// "-12.3456". Every other character after the sign must be a digit.
			if (len == 7) posDecPoint = 4;
			else
				if (len == 8) posDecPoint = 3;
				else 
					return false; 

			if (strData[0] != '-' && strData[0] != '+') 
				return false;

			if (strData[posDecPoint] != '.')
				return false;

			// Index 0 was already checked as the sign, so the loop starts at 1 and skips only the
			// decimal point position.
			for (int i = 1; i < len; i++)
			{
				if (i != posDecPoint)
				{
					if (Char.IsDigit(strData[i]) == false)
						return false;
				}
			}
			return true;
		}
		

		private void ProcessResponseText(string strInput)
		{
			// Trimming removes surrounding whitespace and line endings, which would otherwise
			// break the exact length test in AnalyseData.
			string strData = strInput.Trim();
			Message.Text = strData;
			
			if (!AnalyseData(strData))
			{
				if(!m_bFirst)
					MessageBox.Show(
						"Invalid Data: " + strData,
						this.Text,
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
				
				return;
			}
			// The invariant culture makes '.' the decimal separator whatever the user's locale; a
			// leading '+' or '-' is accepted by the conversion.
			arrData.Add(Convert.ToDouble(strData, System.Globalization.CultureInfo.InvariantCulture));

			// The sample number is the row count plus one. With 3 rows, the new row reads " 4",
			// two tabs, then the reading, and it is selected at index 3 so the list scrolls to it.
			int nsamples = listSamples.Items.Count + 1;
			listSamples.BeginUpdate();
			listSamples.Items.Add(" " + nsamples.ToString() + "\t\t" + strData);
			listSamples.EndUpdate();

			listSamples.SetSelected(nsamples-1, true);
		}

		private void CalculateData()
		{
			txtNoSamples.Text = "";
			txtXbar.Text = "";
			txtSD.Text = "";
			txtMSD1.Text = "";
			txtPSD1.Text = "";
			txtMSD2.Text = "";
			txtPSD2.Text = "";
			txtMSD3.Text = "";
			txtPSD3.Text = "";

			int numSamples = arrData.Count;

			// Fewer than two samples would make the n-1 divisor below zero, so every box is left
			// blank.
			if (numSamples < 2)
				return;
			
			txtNoSamples.Text = numSamples.ToString();

			// Xbar
			double dXbar = 0.0;
			foreach(double entry in arrData)
				dXbar += entry;
			// Example: readings 1, 2 and 3 give a mean of 2. The squared deviations sum to 2, and
			// dividing by 2 gives 1, so S.D. is 1. The bands are then 1 to 3, 0 to 4 and -1 to 5.
			dXbar /= numSamples;
			txtXbar.Text = dXbar.ToString("0.000");

			// S.D.(n-1)
			double dStd = 0.0;
			foreach(double entry in arrData)
				dStd += (entry - dXbar) * (entry - dXbar);
			dStd /= (numSamples-1);
			// Raising to the power 0.5 takes the square root of the variance.
			dStd = Math.Pow(dStd, 0.5);
			txtSD.Text = dStd.ToString("0.000");

			// Mean +/- S.D.
			double dM, dP;

			dM = dXbar - dStd;
			dP = dXbar + dStd;
			txtMSD1.Text = dM.ToString("0.000");
			txtPSD1.Text = dP.ToString("0.000");

			// Mean +/- 2 * S.D.
			dM = dXbar - dStd * 2;
			dP = dXbar + dStd * 2;
			txtMSD2.Text = dM.ToString("0.000");
			txtPSD2.Text = dP.ToString("0.000");

			// Mean +/- 3 * S.D.
			dM = dXbar - dStd * 3;
			dP = dXbar + dStd * 3;
			txtMSD3.Text = dM.ToString("0.000");
			txtPSD3.Text = dP.ToString("0.000");
		}

		private void btn_connect_Click(object sender, System.EventArgs e)
		{
			if (!com.PortOpen)
			{
				ConnectComPort();
			}
		}

		private void btn_disconnect_Click(object sender, System.EventArgs e)
		{
			DisconnectComPort();
		}

		private void btn_clear_Click(object sender, System.EventArgs e)
		{
			// This leaves the same blank state as CalculateData does for fewer than two samples.
			listSamples.Items.Clear();
			arrData.Clear();

			txtNoSamples.Text = "";
			txtXbar.Text = "";
			txtSD.Text = "";
			txtMSD1.Text = "";
			txtPSD1.Text = "";
			txtMSD2.Text = "";
			txtPSD2.Text = "";
			txtMSD3.Text = "";
			txtPSD3.Text = "";
		}

		private void btn_graph_Click(object sender, System.EventArgs e)
		{
			// The graph form receives the displayed strings, not the raw data, so it gets empty
			// strings when there are fewer than two samples.
			FormGraph form = new FormGraph();
			form.strNoSamples = txtNoSamples.Text;
			form.strXbar = txtXbar.Text;
			form.strSD = txtSD.Text;
			form.strMSD1 = txtMSD1.Text;
			form.strMSD2 = txtMSD2.Text;
			form.strMSD3 = txtMSD3.Text;
			form.strPSD1 = txtPSD1.Text;
			form.strPSD2 = txtPSD2.Text;
			form.strPSD3 = txtPSD3.Text;
			form.ShowDialog();
		}

		private void FormMain_Load(object sender, System.EventArgs e)
		{

		}

		private void FormMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// The port number is saved on every close, even when it has not changed.
			config.Write("ComPort", m_nComPort.ToString());
			config.Persist();

			if (com.PortOpen)
			{
				com.PortOpen = false;
			}
		}

		private void setupToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			FormCommSettings form = new FormCommSettings(m_nComPort);
			// Any other dialog result keeps the previous port number.
			if(form.ShowDialog() == DialogResult.OK)
				m_nComPort = form.m_nComPort;
		}

		private void printToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			ControlPrint control = new ControlPrint(this);

            // Assigning it as the dialog's Document requires ControlPrint to be a PrintDocument;
            // printing only happens if the user confirms.
            printDialog1.Document = control;
			if (printDialog1.ShowDialog() == DialogResult.OK)
				control.Print();
		}

		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void aboutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			AboutBox form = new AboutBox();
			form.ShowDialog();
		}

		private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int numSamples = arrData.Count;

			if (numSamples < 2)
				return;

			string s;
			s = this.lblSample.Text + "," + this.lblValue.Text + System.Environment.NewLine;
			
			for(int i = 1; i < numSamples+1; i++)
				s += i.ToString() + "," + arrData[i-1].ToString() + System.Environment.NewLine;
			s += System.Environment.NewLine;

			s += this.lblNoSamples.Text + "," + this.txtNoSamples.Text + System.Environment.NewLine;
			s += this.lblXbar.Text + "," + this.txtXbar.Text + System.Environment.NewLine;
			s += this.lblSD.Text + "," + this.txtSD.Text + System.Environment.NewLine;
			s += System.Environment.NewLine;

			s += "Xbar - S.D.,Xbar + S.D." + System.Environment.NewLine;
			s += this.txtMSD1.Text + "," + this.txtPSD1.Text + System.Environment.NewLine;
			s += "Xbar - 2 * S.D.,Xbar + 2 * S.D." + System.Environment.NewLine;
			s += this.txtMSD2.Text + "," + this.txtPSD2.Text + System.Environment.NewLine;
			s += "Xbar - 3 * S.D.,Xbar + 3 * S.D." + System.Environment.NewLine;
			s += this.txtMSD3.Text + "," + this.txtPSD3.Text + System.Environment.NewLine;

			s += System.Environment.NewLine;

			// The text is encoded with the system default code page. The same stream is stored
			// under the two format names "CSV" and "Csv", and passing true keeps the data on the
			// clipboard after the application exits.
			byte[] data = System.Text.Encoding.Default.GetBytes(s);
			System.IO.MemoryStream streamData = new System.IO.MemoryStream(data);

			// declare the Data Object and its internals with appropriate Type
			DataObject clipboardData;
			clipboardData = new DataObject();
			clipboardData.SetData("CSV", streamData);
			clipboardData.SetData("Csv", streamData);

			// Load Data on the clipboard
			Clipboard.SetDataObject(clipboardData, true);
		}

		private void copyToClipboardTextToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int numSamples = arrData.Count;

			if (numSamples < 2)
				return;

			string s;
			s = this.lblSample.Text + "," + this.lblValue.Text + System.Environment.NewLine;
			
			for(int i = 1; i < numSamples+1; i++)
				s += i.ToString() + "," + arrData[i-1].ToString() + System.Environment.NewLine;
			s += System.Environment.NewLine;

			s += this.lblNoSamples.Text + "," + this.txtNoSamples.Text + System.Environment.NewLine;
			s += this.lblXbar.Text + "," + this.txtXbar.Text + System.Environment.NewLine;
			s += this.lblSD.Text + "," + this.txtSD.Text + System.Environment.NewLine;
			s += System.Environment.NewLine;

			s += "Xbar - S.D.,Xbar + S.D." + System.Environment.NewLine;
			s += this.txtMSD1.Text + "," + this.txtPSD1.Text + System.Environment.NewLine;
			s += "Xbar - 2 * S.D.,Xbar + 2 * S.D." + System.Environment.NewLine;
			s += this.txtMSD2.Text + "," + this.txtPSD2.Text + System.Environment.NewLine;
			s += "Xbar - 3 * S.D.,Xbar + 3 * S.D." + System.Environment.NewLine;
			s += this.txtMSD3.Text + "," + this.txtPSD3.Text + System.Environment.NewLine;

			s += System.Environment.NewLine;

			// Builds the same content as the CSV copy but places it on the clipboard as plain
			// text.
			Clipboard.SetText(s, TextDataFormat.Text);
		}
	}
}
