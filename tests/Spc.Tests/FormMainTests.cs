/*
 * Runs the main window, its dialogs, the graph, printing, the reading parser and the settings
 * store through xUnit facts. Each test instance owns a temporary folder and a socat process that
 * links two pty ends there. Connect points the COMn environment variable at one end; Send writes
 * gauge text to the other and then pumps the message loop so the window can take it in. Tests run
 * one at a time because they share the environment, the clipboard, the isolated store and
 * Application.OpenForms.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Spc.Tests
{
	// Drives FormMain as a user does: its buttons and menus, with a socat pty pair standing in for the
	// gauge on the serial line. Dialogs are answered from a timer that ticks inside their modal loops.
	public class FormMainTests : IDisposable
	{
		private delegate void DialogHandler(Form dialog);

		private string m_strDir;
		private Process m_socat;
		private ArrayList m_forms = new ArrayList();
		private ArrayList m_messages = new ArrayList();
		private DialogHandler m_onDialog;
		private System.Windows.Forms.Timer m_timer;

		public FormMainTests()
		{
			// A random folder per test instance keeps the pty links of different runs apart.
			m_strDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(m_strDir);
			// socat joins two ptys and links them as "com", which the port opens, and "gauge",
			// which Send writes. Raw mode with echo off passes bytes unchanged and sends none
			// back.
			m_socat = Process.Start("socat", "pty,raw,echo=0,link=" + m_strDir + "/com pty,raw,echo=0,link=" + m_strDir + "/gauge");
			// Waits up to 50 × 100 ms, five seconds, for the link, and goes on even if it never
			// appears.
			for (int i = 0; i < 50 && !File.Exists(m_strDir + "/gauge"); i++)
				Thread.Sleep(100);
		}

		public void Dispose()
		{
			foreach (Form form in m_forms)
				form.Close();
			if (m_timer != null)
				m_timer.Dispose();
			m_socat.Kill();
			Directory.Delete(m_strDir, true);
		}

		private FormMain OpenForm()
		{
			// One timer per test, made on first use on the test thread. Its ticks also run inside
			// a dialog's modal loop, which lets OnTick answer a dialog while ShowDialog blocks.
			if (m_timer == null)
			{
				m_timer = new System.Windows.Forms.Timer();
				m_timer.Interval = 50;
				m_timer.Tick += new EventHandler(OnTick);
				m_timer.Start();
			}
			FormMain form = new FormMain();
			m_forms.Add(form);
			form.Show();
			// Pumping lets the window finish showing before the test touches it.
			Pump(200);
			return form;
		}

		// A message box's text is recorded and the box closed; any other dialog goes to m_onDialog once.
		private void OnTick(object sender, EventArgs e)
		{
			foreach (Form dialog in Application.OpenForms)
			{
				// The main window isn't modal, so only an open dialog gets past this check.
				if (!dialog.Modal || !dialog.Visible)
					continue;
				// A form with a private msgbox_text field is taken as a message box; other dialogs
				// lack that field.
				FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				DialogHandler handler = m_onDialog;
				// The handler is taken and cleared before use, so it serves one dialog, and a
				// dialog still open at the next tick isn't handled again. A message box also
				// clears the handler.
				m_onDialog = null;
				if (text != null)
				{
					m_messages.Add(text.GetValue(dialog));
					dialog.Close();
				}
				else if (handler != null)
					handler(dialog);
				// At most one dialog is dealt with per tick.
				return;
			}
		}

		private static void Pump(int ms)
		{
			// Each pass runs queued messages, timer ticks and the port reader's BeginInvoke calls,
			// raises Idle and sleeps 10 ms, until the time is up.
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
				Thread.Sleep(10);
			}
		}

		private static object Field(object target, string name)
		{
			// Finds a field of any access level by name; a wrong name makes GetField return null,
			// and the call then throws.
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}

		private static string Text(Form form, string name)
		{
			return ((Control)Field(form, name)).Text;
		}

		/// <summary>
		/// A click that opens a dialog returns only after the timer has answered that dialog; the
		/// pump then lets the results settle.
		/// </summary>
		private static void Click(Form form, string name)
		{
			object item = Field(form, name);
			if (item is Button)
				((Button)item).PerformClick();
			else
				((ToolStripMenuItem)item).PerformClick();
			Pump(200);
		}

		private void Connect(FormMain form)
		{
			// COMn, where n is the window's current port, names the pty end, so this follows
			// whatever port the settings chose.
			Environment.SetEnvironmentVariable("COM" + Field(form, "m_nComPort").ToString(), m_strDir + "/com");
			Click(form, "btn_connect");
		}

		private void Send(string reading)
		{
			// Each reading opens, writes and closes the gauge end. The 500 ms pump covers the
			// reader's 100 ms poll and the BeginInvoke to the window.
			FileStream gauge = new FileStream(m_strDir + "/gauge", FileMode.Open, FileAccess.Write);
			byte[] data = Encoding.ASCII.GetBytes(reading);
			gauge.Write(data, 0, data.Length);
			gauge.Close();
			Pump(500);
		}

		private FormMain GatherThree()
		{
			FormMain form = OpenForm();
			Connect(form);
			// The readings use "\r" and "\r\n" endings and give Xbar 2 and S.D. 1: the deviations
			// -1, 0 and 1 square to a sum of 2, and dividing by n - 1 = 2 gives 1.
			Send("+001.00\r");
			Send("+002.00\r\n");
			Send("+003.00\r");
			return form;
		}

		private static string[] Results(FormMain form)
		{
			// The order is count, Xbar and S.D., then the minus and plus limits for one, two and
			// three S.D.
			string[] names = new string[] { "txtNoSamples", "txtXbar", "txtSD", "txtMSD1", "txtPSD1", "txtMSD2", "txtPSD2", "txtMSD3", "txtPSD3" };
			string[] results = new string[names.Length];
			for (int i = 0; i < names.Length; i++)
				results[i] = Text(form, names[i]);
			return results;
		}

		private static bool Enabled(Form form, string name)
		{
			object item = Field(form, name);
			// Menu items are ToolStripItems, not Controls, so each kind is read its own way.
			return item is Control ? ((Control)item).Enabled : ((ToolStripItem)item).Enabled;
		}

		private static string Expected(string s)
		{
			// The expected texts are written with \n and turned into the platform's line ending
			// before comparing.
			return s.Replace("\n", Environment.NewLine);
		}

		[Fact]
		public void StartShowsEmptyWindowWithIcon()
		{
			FormMain form = OpenForm();

			Assert.Equal("Statistical Process Control", form.Text);
			Assert.Equal(Color.White.ToArgb(), form.Icon.ToBitmap().GetPixel(16, 16).ToArgb());
			Assert.Empty(((ListBox)Field(form, "listSamples")).Items);
			// All nine result boxes start empty.
			Assert.Equal(new string[] { "", "", "", "", "", "", "", "", "" }, Results(form));
			Assert.False(Enabled(form, "btn_disconnect"));
			Assert.False(Enabled(form, "copyToClipboardToolStripMenuItem"));
			Assert.False(Enabled(form, "copyToClipboardTextToolStripMenuItem"));
		}

		[Fact]
		public void SetupChoiceIsKeptAcrossRestartAndCancelChangesNothing()
		{
			FormMain first = OpenForm();
			// Index 2 is COM3; choosing it with OK and then exiting must carry the choice into a
			// new window.
			m_onDialog = delegate(Form dialog)
			{
				((ComboBox)Field(dialog, "cboComPort")).SelectedIndex = 2;
				((Button)Field(dialog, "btn_ok")).PerformClick();
			};
			Click(first, "setupToolStripMenuItem");
			Click(first, "exitToolStripMenuItem");

			FormMain second = OpenForm();
			string shown = null;
			m_onDialog = delegate(Form dialog)
			{
				ComboBox port = (ComboBox)Field(dialog, "cboComPort");
				shown = port.Text;
				// Index 5 is COM6, but Cancel must leave the port at 3.
				port.SelectedIndex = 5;
				((Button)Field(dialog, "btn_cancel")).PerformClick();
			};
			Click(second, "setupToolStripMenuItem");

			Assert.Equal("COM3", shown);
			Assert.Equal(3, Field(second, "m_nComPort"));
		}

		[Fact]
		public void GatherDataListsReadingsAndComputesStatistics()
		{
			FormMain form = OpenForm();
			Connect(form);
			// While connected, Connect and Setup are disabled and Disconnect is enabled.
			Assert.False(Enabled(form, "btn_connect"));
			Assert.False(Enabled(form, "setupToolStripMenuItem"));
			Assert.True(Enabled(form, "btn_disconnect"));

			// A malformed first reading after connecting is dropped without a message.
			Send("23.4\r");
			Send("+001.00\r");
			Send("+002.00\r\n");
			Send("+003.00\r");
			// "+1.2" breaks the reading format, so it is refused with a message and not listed.
			Send("+1.2\r");

			ListBox list = (ListBox)Field(form, "listSamples");
			Assert.Equal(3, list.Items.Count);
			// The newest reading is selected: index 2 of three.
			Assert.Equal(2, list.SelectedIndex);
			Assert.Equal(new string[] { "Invalid Data: +1.2" }, (string[])m_messages.ToArray(typeof(string)));
			// The limits are 2 minus/plus 1, 2 and 3, giving 1 and 3, 0 and 4, -1 and 5, each
			// shown with three decimals.
			Assert.Equal(new string[] { "3", "2.000", "1.000", "1.000", "3.000", "0.000", "4.000", "-1.000", "5.000" }, Results(form));

			// A reconnect keeps one OnComm handler, and a reading's point is read as the decimal
			// point whatever the culture.
			Click(form, "btn_disconnect");
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under de-DE the comma is the decimal separator, so "+004.50" must still give 4.5.
			// The finally block restores the culture even if the click throws.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Click(form, "btn_connect");
				Send("+004.50\r");
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			// A single invocation entry shows that connecting again didn't add a second OnComm
			// handler.
			Assert.Single(((Delegate)Field(Field(form, "com"), "OnComm")).GetInvocationList());
			Assert.Equal(4.5, (double)((ArrayList)Field(form, "arrData"))[3]);

			Click(form, "btn_disconnect");
			Assert.True(Enabled(form, "btn_connect"));
			Assert.True(Enabled(form, "setupToolStripMenuItem"));
			Assert.False(Enabled(form, "btn_disconnect"));
			// After disconnecting, a reading sent to the gauge is not added, so four items remain.
			Send("+005.00\r");
			Assert.Equal(4, list.Items.Count);
		}

		[Fact]
		public void GatherDataWithoutDeviceShowsConnectionMessage()
		{
			FormMain form = OpenForm();
			// With COMn unset, opening the port throws an IOException, which the window turns into
			// this message while leaving Connect enabled.
			Environment.SetEnvironmentVariable("COM" + Field(form, "m_nComPort").ToString(), null);
			Click(form, "btn_connect");

			Assert.Equal(new string[] { "To enable connection, make sure that power is on and the serial cable is connected." }, (string[])m_messages.ToArray(typeof(string)));
			Assert.True(Enabled(form, "btn_connect"));
		}

		[Fact]
		public void ClearDataEmptiesListAndResults()
		{
			FormMain form = GatherThree();
			Click(form, "btn_clear");

			Assert.Empty(((ListBox)Field(form, "listSamples")).Items);
			Assert.Equal(new string[] { "", "", "", "", "", "", "", "", "" }, Results(form));
		}

		/// <summary>
		/// The expected copy for readings 1, 2 and 3: samples as whole numbers, then the results
		/// and the limit pairs with three decimals, each block ending in a blank line.
		/// </summary>
		private const string Copied = "Sample #,Value\n1,1\n2,2\n3,3\n\nNo. of Samples,3\nAverage (Xbar),2.000\nStandard Deviation (S.D.),1.000\n\n"
			+ "Xbar - S.D.,Xbar + S.D.\n1.000,3.000\nXbar - 2 * S.D.,Xbar + 2 * S.D.\n0.000,4.000\nXbar - 3 * S.D.,Xbar + 3 * S.D.\n-1.000,5.000\n\n";

		[Fact]
		public void CopyAsTextPutsResultsOnClipboard()
		{
			FormMain form = GatherThree();
			Click(form, "copyToClipboardTextToolStripMenuItem");

			Assert.Equal(Expected(Copied), Clipboard.GetText());
		}

		[Fact]
		public void CopyAsCsvPutsResultsOnClipboard()
		{
			FormMain form = GatherThree();
			Click(form, "copyToClipboardToolStripMenuItem");

			// The CSV format comes back as a MemoryStream, decoded with the system's default
			// encoding.
			MemoryStream csv = (MemoryStream)Clipboard.GetDataObject().GetData("CSV");
			Assert.Equal(Expected(Copied), Encoding.Default.GetString(csv.ToArray()));
		}

		[Fact]
		public void GraphDrawsCurveAndLimitLines()
		{
			FormMain form = GatherThree();
			Bitmap picture = null;
			m_onDialog = delegate(Form dialog)
			{
				// The whole dialog, title bar included, is captured and then closed so that the
				// click returns.
				picture = new Bitmap(dialog.Width, dialog.Height);
				dialog.DrawToBitmap(picture, new Rectangle(0, 0, picture.Width, picture.Height));
				dialog.Close();
			};
			Click(form, "btn_graph");

			int lines = 0;
			int curve = 0;
			bool inLine = false;
			for (int x = 0; x < picture.Width; x++)
			{
				int red = 0;
				for (int y = 0; y < picture.Height; y++)
				{
					int argb = picture.GetPixel(x, y).ToArgb();
					if (argb == Color.Red.ToArgb() || argb == Color.Green.ToArgb())
						red++;
					else if (argb == Color.Blue.ToArgb())
						curve++;
				}
				// A column counts as part of a line when more than half its pixels are red or
				// green. Only the first column of each run is counted, so a wide line counts once;
				// 7 means three red lines on each side plus the green centre.
				if (red > picture.Height / 2 && !inLine)
					lines++;
				inLine = red > picture.Height / 2;
			}
			Assert.Equal(7, lines);
			// Blue pixels numbering more than half the width show that the curve was drawn.
			Assert.True(curve > picture.Width / 2);
		}

		[Fact]
		public void GraphWithNoSamplesOpensEmpty()
		{
			FormMain form = OpenForm();
			bool shown = false;
			m_onDialog = delegate(Form dialog)
			{
				shown = true;
				// Refresh paints at once with empty fields, which must return without drawing or
				// throwing.
				dialog.Refresh();
				dialog.Close();
			};
			Click(form, "btn_graph");

			Assert.True(shown);
		}

		[Fact]
		public void PrintPutsWindowOnOnePage()
		{
			FormMain form = GatherThree();
			ControlPrint document = new ControlPrint(form);
			// The preview controller renders pages to images instead of sending them to a printer.
			PreviewPrintController controller = new PreviewPrintController();
			document.PrintController = controller;
			document.Print();

			PreviewPageInfo[] pages = controller.GetPreviewPageInfo();
			Assert.Single(pages);
			Bitmap page = new Bitmap(pages[0].Image);
			int selected = 0;
			// Every second pixel in each direction is sampled. The selected list item is drawn in
			// the highlight colour, so more than 100 hits shows the window's list reached the
			// page.
			for (int x = 0; x < page.Width; x += 2)
				for (int y = 0; y < page.Height; y += 2)
					if (page.GetPixel(x, y).ToArgb() == SystemColors.Highlight.ToArgb())
						selected++;
			Assert.True(selected > 100);
		}

		[Fact]
		public void AboutShowsAssemblyDetails()
		{
			FormMain form = OpenForm();
			string title = null;
			string version = null;
			m_onDialog = delegate(Form dialog)
			{
				title = dialog.Text;
				// The dialog is read before OK closes it.
				version = Text(dialog, "lblVersion");
				((Button)Field(dialog, "btn_ok")).PerformClick();
			};
			Click(form, "aboutToolStripMenuItem");

			Assert.Equal("About Statistical Process Control", title);
			Assert.Equal("Version " + typeof(FormMain).Assembly.GetName().Version.ToString(), version);
		}

		[Fact]
		public void ReadingsNeedSignDigitsAndLength()
		{
			// AnalyseData is private, so it is called through reflection, with each string passed
			// as the failure message.
			MethodInfo analyse = typeof(FormMain).GetMethod("AnalyseData", BindingFlags.Instance | BindingFlags.NonPublic);
			// This window isn't shown, but it joins m_forms so that Dispose closes it.
			FormMain form = new FormMain();
			m_forms.Add(form);
			string[] valid = new string[] { "+123.45", "-12.3456" };
			string[] invalid = new string[] { "123.456", "+12.345", "+123.4a", "+123.4", "+123.456" };
			foreach (string s in valid)
				Assert.True((bool)analyse.Invoke(form, new object[] { s }), s);
			foreach (string s in invalid)
				Assert.False((bool)analyse.Invoke(form, new object[] { s }), s);
		}

		[Fact]
		public void SettingsGiveDefaultWhenMissingOrNotNumber()
		{
			// Uses its own settings name and reloads through a new instance, so the values come
			// from the file.
			IsolatedStorage.ConfigurationManager config = IsolatedStorage.ConfigurationManager.GetConfigurationManager("Spc.Tests");
			config.Write("Number", "7");
			config.Write("Word", "seven");
			config.Persist();

			config = IsolatedStorage.ConfigurationManager.GetConfigurationManager("Spc.Tests");
			Assert.Equal(7, config.ReadInteger("Number", 1));
			// "seven" isn't a number and "Missing" was never written, so both give the default 1.
			Assert.Equal(1, config.ReadInteger("Word", 1));
			Assert.Equal(1, config.ReadInteger("Missing", 1));
		}
	}
}
