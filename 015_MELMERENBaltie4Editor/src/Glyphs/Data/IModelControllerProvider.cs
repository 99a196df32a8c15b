/*
 * Extends the model viewer with drawing and sizing of model images identified by opaque cookies,
 * which are created from a glyph and model name and later destroyed, plus editor registration.
 */
using System;
using System.Drawing;
using MELMEREN.ModelEditor;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IModelControllerProvider: IModelViewer {
        /// <summary>
        /// One overload draws into a given width and height; the other takes only a position.
        /// </summary>
        bool DrawImage(object cookie, Graphics g, int x, int y, int w, int h);
        bool DrawImage(object cookie, Graphics g, int x, int y);
        Size GetImageSize(object cookie);
        Rectangle GetImageRectangle(object cookie);

        object CreateCookie(Glyph glyph, string modelName);
        void DestroyCookie(object modelName);

        bool ShouldDrawBackground(object cookie);
        Type ModelIdentifierType { get; }

        void AddEditor(BaltieEditorControl baltieEditorControl);
        void RemoveEditor(BaltieEditorControl baltieEditorControl);
    }
}
