#region using
using System.Drawing;
#endregion

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Invalidates every area at once; used while no update is running.
	/// </summary>
	internal class DirectRedrawController : IRedrawController
	{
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

		public DirectRedrawController(BaltieEditorControl control)
		{
			this.control = control;
		}

		/// <summary>
		/// Nothing is collected, so there is nothing to forget.
		/// </summary>
		public void Clear()
		{
		}

		/// <summary>
		/// Glyph bounds are logical and are converted to viewport coordinates first.
		/// </summary>
		public void UnionBounds(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph)
		{
			this.UnionBounds(this.control.LogicalToViewport(glyph.Bounds));
		}

		public void UnionBounds()
		{
			this.control.Invalidate(false);
		}

		/// <summary>
		/// The area grows by one pixel on each side, as in <see cref="CachedRedrawController"/>,
		/// so borders and anti-aliased edges are repainted.
		/// </summary>
		public void UnionBounds(Rectangle rectangle)
		{
			rectangle.Inflate(1, 1);
			this.control.Invalidate(rectangle, false);
		}

		/// <summary>
		/// Every area has already been invalidated.
		/// </summary>
		public void Invalidate()
		{
		}
	}
}
