/*
 * Walks an array of glyphs and puts them into edit mode one after another, but only those that
 * belong to the given editor control and are editable. EditNext starts at the current index and
 * opens the first matching glyph. When that glyph finishes editing without cancelling, the handler
 * moves one step on and calls EditNext again, so edits chain through the array until a cancel or
 * its end. The cursor is shared state; Reset sends the walk back to the first glyph.
 */
using System;
using System.ComponentModel;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    public class GlyphCollectionEditor
    {
        private Glyph[] glyphs;

        private BaltieEditorControl control;

        /// <summary>
        /// Index of the glyph being edited, or where the next search starts. EditNext sets it to
        /// the glyph it opens, so MoveNext then steps past that glyph.
        /// </summary>
        private int currentIndex;

        public GlyphCollectionEditor(BaltieEditorControl control, Glyph[] glyphs)
        {
            if (glyphs == null) 
                throw new ArgumentNullException("glyphs");
            if (control == null) 
                throw new ArgumentNullException("control");

            this.glyphs = glyphs;
            this.control = control;
            this.currentIndex = 0;
        }

        public void Reset()
        {
            currentIndex = 0;
        }

        public void MoveNext()
        {
            ++currentIndex;
        }

        /// <summary>
        /// Scans from currentIndex onward, not from zero, and returns false when nothing is left;
        /// currentIndex is then left unchanged. For example, with glyphs [foreign, editable,
        /// read-only, editable] and currentIndex 0, it opens index 1. After that edit ends, the
        /// search resumes at 2, skips the read-only glyph and opens index 3.
        /// </summary>
        public bool EditNext()
        {
            for (int i = currentIndex; i < glyphs.Length; ++i) {
                if (glyphs[i].Editor == control && glyphs[i].Editable)
                {
                    currentIndex = i;
                    HookAndEdit(glyphs[i]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The handlers are attached before BeginEdit so the EndEditing of this edit reaches this
        /// editor.
        /// </summary>
        public void HookAndEdit(Glyph glyph)
        {
            if (glyph == null) 
                throw new ArgumentNullException("glyph");
            glyph.BeginEditing += glyph_BeginEditing;
            glyph.EndEditing += glyph_EndEditing;
            glyph.BeginEdit();
        }

        private void UnhookGlyph(Glyph glyph)
        {
            if (glyph == null)
                throw new ArgumentNullException("glyph");
            glyph.BeginEditing -= glyph_BeginEditing;
            glyph.EndEditing -= glyph_EndEditing;
        }

        /// <summary>
        /// Unhooks first so the finished glyph will not report to this editor again. A cancelled
        /// edit ends the chain and keeps currentIndex on that glyph.
        /// </summary>
        private void glyph_EndEditing(object sender, CancelEventArgs e)
        {
            UnhookGlyph(((Glyph) sender));
            if (!e.Cancel) {
                MoveNext();
                EditNext();
            }
        }

        private void glyph_BeginEditing(object sender, EventArgs e)
        {
        }
    }
}
