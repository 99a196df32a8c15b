using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// How a <see cref="BaltieEditorControl"/> answers its Find and Replace commands; the editor's
	/// own strategy opens the find and replace form, a host may set another.
	/// </summary>
	public interface IFindAndReplaceStrategy
	{
		/// <summary>
		/// Starts a search.
		/// </summary>
		void Find();

		/// <summary>
		/// Starts a search and replace.
		/// </summary>
		void Replace();

		/// <summary>
		/// Starts a replace of the glyph sequence <paramref name="what"/> by <paramref name="with"/>.
		/// </summary>
		void Replace(Glyph[] what, Glyph[] with);
	}
}
