/*
 * Help glyph for a BaltieUnconjureLastModelCommand. It wraps the command in a CharacterGlyph and
 * always reports image index 86.
 */
using System;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
    [Serializable]
    public class BaltieUnconjureLastModelGlyph : CharacterGlyph
    {
        public override int ImageIndex
        {
            get { return 86; }
        }

        /// <summary>
        /// Creates its own new command and goes through the base constructor only. Unlike the
        /// constructor below, it leaves HasBorder and BackColor as the base class sets them.
        /// </summary>
        protected BaltieUnconjureLastModelGlyph()
            : base(new BaltieUnconjureLastModelCommand())
        { }

        protected BaltieUnconjureLastModelGlyph(BaltieUnconjureLastModelCommand command)
            : base(command)
        {
            HasBorder = false;
            BackColor = System.Drawing.Color.Black;
        }
    }
}
