using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// The context menu being built, as glyphs see it in
	/// <see cref="MELMEREN.Baltie4.Editor.Glyphs.Glyph.OnBuildContextMenu"/>.
	/// </summary>
	public interface IContextMenuProvider
	{
		/// <summary>
		/// Gets the menu.
		/// </summary>
		ContextMenu ContextMenu { get; }

		/// <summary>
		/// Gets the items of the menu.
		/// </summary>
		Menu.MenuItemCollection MenuItems { get; }

		/// <summary>
		/// Gets storage that lives as long as this one menu.
		/// </summary>
		MELMEREN.SourceCode.Memorizer Memorizer { get; }

		/// <summary>
		/// Shows the IDE icon of the given name beside the item.
		/// </summary>
		void SetImageIndex(MenuItem item, string index);
	}
}
