#region using
using System.Drawing;
#endregion

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Decides when invalidated areas of a <see cref="BaltieEditorControl"/> are repainted: at
	/// once, collected until the update ends, or not at all during a massive update.
	/// </summary>
	public interface IRedrawController
	{
		/// <summary>
		/// Gets whether the controller drops every invalidation (the whole control is repainted later).
		/// </summary>
		bool IsNull { get; }

		/// <summary>
		/// Gets the editor that is repainted.
		/// </summary>
		BaltieEditorControl Control { get; }

		/// <summary>
		/// Forgets the areas collected so far.
		/// </summary>
		void Clear();

		/// <summary>
		/// Adds the area of the glyph.
		/// </summary>
		void UnionBounds(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph);

		/// <summary>
		/// Adds the whole client area.
		/// </summary>
		void UnionBounds();

		/// <summary>
		/// Adds an area in viewport coordinates.
		/// </summary>
		void UnionBounds(Rectangle rectangle);

		/// <summary>
		/// Repaints what was collected.
		/// </summary>
		void Invalidate();
	}
}
