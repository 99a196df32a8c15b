#region using
using System.Drawing;
#endregion

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Drops every invalidation; used during a massive update, after which the whole editor is
	/// repainted. One instance serves every editor.
	/// </summary>
	internal sealed class FakeRedrawController : IRedrawController
	{
		public static readonly FakeRedrawController Instance = new FakeRedrawController();

		private FakeRedrawController()
		{
		}

		#region IRedrawController
		public bool IsNull
		{
			get 
			{
				return true;
			}
		}

		/// <summary>
		/// The shared instance serves no single editor.
		/// </summary>
		public BaltieEditorControl Control
		{
			get 
			{
				return null;
			}
		}

		public void Clear()
		{
		}

		public void UnionBounds(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph)
		{
		}

		public void UnionBounds()
		{
		}

		public void UnionBounds(Rectangle rectangle)
		{
		}

		public void Invalidate()
		{
		}
		#endregion
	}
}
