using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// A splitter that marks its middle with a short row of grip dots, so it can be found and
	/// dragged also when it is drawn without a border.
	/// </summary>
	public class Splitter : System.Windows.Forms.Splitter
	{
		/// <summary>
		/// Number of grip dots and the distance between two of them, in pixels.
		/// </summary>
		private const int gripDots = 5;
		private const int gripStep = 4;

		public Splitter()
		{
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The dots run along the splitter's length: downwards for a splitter docked left or
			// right, across for one docked top or bottom, centred both ways.
			bool vertical = Dock != DockStyle.Top && Dock != DockStyle.Bottom;
			int length = (gripDots - 1) * gripStep;
			int x = vertical ? Width / 2 - 1 : (Width - length) / 2;
			int y = vertical ? (Height - length) / 2 : Height / 2 - 1;

			using (Brush light = new SolidBrush(ControlPaint.LightLight(BackColor)))
			using (Brush dark = new SolidBrush(ControlPaint.Dark(BackColor)))
			{
				for (int i = 0; i < gripDots; i++)
				{
					// Each dot is a dark pixel pair over a light one, which reads as a dent.
					e.Graphics.FillRectangle(light, x + 1, y + 1, 2, 2);
					e.Graphics.FillRectangle(dark, x, y, 2, 2);

					if (vertical)
					{
						y += gripStep;
					}
					else
					{
						x += gripStep;
					}
				}
			}
		}
	}
}
