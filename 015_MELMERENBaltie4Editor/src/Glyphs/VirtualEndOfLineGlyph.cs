using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Stands for the end of a row that has no <see cref="EndOfLineGlyph"/>: a region hands it out
	/// pointed at such a row. It is in no row itself, so it lies just after the row's last glyph.
	/// </summary>
	[Serializable]
	public class VirtualEndOfLineGlyph : EndOfLineGlyph
	{
		internal VirtualEndOfLineGlyph() : base(new EndOfLineCommand())
		{
		}

		/// <summary>
		/// Points the glyph at the end of <paramref name="row"/> of the editor, without putting it
		/// into the row.
		/// </summary>
		internal void SetEditorInfo(BaltieEditorControl editor, GlyphCollection row)
		{
			this.editor = editor;
			this.collection = row;
		}
	}
}
