/*
 * Glyph for a Vector3Command that draws image 853; validating a selection runs the base check and
 * then gives the following glyph to the shared parenthesis validator as a RoundBracket.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
    public class Vector3Glyph : StandartImageGlyph
    {
        
        protected internal override void ValidateSelection(ValidateSelectionArgs e){
            base.ValidateSelection(e);
            // When this glyph ends its row, only the base check runs.
            if (Index + 1 < GlyphCollection.Count)
            {
                ParenthesisSelectionValidator.Instance.ValidateSelection(GlyphCollection[Index + 1], e, "RoundBracket");
            }
        }        

        protected Vector3Glyph() : this(new Vector3Command()){}
        protected Vector3Glyph(Vector3Command command) : base(command){}
        public override int ImageIndex{get { return 853; }}
    }
}
