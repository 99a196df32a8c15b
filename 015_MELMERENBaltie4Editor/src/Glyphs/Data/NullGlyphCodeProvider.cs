namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Code provider of an editor without code: rows stand alone, with no code model behind them.
	/// </summary>
	public sealed class NullGlyphCodeProvider : IGlyphCodeProvider
	{
		public static readonly NullGlyphCodeProvider Instance = new NullGlyphCodeProvider();

		private BaltieEditorCodeLoaderInfo info;

		private NullGlyphCodeProvider()
		{
		}

		public void CreateGlyphCode(BaltieEditorCodeLoaderInfo info)
		{
			this.info = info;
		}

		/// <summary>
		/// No model holds the glyph's command.
		/// </summary>
		public void RemoveGlyphCommand(Glyph glyph)
		{
		}

		public void AddGlyphCommand(Glyph glyph)
		{
		}

		/// <summary>
		/// Empties the editor's rows.
		/// </summary>
		public void RemoveAllGlyphs()
		{
			if (info != null)
			{
				info.CommandToGlyph.Clear();
				info.RowCollection.Clear();
			}
		}

		public void DisposeGlyphCode()
		{
			info = null;
		}

		public RowRegion TopLevelRegion
		{
			get { return null; }
		}
	}
}
