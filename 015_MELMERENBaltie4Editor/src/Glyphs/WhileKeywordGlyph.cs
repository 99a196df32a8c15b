/*
 * Editor glyph for the while keyword that draws image 50 and is marked for indented drawing. When
 * it is inserted from the table, the glyphs after it are lifted out, a round bracket pair and an
 * opening brace are placed right after it, and two new rows are added below. The second new row is
 * indented to the keyword's position and holds the closing brace, followed by the lifted glyphs.
 * It claims a right round bracket as its own and checks the following glyph during selection
 * validation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs {
    [Serializable]
    public class WhileKeywordGlyph : KeywordGlyph, IParenthesisOwner, IBodyMethodGlyph{
        /// <summary>
        /// Only a right-side RoundBracket counts as owned; a left bracket or any other parenthesis
        /// type returns false.
        /// </summary>
        public bool IsParenthesisOwner(string parenthesisType, LeftRight leftRight) {
            return LeftRight.Right == leftRight && parenthesisType == "RoundBracket";
        }

        protected internal override void ValidateSelection(ValidateSelectionArgs e){
            base.ValidateSelection(e);
            if (Index + 1 < GlyphCollection.Count){
                ParenthesisSelectionValidator.Instance.ValidateSelection(GlyphCollection[Index + 1], e, "RoundBracket");
            }
        }

        public virtual bool IsBodyMethodGlyph{
            get{ return true; }
        }

        public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphsx){
            base.AfterInsertedFromTable(focus, persistant, glyphsx);
            if (GlyphCollection != null){
                var gcIndex = Index;
                // The trailing glyphs are copied out and removed first so the brackets and brace
                // sit directly after the keyword; they are reinserted after the closing brace two
                // rows down.
                var followingGlyphs = GlyphCollection.ToArray(Index + 1);
                GlyphCollection.RemoveRange(Index + 1);
                GlyphCollection.Insert(gcIndex + 1, GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)));
                GlyphCollection.Insert(gcIndex + 2, GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right)));
                GlyphCollection.Insert(gcIndex + 3, GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Left)));
                Data.GlyphCollection gc = GlyphCollection;
                // Each AddNewRow call starts from the row returned by the call before it, so the
                // closing brace lands two rows below the keyword, with one new row between the
                // braces.
                gc = Editor.AddNewRow(gc.Row + 1, true, true);
                gc = Editor.AddNewRow(gc.Row + 1, false, false);
                // The keyword's saved index sets the indent and the brace's position; with the
                // keyword at index 2, the brace goes to 2 and the lifted glyphs to 3 onward.
                gc.Indent = gcIndex;
                gc.Insert(gc.Indent, GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Right)));
                gc.InsertRange(gcIndex + 1, followingGlyphs);
            }
        }

        protected WhileKeywordGlyph() : this(new WhileKeywordCommand()){}

        protected WhileKeywordGlyph(WhileKeywordCommand command) : base(command){
            // Adds the Indent flag to whatever drawing state the base constructor set.
            State |= DrawGlyphState.Indent;
        }

        public override int ImageIndex{
            get { return 50; }
        }
    }
}
