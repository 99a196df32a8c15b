/*
 * Glyph for a TransparencyCommand that draws image 844 and, after the base selection check, passes
 * the next glyph in its row to the shared parenthesis validator as a RoundBracket.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
    public class TransparencyGlyph : StandartImageGlyph
    {
        
        protected internal override void ValidateSelection(ValidateSelectionArgs e){
            base.ValidateSelection(e);
            if (Index + 1 < GlyphCollection.Count)
            {
                ParenthesisSelectionValidator.Instance.ValidateSelection(GlyphCollection[Index + 1], e, "RoundBracket");
            }
        }        

        /// <summary>
        /// The parameterless constructor creates a fresh TransparencyCommand for each instance.
        /// </summary>
        protected TransparencyGlyph() : this(new TransparencyCommand()){}
        protected TransparencyGlyph(TransparencyCommand command) : base(command){}
        public override int ImageIndex{get { return 844; }}
    }
}
