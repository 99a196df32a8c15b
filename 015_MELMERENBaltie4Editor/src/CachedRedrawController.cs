#region using
using System.Windows.Forms;
using System.Drawing;

using MELMEREN;
using MELMEREN.XUtility;
#endregion

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Summary description for CachedRedrawController.
	/// </summary>
	internal class CachedRedrawController : IRedrawController
	{
		private Rectangle refreshBounds;

		#region IRedrawController
		public bool IsNull
		{
			get 
			{
				return false;
			}
		}
		private BaltieEditorControl control;
		public BaltieEditorControl Control
		{
			get 
			{
				return this.control;
			}
		}
		#endregion

		public CachedRedrawController(BaltieEditorControl control)
		{
			this.control = control;
			this.Clear();
		}

		private object sync = new object();

		public void Clear()
		{
			lock(sync) 
			{
				this.refreshBounds = Rectangle.Empty;
			}
		}
	
		/// <summary>
		/// Glyph bounds are logical and are converted to viewport coordinates before joining the
		/// pending area.
		/// </summary>
		public void UnionBounds(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph)
		{
			lock(sync) 
			{
				Rectangle bounds = glyph.Bounds;
				bounds = this.control.LogicalToViewport(bounds);
				this.UnionBounds(bounds);
			}
		}

		/// <summary>
		/// Pending bounds are invalidated without child controls and then reset, so each area is
		/// redrawn once.
		/// </summary>
		public void Invalidate()
		{
			lock(sync) 
			{
				if(this.refreshBounds != Rectangle.Empty) 
				{
					this.control.Invalidate(this.refreshBounds, false);
				}
				this.Clear();
			}
		}

		public void UnionBounds()
		{
			this.UnionBounds(this.control.ClientRectangle);
		}

		/// <summary>
		/// The area grows by one pixel on each side so borders and anti-aliased edges are
		/// repainted.
		/// </summary>
		public void UnionBounds(Rectangle rectangle)
		{
			rectangle.X--;
			rectangle.Y--;
			rectangle.Width += 2;
			rectangle.Height += 2;

			lock(sync) 
			{
				// Empty is a placeholder; joining it with Union would stretch the area to the
				// origin.
				if(this.refreshBounds == Rectangle.Empty) 
				{
					this.refreshBounds = rectangle;
				}
				else 
				{
					this.refreshBounds = Rectangle.Union(this.refreshBounds, rectangle);
				}
			}
		}
	}
}
