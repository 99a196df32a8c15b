/*
 * Defines the glyphs for the using and if keywords, which behave alike apart from their command
 * and image. Inserting either keyword from the table adds round brackets and braces after it. Its
 * selection checks pass the next glyph to the parenthesis validator as a round bracket. Both
 * glyphs add the Indent drawing state.
 */
using System;
using System.ComponentModel;

using static MELMEREN.SourceCode.UserData.DataObject;

using MELMEREN.Baltie4.IconCode;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
    #region Keywords

    #region BodyKeywords

    [Serializable]
    public class UsingKeywordGlyph : StandartImageGlyph,
        Data.IParenthesisOwner, Data.IBodyMethodGlyph
    {
        /// <summary>
        /// The next glyph, if there is one, is checked as a RoundBracket by the shared validator;
        /// the bounds check stops a keyword at the end of the collection from reading past it.
        /// </summary>
        protected internal override void ValidateSelection(ValidateSelectionArgs e)
        {            
            base.ValidateSelection(e);
            if (Index + 1 < GlyphCollection.Count)
                Data.ParenthesisSelectionValidator.Instance.ValidateSelection(GlyphCollection[Index + 1], e, "RoundBracket");
        }

        #region IParenthesisOwner
        /// <summary>
        /// Answers true only for the right-hand round bracket.
        /// </summary>
        public bool IsParenthesisOwner(string parenthesisType,Data.LeftRight leftRight) 
        {
            return (leftRight == Data.LeftRight.Right) && (parenthesisType == "RoundBracket");
        }
        #endregion

        #region IBodyMethod
                

        public virtual bool IsBodyMethodGlyph
        {
            get
            {
                return true;
            }
        }        
        #endregion


        /// <summary>
        /// Inserts four glyphs after this one; Index is read once, so each insert goes one position
        /// further on. For a keyword at index 5, the left round bracket lands at 6, the right one
        /// at 7, the left brace at 8 and the right brace at 9. Nothing is inserted when the glyph
        /// is in no collection.
        /// </summary>
        public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
        {
            base.AfterInsertedFromTable(focus, persistant, glyphs);
            if (GlyphCollection != null)
            {
                int index = this.Index;
                GlyphCollection.Insert(index + 1, Data.GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)));
                GlyphCollection.Insert(index + 2, Data.GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right)));

                GlyphCollection.Insert(index + 3, Data.GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Left)));
                GlyphCollection.Insert(index + 4, Data.GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Right)));
            }
        }

        /// <summary>
        /// The parameterless constructor builds a fresh command.
        /// </summary>
        protected UsingKeywordGlyph() : this(new UsingKeywordCommand())
        {
        }

        protected UsingKeywordGlyph(UsingKeywordCommand command) : base(command)
        {
            // Adds Indent to whatever state the base constructor set.
            this.State |= Data.DrawGlyphState.Indent;
        }




        /// <summary>
        /// Fixed image index for this keyword.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                return 122;
            }
        }
    }

    /// <summary>
    /// Behaves like UsingKeywordGlyph apart from the command type and the image index.
    /// </summary>
    [Serializable]
    public class IfKeywordGlyph : StandartImageGlyph, Data.IParenthesisOwner, Data.IBodyMethodGlyph
    {
        #region IParenthesisOwner
        public bool IsParenthesisOwner(string parenthesisType,Data.LeftRight leftRight) 
        {
            return (leftRight == Data.LeftRight.Right) && (parenthesisType == "RoundBracket");
        }

        /// <summary>
        /// The bounds check keeps a trailing keyword from reading past the collection.
        /// </summary>
        protected internal override void ValidateSelection(ValidateSelectionArgs e)
        {            
            base.ValidateSelection(e);
            if (Index + 1 < GlyphCollection.Count)
                Data.ParenthesisSelectionValidator.Instance.ValidateSelection(GlyphCollection[Index + 1], e, "RoundBracket");
        }
        #endregion

        #region IBodyMethod

        public virtual bool IsBodyMethodGlyph
        {
            get
            {
                return true;
            }
        }        
        #endregion

        /// <summary>
        /// Inserts the same round bracket pair and braces as the using keyword, directly after this
        /// glyph.
        /// </summary>
        public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
        {
            base.AfterInsertedFromTable(focus, persistant, glyphs);
            if (GlyphCollection != null)
            {
                int index = this.Index;
                GlyphCollection.Insert(index + 1, Data.GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)));
                GlyphCollection.Insert(index + 2, Data.GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right)));

                GlyphCollection.Insert(index + 3, Data.GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Left)));
                GlyphCollection.Insert(index + 4, Data.GlyphFactory.CreateInstance(new BraceCommand(IconDirection.Right)));
            }
        }




        /// <summary>
        /// The parameterless constructor builds a fresh command.
        /// </summary>
        protected IfKeywordGlyph() : this(new IfKeywordCommand())
        {
        }

        protected IfKeywordGlyph(IfKeywordCommand command) : base(command)
        {
            // Adds Indent to whatever state the base constructor set.
            this.State |= Data.DrawGlyphState.Indent;
        }


        /// <summary>
        /// Fixed image index for this keyword.
        /// </summary>
        public override int ImageIndex
        {
            get
            {
                return 52;
            }
        }
    }
    #endregion
    #endregion
}
