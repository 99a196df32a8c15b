#region using


using MELMEREN.XUtility;
using MELMEREN.IDE.Services;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Xml
{
    #region Html
    /// <summary>
    /// The html root tag cannot be removed or moved, while its closing tag can.
    /// </summary>
    public class HtmlOpeningTagGlyph : AbstractOpeningXmlTagGlyph
    {
        protected HtmlOpeningTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                // Opening and closing tags share one image index, and only the glyph type tells
                // them apart.
                return 899; 
            }
        }

        public override bool CanRemove
        {
            get
            {
                return false;
            }
        }
        public override bool CanMove
        {
            get 
            {
                return false;
            }
        }
    }

    public class HtmlClosingTagGlyph : AbstractClosingXmlTagGlyph
    {
        protected HtmlClosingTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                return 899; 
            }
        }
        public override bool CanRemove
        {
            get
            {
                return true;
            }
        }
        public override bool CanMove
        {
            get 
            {
                return true;
            }
        }
    }
    #endregion

    #region Body Tag
    public class BodyOpeningTagGlyph : AbstractOpeningXmlTagGlyph
    {
        protected BodyOpeningTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                // Index of the body tag image, used for both its opening and closing glyphs.
                return 934;
            }
        }
    }

    public class BodyClosingTagGlyph : AbstractClosingXmlTagGlyph
    {
        protected BodyClosingTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                return 934;
            }
        }
    }
    #endregion

    #region Head Tag
    public class HeadOpeningTagGlyph : AbstractOpeningXmlTagGlyph
    {
        protected HeadOpeningTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                // Index of the head tag image, used for both its opening and closing glyphs.
                return 933;
            }
        }
    }

    public class HeadClosingTagGlyph : AbstractClosingXmlTagGlyph
    {
        protected HeadClosingTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                return 933;
            }
        }
    }
    #endregion

    #region P Tag
    public class POpeningTagGlyph : AbstractOpeningXmlTagGlyph
    {
        protected POpeningTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                // Index of the paragraph tag image, used for both its opening and closing glyphs.
                return 900;
            }
        }
    }

    public class PClosingTagGlyph : AbstractClosingXmlTagGlyph
    {
        protected PClosingTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                return 900;
            }
        }
    }
    #endregion

    #region Table Tags
    public class TableOpeningTagGlyph : AbstractOpeningXmlTagGlyph
    {
        protected TableOpeningTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                // Index of the table tag image, used for both its opening and closing glyphs.
                return 910;
            }
        }
    }

    public class TableClosingTagGlyph : AbstractClosingXmlTagGlyph
    {
        protected TableClosingTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                return 910;
            }
        }
    }

    public class TrOpeningTagGlyph : AbstractOpeningXmlTagGlyph
    {
        protected TrOpeningTagGlyph(IconCommand command) : base(command) { }

        public override int ImageIndex
        {
            get
            {
                // Index of the table row tag image; only the opening glyph appears here.
                return 911;
            }
        }
    }
    #endregion
}
