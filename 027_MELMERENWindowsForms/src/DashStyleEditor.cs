using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Dash style editor for use with properties in a
	/// PropertyGrid control.
	/// </summary>
	public class DashStyleEditor : UITypeEditor
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public DashStyleEditor()
		{
		}

		/// <summary>
		/// Gets type of editor to be used.
		/// </summary>
		/// <param name="context">Context in which property operates.</param>
		/// <returns>Editor to be used.</returns>
		public override UITypeEditorEditStyle GetEditStyle(
			ITypeDescriptorContext context)
		{
			// None means the grid shows no drop-down or modal editor, so the value is picked by
			// the grid's own means and only painted here.
			return UITypeEditorEditStyle.None;
		}

		/// <summary>
		/// Indicates if value will be presented graphically.
		/// </summary>
		/// <param name="context">Context in which property operates.</param>
		/// <returns>If <c>True</c> is returned, <c>DashStyleEditor</c>
		/// indicates it presents value in graphical form.</returns>
		public override bool GetPaintValueSupported(
			ITypeDescriptorContext context)
		{
			// Returning true makes the grid call PaintValue to draw the swatch beside the value.
			return true;
		}

		/// <summary>
		/// Draws property value.
		/// </summary>
		/// <param name="e">Context for drawing operation.</param>
		public override void PaintValue(PaintValueEventArgs e)
		{
			// A null value paints nothing, leaving the swatch area as the grid drew it.
			if (e.Value != null)
			{
				//	Get dash style of pen for drawing property value
				DashStyle dashStyle = (DashStyle)e.Value;

				Rectangle rect = e.Bounds;
				// The sample line runs across the vertical middle of the swatch, e.g. bounds Y=2,
				// Height=15 gives yPos 2+7=9.
				int yPos = rect.Y + (rect.Height/2);
				Point pt1 = new Point(rect.Left, yPos);
				Point pt2 = new Point(rect.Right, yPos);
				
				// System colours keep the sample readable under the current Windows colour scheme.
				Pen pen = new Pen(SystemColors.WindowText);
				pen.DashStyle = dashStyle;
				// A width of 2 makes dots and dashes distinct in the small swatch.
				pen.Width = 2;

				Brush bkgndBrush = new SolidBrush(SystemColors.Window);

				try
				{
					// Saving and restoring the graphics state leaves the grid's Graphics as it was
					// after drawing.
					GraphicsState gs = e.Graphics.Save();

					//	Clear background
					e.Graphics.FillRectangle(bkgndBrush, rect);

					//	Draw sample pen dash style
					e.Graphics.DrawLine(pen, pt1, pt2);

					e.Graphics.Restore(gs);
				}
				finally
				{
					// Pen and brush are disposed even if drawing throws, so GDI handles are
					// released on every path.
					pen.Dispose();
					bkgndBrush.Dispose();
				}

			}
		}
	}
}
