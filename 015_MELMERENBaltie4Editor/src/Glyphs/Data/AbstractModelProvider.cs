/*
 * Keeps a reference count of the editor controls that show a derived provider's models, so that
 * after a model change every registered, live editor can be repainted. Calls to AddEditor and
 * RemoveEditor must be paired. Each AddEditor raises the control's count, and the control leaves
 * the table only when RemoveEditor brings that count to zero. InvalidateEditors walks the table
 * under the same lock and either repaints directly or posts the repaint, depending on the calling
 * thread. Drawing, cookie handling and viewer activation are left abstract for subclasses.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    public abstract class AbstractModelProvider : IModelControllerProvider, IModelViewer
    {
        protected AbstractModelProvider()
        {
        }

        /// <summary>
        /// Maps each registered editor control to how many times it has been added, stored as a
        /// boxed int; a key is present only while its count is at least one.
        /// </summary>
        private Hashtable editors = new Hashtable();

        public void AddEditor(BaltieEditorControl baltieEditorControl)
        {
            if (baltieEditorControl == null)
            {
                throw new ArgumentNullException("baltieEditorControl");
            }

            // Locking on SyncRoot keeps the check-then-update step atomic against concurrent
            // RemoveEditor and InvalidateEditors calls.
            lock (editors.SyncRoot)
            {
                if (!editors.Contains(baltieEditorControl))
                {
                    editors.Add(baltieEditorControl, 1);
                }
                else
                {
                    // A repeat registration raises the count, e.g. two AddEditor calls leave 2, so
                    // one RemoveEditor keeps the control registered.
                    editors[baltieEditorControl] = (int)editors[baltieEditorControl] + 1;
                }
            }
        }

        public void RemoveEditor(BaltieEditorControl baltieEditorControl)
        {
            if (baltieEditorControl == null)
            {
                throw new ArgumentNullException("baltieEditorControl");
            }

            lock (editors.SyncRoot)
            {
                // Removing a control that was never added does nothing, because the Hashtable
                // indexer yields null for a missing key.
                if (editors[baltieEditorControl] != null)
                {
                    int l = (int)editors[baltieEditorControl];
                    l--;

                    // When the count falls from 1 to 0 the entry is deleted rather than stored as
                    // zero, so the table never keeps keys with a zero count.
                    if (l == 0)
                    {
                        editors.Remove(baltieEditorControl);
                    }
                    else
                    {
                        editors[baltieEditorControl] = l;
                    }
                }
            }
        }

        protected void InvalidateEditors()
        {
            BaltieEditorControl editor;

            lock (editors.SyncRoot)
            {
                foreach (DictionaryEntry de in editors)
                {
                    editor = (BaltieEditorControl)de.Key;
                    // Disposed controls and controls without a window handle are skipped, since
                    // Invalidate and BeginInvoke need a live handle.
                    if (editor != null &&
                        !editor.IsDisposed &&
                        editor.IsHandleCreated)
                    {
                        // From a non-UI thread the repaint is posted with BeginInvoke, so this
                        // loop does not wait on the UI thread while holding the lock.
                        if (editor.InvokeRequired)
                        {
                            editor.BeginInvoke(new MethodInvoker(editor.Invalidate));
                        }
                        else
                        {
                            editor.Invalidate();
                        }
                    }
                }
            }
        }

        //Model provider
        public abstract bool DrawImage(object cookie, System.Drawing.Graphics g, int x, int y, int w, int h);
        public abstract bool DrawImage(object cookie, System.Drawing.Graphics g, int x, int y);
        public abstract bool ShouldDrawBackground(object cookie);
        public abstract object CreateCookie(MELMEREN.Baltie4.Editor.Glyphs.Glyph glyph, string modelName);
        public abstract System.Type ModelIdentifierType { get; }
        public abstract void DestroyCookie(object cookie);
        public abstract System.Drawing.Size GetImageSize(object cookie);
        public abstract System.Drawing.Rectangle GetImageRectangle(object cookie);

        //Model viewer
        public abstract void Activate(SimpleDragDropController dragDropController, MELMEREN.Baltie4.Editor.Glyphs.Data.ModelViewerCallback callback, bool moveCursor, object highlightedObject);
        /// <summary>
        /// Same activation with no highlighted object.
        /// </summary>
        public void Activate(SimpleDragDropController dragDropController, MELMEREN.Baltie4.Editor.Glyphs.Data.ModelViewerCallback callback, bool moveCursor)
        {
            Activate(dragDropController, callback, moveCursor, null);
        }
    }
}
