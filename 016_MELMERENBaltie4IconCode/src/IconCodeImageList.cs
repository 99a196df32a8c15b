namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Pictures of the icon code kept in the editor's glyph strip (cells of 37 x 27 pixels), for
	/// icons whose picture depends on their value rather than on their prototype.
	/// </summary>
	public sealed class IconCodeImageList
	{
		private IconCodeImageList()
		{
		}

		/// <summary>
		/// Cells of the strip after the prototypes' last (IconPrototypes.xml, MaxImageIndex 1013).
		/// </summary>
		public enum ImageIndices
		{
			CSharpCode = 1014,
			TypedKeywordIsAssignableFrom,
			MouseLeftButton,
			MouseRightButton,
			MouseMiddleButton,
			MouseNoButton,
			AnyMouse,
		}
	}
}
