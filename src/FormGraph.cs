/*
 * Draws a normal curve for statistics the caller puts in the public string fields. It shows a
 * header line, a blue curve spanning Xbar minus to plus four S.D., a green line at Xbar and red
 * lines at one to three S.D. either side, each labelled with its field's text. Only Xbar and S.D.
 * are parsed; the limit labels are drawn as given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Spc
{
	public class FormGraph : System.Windows.Forms.Form
	{
		public string strNoSamples;
		public string strXbar;
		public string strSD;
		public string strMSD1;
		public string strMSD2;
		public string strMSD3;
		public string strPSD1;
		public string strPSD2;
		public string strPSD3;

		public FormGraph()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FormGraph
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(600, 400);
			this.DoubleBuffered = true;
			this.Name = "FormGraph";
			this.ResizeRedraw = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Graph";
			this.ResumeLayout(false);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The values are FormMain's displayed text, which is empty below two samples.
			double dXbar, dSD;
			if (!double.TryParse(strXbar, out dXbar) || !double.TryParse(strSD, out dSD))
				return;

			Graphics g = e.Graphics;
			g.DrawString("No. of Samples: " + strNoSamples + "    Xbar: " + strXbar + "    S.D.: " + strSD, this.Font, Brushes.Black, 10, 10);
			// A zero or negative S.D. leaves only the header.
			if (dSD <= 0)
				return;

			// The x axis spans Xbar -/+ 4 S.D.; the curve's peak reaches the top of the plot.
			int left = 40;
			int right = ClientSize.Width - 40;
			int top = 40;
			int bottom = ClientSize.Height - 40;
			if (right <= left || bottom <= top)
				return;

			PointF[] curve = new PointF[right - left + 1];
			for (int i = 0; i < curve.Length; i++)
			{
				// z runs from -4 at the left edge to 4 at the right; at the middle z is 0, exp
				// gives 1 and the point touches the top. The size check above keeps the divisor at
				// least 1.
				double z = i * 8.0 / (curve.Length - 1) - 4;
				curve[i] = new PointF(left + i, (float)(bottom - (bottom - top) * Math.Exp(-z * z / 2)));
			}
			g.DrawLine(Pens.Black, left, bottom, right, bottom);
			g.DrawLines(Pens.Blue, curve);

			string[] labels = new string[] { strMSD3, strMSD2, strMSD1, strXbar, strPSD1, strPSD2, strPSD3 };
			for (int k = -3; k <= 3; k++)
			{
				// With the default 600-pixel width the span is 520, so k = 0 lands at x = 300 and
				// k = 1 at x = 365.
				float x = left + (k + 4) * (right - left) / 8f;
				g.DrawLine(k == 0 ? Pens.Green : Pens.Red, x, top, x, bottom);
				SizeF size = g.MeasureString(labels[k + 3], this.Font);
				g.DrawString(labels[k + 3], this.Font, Brushes.Black, x - size.Width / 2, bottom + 5);
			}
		}
	}
}
