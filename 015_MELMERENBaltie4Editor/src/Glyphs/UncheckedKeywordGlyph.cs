/*
 * Image glyph for an UncheckedKeywordCommand that is drawn indented and counts as a body-method
 * glyph. When inserted from the table, it places a left brace and a right brace right after
 * itself.
 */
using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class UncheckedKeywordGlyph : StandartImageGlyph, IBodyMethodGlyph
	{
		protected UncheckedKeywordGlyph () : this(new UncheckedKeywordCommand ())
		{
		}

		protected UncheckedKeywordGlyph (UncheckedKeywordCommand command) : base(command)
		{
			State |= DrawGlyphState.Indent;
		}

		internal protected override void ValidateSelection (ValidateSelectionArgs e)
		{
			base.ValidateSelection (e);
			// Only when a glyph follows is that next glyph passed to the parenthesis validator
			// with the "RoundBracket" kind; a glyph at the end adds no check.
			if (Index + 1 < GlyphCollection.Count) {
				ParenthesisSelectionValidator.Instance.ValidateSelection (GlyphCollection [Index + 1], e, "RoundBracket");
			}
		}

		public virtual bool IsBodyMethodGlyph {
			get { return true; }
		}

		public override void AfterInsertedFromTable (bool focus, bool persistant, params MELMEREN.Baltie4.Editor.Glyphs.Glyph [] glyphs)
		{
			base.AfterInsertedFromTable (focus, persistant, glyphs);
			if (this.GlyphCollection != null) {
				int i = this.Index;
				// Inserting at i + 1 and then i + 2 keeps this glyph at i, so from index 3 the
				// braces land at 4 and 5.
				this.GlyphCollection.Insert (i + 1, GlyphFactory.CreateInstance (new BraceCommand (IconDirection.Left)));
				this.GlyphCollection.Insert (i + 2, GlyphFactory.CreateInstance (new BraceCommand (IconDirection.Right)));
			}
		}

        public override int ImageIndex
        {
            get { return 178; }
        }

	}
}
