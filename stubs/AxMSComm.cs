// Stand-in for Microsoft's MSComm ActiveX control and its interop assemblies (AxMSCommLib and
// MSCommLib), which exist only on Windows. It holds only the members that FormMain uses. Port n is
// the device that the environment variable COMn names: a serial device, or one end of a pty pair.
// The line settings are kept as given but not applied: a pty has none.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace MSCommLib
{
	public enum HandshakeConstants { comRTS = 2 }

	public enum InputModeConstants { comInputModeText = 0 }
}

namespace AxMSCommLib
{
	public class AxMSComm : System.Windows.Forms.Control, System.ComponentModel.ISupportInitialize
	{
		public short CommPort;
		public short RThreshold;
		public string Settings;
		public bool RTSEnable;
		public MSCommLib.HandshakeConstants Handshaking;
		public MSCommLib.InputModeConstants InputMode;
		public short InputLen;
		public bool NullDiscard;
		public System.Windows.Forms.AxHost.State OcxState;
		public event EventHandler OnComm;

		private FileStream m_stream;
		private StringBuilder m_buffer = new StringBuilder();

		[StructLayout(LayoutKind.Sequential)]
		private struct PollFd
		{
			public int fd;
			public short events;
			public short revents;
		}

		// A blocked read can't be woken when the port closes, so the reader polls with a timeout.
		[DllImport("libc")]
		private static extern int poll(PollFd[] fds, uint nfds, int timeout);

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public bool PortOpen
		{
			get { return m_stream != null; }
			set
			{
				lock (m_buffer)
				{
					m_buffer.Length = 0;
					m_stream = null;
				}
				if (!value)
					return;

				string strDevice = Environment.GetEnvironmentVariable("COM" + CommPort.ToString());
				if (strDevice == null || strDevice == "")
					throw new IOException("COM" + CommPort.ToString() + " is not set.");
				m_stream = new FileStream(strDevice, FileMode.Open, FileAccess.Read);

				Thread thread = new Thread(new ParameterizedThreadStart(ReadPort));
				thread.IsBackground = true;
				thread.Start(m_stream);
			}
		}

		public short InBufferCount
		{
			get { lock (m_buffer) { return (short)m_buffer.Length; } }
		}

		public object Input
		{
			get
			{
				lock (m_buffer)
				{
					int len = m_buffer.Length;
					if (InputLen > 0 && InputLen < len)
						len = InputLen;
					string s = m_buffer.ToString(0, len);
					m_buffer.Remove(0, len);
					return s;
				}
			}
		}

		// Reads the device until the port is closed, and raises OnComm on the control's thread each
		// time the buffer reaches RThreshold.
		private void ReadPort(object state)
		{
			FileStream stream = (FileStream)state;
			PollFd[] fds = new PollFd[1];
			fds[0].fd = stream.SafeFileHandle.DangerousGetHandle().ToInt32();
			fds[0].events = 1; // POLLIN
			byte[] data = new byte[256];
			try
			{
				while (stream == m_stream)
				{
					if (poll(fds, 1, 100) < 1)
						continue;
					int n = stream.Read(data, 0, data.Length);
					if (n == 0)
						break;
					lock (m_buffer)
					{
						if (stream != m_stream)
							break;
						m_buffer.Append(Encoding.ASCII.GetString(data, 0, n));
						if (RThreshold == 0 || m_buffer.Length < RThreshold)
							continue;
					}
					BeginInvoke(new System.Windows.Forms.MethodInvoker(RaiseOnComm));
				}
			}
			catch (Exception)
			{
				// The device went away or the form closed: reading stops.
			}
			stream.Close();
		}

		private void RaiseOnComm()
		{
			if (PortOpen && OnComm != null)
				OnComm(this, EventArgs.Empty);
		}
	}
}
