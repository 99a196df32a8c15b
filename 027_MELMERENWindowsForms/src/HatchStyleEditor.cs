/*
 * Property-grid editor for HatchStyle values. It offers no editing UI but paints a small swatch of
 * the pattern in the WindowText colour on the Window colour.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;

namespace MELMEREN.Windows.Forms
{
	public class HatchStyleEditor : System.Drawing.Design.UITypeEditor
	{
		public HatchStyleEditor()
		{
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override void PaintValue(PaintValueEventArgs e)
		{
			if (e.Value != null)
			{
				// The unboxing cast assumes the grid passes a HatchStyle; any other non-null value
				// would throw here.
				HatchStyle hatchStyle = (HatchStyle) e.Value;
				Rectangle rect = e.Bounds;
				Brush brush = new HatchBrush(hatchStyle, 
					SystemColors.WindowText, 
					SystemColors.Window);
				try
				{
					GraphicsState oldState = e.Graphics.Save();
					// The rendering origin is moved to the swatch's corner so the pattern starts
					// at the same phase in every swatch. Save and Restore stop this from affecting
					// the caller's later drawing.
					e.Graphics.RenderingOrigin = new Point(rect.X, rect.Y);
					e.Graphics.FillRectangle(brush, rect);
					e.Graphics.Restore(oldState);
				}
				finally
				{
					brush.Dispose();
				}
			}
		}
	}
}
