using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// Represents a gutter bar aside <see cref="TextEditor"/>.
    /// </summary>
    public class GutterBar
    {
        #region State
        /// <summary>
        /// The text editor into which the gutter bar is connected.
        /// </summary>
        private TextEditor textEditor = null;

        /// <summary>
        /// <see langword="true"/> to paint the "edge line" on the right of the gutter
        /// bar.
        /// </summary>
        protected readonly bool PaintEdgeLine;

        /// <summary>
        /// The value of <see cref="Width"/>.
        /// </summary>
        private int width;
        #endregion // State

        #region ctor
        /// <summary>
        /// Initializes the gutter bar that allows drawing custom graphics on the left
        /// of the <see cref="TextEditor"/> window with prescribed <paramref name="width"/>.
        /// </summary>
        /// <param name="width">Gutter bar width.</param>
        /// <param name="paintEdgeLine">
        /// Whether the gutter bar should, by default (using <see cref="PaintGutterBackground"/>), paint an "edge
        /// line" (which is a vertical line that limits the gutter bar on its right
        /// side).
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="width"/>is negative.
        /// </exception>
        public GutterBar(int width, bool paintEdgeLine)
        {
            // Zero is allowed. Only negative widths are rejected, here and in the setter.
            if (width < 0)
                throw new ArgumentOutOfRangeException("width");
            this.width       = width;
            this.PaintEdgeLine = paintEdgeLine;
        } // .ctor
        #endregion // ctor

        #region Properties
        /// <summary>
        /// The editor into which the gutter bar is connected, <see langword="null"/> if the
        /// gutter bar is not bound to any text editor.
        /// </summary>
        public TextEditor TextEditor { get { return this.textEditor; } }

        /// <summary>
        /// The width of gutter bar.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The value of a given change value is negative.
        /// </exception>
        public int Width
        {
            get { return width; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                // Setting an equal value raises no WidthChanged, so no relayout follows.
                if (value != this.width)
                {
                    this.width = value;
                    FireWidthChanged(EventArgs.Empty);
                }
            }
        } // Width
        #endregion // Properties
        #region Methods
        /// <summary>
        /// Paints the background of the gutter bar.
        /// </summary>
        /// <param name="graphics">
        /// Graphics surface for painting.
        /// </param>
        /// <param name="destRectangle">
        /// Area on which the gutter bar should paint.
        /// </param>
        /// <param name="clipRectangle">
        /// Clipping area of <paramref name="graphics"/>.
        /// </param>
        /// <remarks>
        /// Base implementation of the method draws a background and (when <see cref="PaintEdgeLine"/> is
        /// <see langword="true"/>) the edge line.
        /// </remarks>
        public virtual void PaintGutterBackground(Graphics graphics, Rectangle destRectangle, Rectangle clipRectangle)
        {
            if (graphics == null)
                throw new ArgumentNullException("graphics");
            // Takes one pixel off the fill so the edge line sits inside destRectangle. With X 0
            // and Width 20 the fill covers columns 0 to 18 and the line is drawn at column 19.
            if (PaintEdgeLine)
                --destRectangle.Width; // make place for the edge line...
            // paint background:
            graphics.FillRectangle(SystemBrushes.Control, destRectangle);
            // paint the edge line:
            if (PaintEdgeLine)
                graphics.DrawLine(
                    SystemPens.ControlDark,
                    destRectangle.Right, destRectangle.Top,
                    destRectangle.Right, destRectangle.Bottom - 1
                );
        } // PaintGutterBackground

        /// <summary>
        /// Paints the contents of the gutter bar.
        /// </summary>
        /// <param name="graphics">
        /// Graphics surface for painting.
        /// </param>
        /// <param name="destRectangle">
        /// Area on which the gutter bar should paint.
        /// </param>
        /// <param name="clipRectangle">
        /// Clipping area of <paramref name="graphics"/>.
        /// </param>
        /// <param name="topLine">
        /// Index of a line that is displayed atop of the text display area.
        /// </param>
        /// <param name="lineHeight">
        /// Height of a line. Useful for caculating coordinates of lines.
        /// </param>
        /// <remarks>
        /// The base implementation has no effect.
        /// </remarks>
        public virtual void PaintGutter(
            Graphics graphics,
            Rectangle destRectangle,
            Rectangle clipRectangle,
            int topLine,
            float lineHeight
        )
        {

        } // PaintGutter

        /// <summary>
        /// Called by the <see cref="TextEditor"/> when the gutter bar is clicked.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarMouseEventArgs"/> that contains the event data, e.g. "mouse
        /// position where the click occured".
        /// </param>
        public void ProcessMouseClick(GutterBarMouseEventArgs e)
        {
            FireMouseClick(e);
        } // ProcessMouseClick

        /// <summary>
        /// Called by the <see cref="TextEditor"/> when the mouse enters boundary of
        /// the gutter bar.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarMouseEventArgs"/> that contains the event data, e.g. "mouse
        /// position where the move occured".
        /// </param>
        public void ProcessMouseEnter(GutterBarMouseEventArgs e)
        {
            FireMouseEnter(e);
        }

        /// <summary>
        /// Called by the <see cref="TextEditor"/> when the mouse is moved within
        /// the boundary of the gutter bar.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarMouseEventArgs"/> that contains the event data, e.g. "mouse
        /// position where the move occured".
        /// </param>
        public void ProcessMouseMove(GutterBarMouseEventArgs e)
        {
            FireMouseMove(e);
        } // ProcessMouseMove

        /// <summary>
        /// Called by the <see cref="TextEditor"/> when the mouse leaves boundary of
        /// the gutter bar.
        /// </summary>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        public void ProcessMouseLeave(EventArgs e)
        {
            FireMouseLeave(e);
        } // ProcessMouseLeave

        /// <summary>
        /// Allows the gutter bar to customize the mouse cursor.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarSetCursorEventArgs"/> that contains the event data.
        /// </param>
        /// <remarks>
        /// <para>
        /// This method should be called from the gutter bar implementation in response 
        /// to a various mouse events, e.g. <see cref="OnMouseEnter"/>, 
        /// <see cref="OnMouseMove"/>.
        /// </para>
        /// </remarks>
        public void ProcessSetCursor(GutterBarSetCursorEventArgs e)
        {
            // Runs only the virtual OnSetCursor. No public event is raised for cursor queries.
            FireSetCursor(e);
        } // ProcessSetCursor

        /// <summary>
        /// Invalidates the area of this gutter bar within a bound <see cref="TextEditor"/>
        /// window. Does nothing on unbound gutter bars.
        /// </summary>
        public void Invalidate()
        {
            // BeginInvoke and invalidation need a live window handle. A bar that is unbound, bound
            // to a disposed editor or bound to one with no handle does nothing.
            if (this.textEditor != null
                && !this.textEditor.IsDisposed
                && this.textEditor.IsHandleCreated
            ) {
                // Calls from other threads are re-queued onto the editor's UI thread. The
                // invalidation happens later and the call returns at once.
                if (this.textEditor.InvokeRequired) {
                    this.textEditor.BeginInvoke(
                        new MethodInvoker(this.Invalidate)
                    );
                    return;
                }
                this.textEditor.InvalidateGutterBar(this);
            }
        } // Invalidate
        #endregion // Methods
        #region Events
        /// <summary>
        /// Occurs when the value of the <see cref="Width"/> is changed.
        /// </summary>
        public event EventHandler WidthChanged;

        /// <summary>
        /// Occurs when the mouse pointer is over the gutter bar and the mouse
        /// button is clicked.
        /// </summary>
        public event GutterBarMouseEventHandler MouseClick;

        /// <summary>
        /// Occurs when the mouse pointer enters the gutter bar;
        /// </summary>
        public event GutterBarMouseEventHandler MouseEnter;

        /// <summary>
        /// Occurs when the mouse pointer is moved when the mouse pointer is over
        /// the gutter bar.
        /// </summary>
        public event GutterBarMouseEventHandler MouseMove;

        /// <summary>
        /// Occurs when the mouse pointer leaves the gutter bar.
        /// </summary>
        public event EventHandler MouseLeave;
        #endregion // Events
        #region Virtuals
        /// <summary>
        /// Called when the gutter bar is inserted within a <see cref="TextEditor"/>
        /// or is removed from one.
        /// </summary>
        /// <param name="e">
        /// An <see cref="GutterBarTextEditorChangeEventArgs"/> that contains the event
        /// data.
        /// </param>
        /// <remarks>
        /// <para>
        /// <strong>Implements</strong> internal, thread-unsafe mechanism of notifying
        /// derivers.
        /// </para>
        /// <para>
        /// The base implementation of the method does nothing.
        /// </para>
        /// </remarks>
        protected virtual void OnTextEditorChanged(GutterBarTextEditorChangeEventArgs e)
        {

        } // OnTextEditorChanged

        /// <summary>
        /// Called when the mouse pointer is over the gutter bar and the mouse
        /// button is clicked.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarMouseEventArgs"/> that contains the event data, e.g. "which
        /// button has been clicked".
        /// </param>
        /// <remarks>
        /// <para>
        /// <strong>Implements</strong> thread-unsafe gutter bar-side processing of
        /// the event.
        /// </para>
        /// </remarks>
        protected virtual void OnMouseClick(GutterBarMouseEventArgs e)
        {

        } // OnMouseClick

        /// <summary>
        /// Called when the mouse pointer enters the gutter bar.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarMouseEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnMouseEnter(GutterBarMouseEventArgs e)
        {

        } // OnMouseEnter

        /// <summary>
        /// Called when the mouse pointer is moved when the mouse pointer is over
        /// the gutter bar.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarMouseEventArgs"/> that contains the event data, e.g. "mouse
        /// position where the move occured".
        /// </param>
        /// <remarks>
        /// <para>
        /// <strong>Implements</strong> thread-unsafe gutter bar-side processing of
        /// the event.
        /// </para>
        /// <para>
        /// The base implementation of the method does nothing.
        /// </para>
        /// </remarks>
        protected virtual void OnMouseMove(GutterBarMouseEventArgs e)
        {

        } // OnMouseMove

        /// <summary>
        /// Called when the mouse pointer leaves the gutter bar;
        /// </summary>
        /// <param name="e">
        /// An <see cref="EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnMouseLeave(EventArgs e)
        {

        } // OnMouseLeave

        /// <summary>
        /// Customizes the mouse cursor depending on the position of the mouse cursor.
        /// </summary>
        /// <param name="e">
        /// A <see cref="GutterBarSetCursorEventArgs"/> that contains the event data.
        /// </param>
        /// <remarks>
        /// <para>
        /// This method is called when the text editor needs to know the cursor that
        /// should be displayed while the mouse cursor is over the gutter bar.
        /// </para>
        /// <para>
        /// The base implementation of the method does nothing.
        /// </para>
        /// </remarks>
        protected virtual void OnSetCursor(GutterBarSetCursorEventArgs e)
        {

        } // OnSetCursor
        #endregion // Virtuals

        #region Fire***

        /// <summary>
        /// Fires the <see cref="OnTextEditorChanged"/> method.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireTextEditorChanged(GutterBarTextEditorChangeEventArgs e)
        {
            // Only the virtual is called. No public event exists for editor changes.
            this.OnTextEditorChanged(e);
        } // FireTextEditorChanged

        /// <summary>
        /// Fires the <see cref="WidthChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireWidthChanged(EventArgs e)
        {
            // The delegate is copied to a local so a concurrent unsubscribe between the null check
            // and the call cannot leave it null.
            var handler = this.WidthChanged;
            if (handler != null)
                handler(this, e);
        } // FireWidthChanged

        /// <summary>
        /// Fires the <see cref="MouseClick"/> event and the <see cref="OnMouseClick"/> method.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireMouseClick(GutterBarMouseEventArgs e)
        {
            // Each Fire method calls the virtual before the public event, so a deriving bar
            // handles the event before outside subscribers.
            this.OnMouseClick(e);
            var handler = this.MouseClick;
            if (handler != null)
                handler(this, e);
        } // FireMouseClick

        /// <summary>
        /// Fires the <see cref="MouseEnter"/> event and the <see cref="OnMouseEnter"/> method.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireMouseEnter(GutterBarMouseEventArgs e)
        {
            this.OnMouseEnter(e);
            var handler = this.MouseEnter;
            if (handler != null)
                handler(this,  e);
        } // FireMouseEnter

        /// <summary>
        /// Fires the <see cref="MouseMove"/> event and the <see cref="OnMouseMove"/> method.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireMouseMove(GutterBarMouseEventArgs e)
        {
            this.OnMouseMove(e);
            var handler = this.MouseMove;
            if (handler != null)
                handler(this, e);
        } // FireMouseMove

        /// <summary>
        /// Fires the <see cref="MouseLeave"/> event.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireMouseLeave(EventArgs e)
        {
            this.OnMouseLeave(e);
            var handler = this.MouseLeave;
            if (handler != null)
                 handler(this, e);
        } // FireMouseLeave

        /// <summary>
        /// Fires the <see cref="OnSetCursor"/> method.
        /// </summary>
        /// <param name="e">
        /// The event data.
        /// </param>
        private void FireSetCursor(GutterBarSetCursorEventArgs e)
        {
            this.OnSetCursor(e);
        } // FireSetCursor
        #endregion // Fire***

        /// <summary>
        /// A collection of gutter bars.
        /// </summary>
        public sealed class GutterBarCollection
        {
            #region State
            /// <summary>
            /// The parent text editor.
            /// </summary>
            private readonly TextEditor editor;

            /// <summary>
            /// The list of gutter bars, <see langword="null"/> if the collection is empty.
            /// </summary>
            private List<GutterBar>     gutterBars;

            /// <summary>
            /// The event handler for <see cref="GutterBar.WidthChanged"/> event.
            /// </summary>
            private EventHandler        gutterBar_WidthChanged_Handler;
            #endregion // State

            #region ctor
            /// <summary>
            /// Initializes a collection of gutter bars that belong to a given 
            /// <see cref="TextEditor"/>.
            /// </summary>
            /// <param name="editor">
            /// The parent text editor.
            /// </param>
            /// <exception cref="ArgumentNullException">
            /// The value of <paramref name="editor"/> is a null reference.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// The given text editor already has a gutter bar collection.
            /// </exception>
            public GutterBarCollection(TextEditor editor)
            {
                if (editor == null)
                    throw new ArgumentNullException("editor");
                // One collection per editor. The editor's GutterBars property must still be null
                // while this runs, so it is assigned after construction.
                if (editor.GutterBars != null)
                    throw new ArgumentException("TextEditor already has a gutter bar collection");

                this.editor = editor;
            } // .ctor
            #endregion // ctor

            #region Properties
            /// <summary>
            /// Number of gutter bars in the collection.
            /// </summary>
            public int Count
            {
                get
                {
                    // The list is created only on the first Insert, so an unused collection
                    // returns 0 here.
                    if (gutterBars == null)
                        return 0;
                    else
                        return gutterBars.Count;
                }
            } // Count

            /// <summary>
            /// The gutter bar in the collection at the specified <paramref name="index"/> position.
            /// </summary>
            /// <param name="index">The 0-based index of the gutter bar in the collection.</param>
            public GutterBar this[int index]
            {
                get
                {
                    if (index < 0 || index >= Count)
                        throw new ArgumentOutOfRangeException("index");
                    return gutterBars[index];
                }
                set
                {
                    // The setter only replaces an existing slot. Count > 0 means Insert has
                    // already run and the width handler exists.
                    if (index < 0 || index >= Count)
                        throw new ArgumentOutOfRangeException("index");
                    if (value == null)
                        throw new ArgumentNullException("value");
                    // Putting back the same bar fails here too, because it is still bound to this
                    // editor.
                    if (value.textEditor != null)
                        throw new ArgumentException("Gutter bar already inserted in a text editor", "value");
                    // The old bar is unbound before the new one takes its slot, so it stops
                    // reporting width changes to this editor.
                    RemoveBindings(gutterBars[index]);
                    gutterBars[index] = value;
                    InsertBindings(value);
                    NotifyChanged();
                }
            } // this[int]
            #endregion // Properties
            #region Methods
            /// <summary>
            /// Removes all gutter bars in the collection.
            /// </summary>
            public void Clear()
            {
                // Removes from the front until empty, then notifies the editor once. On an empty
                // or never-used collection it does nothing and sends no notification.
                if (gutterBars != null && gutterBars.Count > 0)
                {
                    InternalRemoveAt(0);
                    while (gutterBars.Count > 0)
                        InternalRemoveAt(0);
                    NotifyChanged();
                }
            } // Clear
            
            /// <summary>
            /// Inserts a given gutter bar at given position in this collection.
            /// </summary>
            /// <param name="index">Index at which to insert the gutter bar.</param>
            /// <param name="bar">The gutter bar to insert, non-<see langword="null"/>.</param>
            /// <exception cref="ArgumentOutOfRangeException">
            /// The value of <paramref name="index"/> is negative or is greater than
            /// <see cref="Count"/>.
            /// </exception>
            /// <exception cref="ArgumentNullException">
            /// The value of <paramref name="bar"/> is a null reference.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// The given gutter bar is already inserted into a text editor.
            /// </exception>
            public void Insert(int index, GutterBar bar)
            {
                // index == Count is allowed, which appends the bar.
                if (index < 0 || index > Count)
                    throw new ArgumentOutOfRangeException("index");
                if (bar == null)
                    throw new ArgumentNullException("bar");
                if (bar.textEditor != null)
                    throw new ArgumentException("Gutter bar already inserted in a text editor", "bar");

                // The handler is created once and stored, so the same delegate is used for += in
                // InsertBindings and -= in RemoveBindings.
                if (this.gutterBar_WidthChanged_Handler == null)
                    this.gutterBar_WidthChanged_Handler = this.gutterBar_WidthChanged;
                if (gutterBars == null)
                    gutterBars = new List<GutterBar>();
                // The bar is inserted before binding, so it is already in the list when
                // OnTextEditorChanged runs.
                gutterBars.Insert(index, bar);
                InsertBindings(bar);
                NotifyChanged();
            } // Insert

            /// <summary>
            /// Removes the gutter bar at the specified <paramref name="index"/> position 
            /// of this list.
            /// </summary>
            /// <param name="index">
            /// The 0-based index of the gutter bar to remove.
            /// </param>
            /// <exception cref="ArgumentOutOfRangeException">
            /// The given value of <paramref name="index"/> is not a valid index in the
            /// collection.
            /// </exception>
            public void RemoveAt(int index)
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                // Only this public path notifies the editor. Clear batches its removals and
                // notifies once.
                InternalRemoveAt(index);
                NotifyChanged();
            } // RemoveAt

            /// <summary>
            /// Removes the gutter bar at given <paramref name="index"/> but doesn't notify
            /// <see cref="TextEditor"/> about it.
            /// </summary>
            /// <param name="index">
            /// The zero-based index of the gutter bar to remove.
            /// </param>
            private void InternalRemoveAt(int index)
            {
                // The bar is unbound before leaving the list, so its OnTextEditorChanged still
                // sees it in the collection.
                RemoveBindings(gutterBars[index]);
                gutterBars.RemoveAt(index);             
            } // InternalRemoveAt

            /// <summary>
            /// Sets all bindings between given <paramref name="bar"/> and the underlying
            /// <see cref="editor"/>.
            /// </summary>
            /// <param name="bar"></param>
            private void InsertBindings(GutterBar bar)
            {
                // The event data is built before textEditor changes, so it carries the previous
                // editor (null for a fresh bar) and the new one.
                GutterBarTextEditorChangeEventArgs e = new GutterBarTextEditorChangeEventArgs(
                    bar, bar.textEditor, editor
                );
                // Must be set before FireTextEditorChanged, so an override already sees TextEditor
                // as the new editor.
                bar.textEditor = this.editor;
                bar.FireTextEditorChanged(e);
                bar.WidthChanged += this.gutterBar_WidthChanged_Handler;
            } // InsertBindings

            /// <summary>
            /// Sets all bindings between given <paramref name="bar"/> and the underlying
            /// <see cref="editor"/> to nothing.
            /// </summary>
            /// <param name="bar"></param>
            private void RemoveBindings(GutterBar bar)
            {
                // Captures the current editor as the old value before it is cleared.
                GutterBarTextEditorChangeEventArgs e = new GutterBarTextEditorChangeEventArgs(
                    bar, bar.textEditor, null
                );
                bar.textEditor = null;
                bar.FireTextEditorChanged(e);
                // Without this, a removed bar changing width would still make the old editor
                // recalculate its layout.
                bar.WidthChanged -= this.gutterBar_WidthChanged_Handler;
            } // RemoveBindings

            /// <summary>
            /// Notifies the text editor that the layout of text widgets and gutter bars
            /// has changed.
            /// </summary>
            private void NotifyChanged()
            {
                // Every structural change and every bar width change ends here, so the editor
                // recomputes its gutter layout.
                this.editor.HandleGutterWidthChanged();
            } // NotifyChanged
            #endregion // Methods
            #region Event handlers
            /// <summary>
            /// Provides a bridge between GutterBar.WidthChanged and
            /// GutterBarCollection.NotifyChanged.
            /// </summary>
            /// <param name="sender">Sender of the event.</param>
            /// <param name="e">The event data.</param>
            private void gutterBar_WidthChanged(object sender, EventArgs e)
            {
                // Any bound bar changing width triggers a full layout refresh. No sender check is
                // done, because only bound bars carry this handler.
                NotifyChanged();
            } // gutterBar_WidthChanged
            #endregion // Event handlers
        } // class GutterBarCollection
    } // GutterBar
} // namespace MELMEREN.Windows.Forms.Editor
