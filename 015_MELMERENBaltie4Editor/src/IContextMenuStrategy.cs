using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Builds and shows the context menu of a <see cref="BaltieEditorControl"/> for the glyphs
	/// under the mouse or selected.
	/// </summary>
	public interface IContextMenuStrategy
	{
		/// <summary>
		/// Builds the menu for the glyphs and shows it at the mouse.
		/// </summary>
		void ShowContextMenu(MouseEventArgs e, MELMEREN.Baltie4.Editor.Glyphs.Glyph[] glyphs);

		/// <summary>
		/// Gets the glyphs the shown menu acts on.
		/// </summary>
		MELMEREN.Baltie4.Editor.Glyphs.Glyph[] GetActualGlyphs();

		/// <summary>
		/// Gets storage that lives as long as the shown menu.
		/// </summary>
		MELMEREN.SourceCode.Memorizer Memorizer { get; }
	}
}
