/*
 * Glyph for a Baltie2DAreaClearBackgroundCommand that draws image 1030 and, after the base
 * selection check, hands the glyph that follows it to the shared parenthesis validator as a
 * RoundBracket.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
    public class Baltie2DAreaClearBackgroundGlyph : StandartImageGlyph
    {
        
        protected internal override void ValidateSelection(ValidateSelectionArgs e){
            base.ValidateSelection(e);
            // The bound check skips the bracket check when this glyph is last in its row.
            if (Index + 1 < GlyphCollection.Count)
            {
                ParenthesisSelectionValidator.Instance.ValidateSelection(GlyphCollection[Index + 1], e, "RoundBracket");
            }
        }        

        protected Baltie2DAreaClearBackgroundGlyph() : this(new Baltie2DAreaClearBackgroundCommand()){}
        protected Baltie2DAreaClearBackgroundGlyph(Baltie2DAreaClearBackgroundCommand command) : base(command){}
        public override int ImageIndex{get { return 1030; }}
    }
}
