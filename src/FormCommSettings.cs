/*
 * Lets the user pick COM1 to COM16 from a fixed list. The number passed in is kept in m_nComPort,
 * which OK overwrites and Cancel leaves as it was.
 */
using System;
using System.Windows.Forms;

namespace Spc
{
	public class FormCommSettings : System.Windows.Forms.Form
	{
		public int m_nComPort;
		private System.Windows.Forms.Label lblComPort;
		private System.Windows.Forms.ComboBox cboComPort;
		private System.Windows.Forms.Button btn_ok;
		private System.Windows.Forms.Button btn_cancel;

		public FormCommSettings(int nComPort)
		{
			InitializeComponent();

			for (int i = 1; i <= 16; i++)
				cboComPort.Items.Add("COM" + i.ToString());
			m_nComPort = nComPort;
			// The list index is the port minus one, so the given number must be 1 to 16.
			cboComPort.SelectedIndex = nComPort - 1;
		}

		private void InitializeComponent()
		{
			this.lblComPort = new System.Windows.Forms.Label();
			this.cboComPort = new System.Windows.Forms.ComboBox();
			this.btn_ok = new System.Windows.Forms.Button();
			this.btn_cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblComPort
			// 
			this.lblComPort.AutoSize = true;
			this.lblComPort.Location = new System.Drawing.Point(20, 23);
			this.lblComPort.Name = "lblComPort";
			this.lblComPort.Size = new System.Drawing.Size(53, 13);
			this.lblComPort.TabIndex = 0;
			this.lblComPort.Text = "COM Port";
			// 
			// cboComPort
			// 
			this.cboComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboComPort.Location = new System.Drawing.Point(110, 20);
			this.cboComPort.Name = "cboComPort";
			this.cboComPort.Size = new System.Drawing.Size(170, 21);
			this.cboComPort.TabIndex = 1;
			// 
			// btn_ok
			// 
			this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btn_ok.Location = new System.Drawing.Point(124, 60);
			this.btn_ok.Name = "btn_ok";
			this.btn_ok.Size = new System.Drawing.Size(75, 23);
			this.btn_ok.TabIndex = 2;
			this.btn_ok.Text = "OK";
			this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
			// 
			// btn_cancel
			// 
			this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_cancel.Location = new System.Drawing.Point(205, 60);
			this.btn_cancel.Name = "btn_cancel";
			this.btn_cancel.Size = new System.Drawing.Size(75, 23);
			this.btn_cancel.TabIndex = 3;
			this.btn_cancel.Text = "Cancel";
			// 
			// FormCommSettings
			// 
			this.AcceptButton = this.btn_ok;
			this.CancelButton = this.btn_cancel;
			this.ClientSize = new System.Drawing.Size(300, 100);
			this.Controls.Add(this.lblComPort);
			this.Controls.Add(this.cboComPort);
			this.Controls.Add(this.btn_ok);
			this.Controls.Add(this.btn_cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCommSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Communication Settings";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btn_ok_Click(object sender, System.EventArgs e)
		{
			m_nComPort = cboComPort.SelectedIndex + 1;
		}
	}
}
