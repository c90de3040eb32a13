using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Spc
{
	// Prints the picture of a control, scaled to fit inside the page's margins, on one page.
	public class ControlPrint : System.Drawing.Printing.PrintDocument
	{
		private System.Windows.Forms.Control m_control;

		public ControlPrint(System.Windows.Forms.Control control)
		{
			m_control = control;
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);

			Bitmap bitmap = new Bitmap(m_control.ClientSize.Width, m_control.ClientSize.Height);
			DrawControl(m_control, bitmap, Point.Empty);

			Rectangle bounds = e.MarginBounds;
			float scale = Math.Min((float)bounds.Width / bitmap.Width, (float)bounds.Height / bitmap.Height);
			e.Graphics.DrawImage(bitmap, bounds.Left, bounds.Top, bitmap.Width * scale, bitmap.Height * scale);
			bitmap.Dispose();
			e.HasMorePages = false;
		}

		// Mono's DrawToBitmap draws a control without its children, so each child is drawn over it in
		// its place, the top of the z-order last.
		private static void DrawControl(Control control, Bitmap bitmap, Point location)
		{
			control.DrawToBitmap(bitmap, new Rectangle(location, control.Size));
			for (int i = control.Controls.Count - 1; i >= 0; i--)
			{
				Control child = control.Controls[i];
				if (child.Visible)
					DrawControl(child, bitmap, new Point(location.X + child.Left, location.Y + child.Top));
			}
		}
	}
}
