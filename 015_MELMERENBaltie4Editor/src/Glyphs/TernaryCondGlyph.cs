/*
 * Image glyph for a TernaryCondCommand that counts as a body-method glyph and picks one of two
 * image indexes depending on DesignMode.
 */
using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class TernaryCondGlyph : StandartImageGlyph, IBodyMethodGlyph
	{
		protected TernaryCondGlyph () : this(new TernaryCondCommand ())
		{
		}

		protected TernaryCondGlyph (TernaryCondCommand command) : base(command)
		{
		}

		public override void AfterInsertedFromTable (bool focus, bool persistant, params MELMEREN.Baltie4.Editor.Glyphs.Glyph [] glyphs)
		{
			base.AfterInsertedFromTable (focus, persistant, glyphs);
			if (this.GlyphCollection != null) {
				// Each insert shifts this glyph right. From index 4, the left bracket takes 4 and
				// pushes the glyph to 5, and the right bracket takes 5 and pushes it to 6. The
				// separator then lands at 7, giving the order: brackets, glyph, separator.
				int i = this.Index;
				this.GlyphCollection.Insert (i, GlyphFactory.CreateInstance(new RoundBracketCommand (IconDirection.Left)));
				this.GlyphCollection.Insert (i + 1, GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right)));
                this.GlyphCollection.Insert(i + 3, GlyphFactory.CreateInstance(new TernarySepCommand()));
			}
		}

		public virtual bool IsBodyMethodGlyph {
			get { return true; }
		}

        public override int ImageIndex
        {
            get
            {
                if (DesignMode)
                {
                    return 242;
                }
                return 243;
            }
        }
	}
}
