/*
 * Draws a row of header cells, tracks which cell the mouse or keyboard highlights, and opens an
 * editor for an editable cell. The editor is either placed in place as a child control or hosted
 * in a borderless popup form shown below the cell. Clicks, mouse movement, Enter, Tab and the
 * arrow keys all lead to StartCellEditor. That method confirms and releases any current editor
 * through ReleaseCellEditor before SetCellEditor builds the next one. Every handler shares
 * highlightedCell, editedCell, editedCellEditor and the openEditor flag, and two counters stop
 * focus changes made by the control itself from closing or resetting editing. While visible, the
 * popup listens to application-wide mouse messages so that a click outside its window hierarchy
 * closes the editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;



namespace MELMEREN.Windows.Forms
{
    public class HeaderControl : ControlBase
    {

        #region Constructor, destructor

        /// <summary>
        /// editableCellCountInternal is still zero here, so the control starts out unselectable
        /// until the EditableCellCountInternal setter raises the count.
        /// </summary>
        public HeaderControl()
        {
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, editableCellCountInternal > 0);

            cellHighlightBrush = Brushes.LightSteelBlue;

            // The collection is given this control as its owner.
            cells = new HeaderCell.HeaderCellCollection(this);
        }



        /// <summary>
        /// On the disposing path, disposes the lazily created popup form and clears the cells; the
        /// finalizer path touches neither.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dropDownForm != null)
                {
                    dropDownForm.Dispose();
                    dropDownForm = null;
                }

                cells.Clear();
            }
            base.Dispose(disposing);
        }

        #endregion /* #region Constructor, destructor */



        #region Properties

        public HeaderCell.HeaderCellCollection Cells
        {
            get { return cells; }
        }



        /// <summary>
        /// True only while an editor object exists. When openEditor is false, SetCellEditor records
        /// editedCell without creating an editor, so a cell can be marked as edited while this
        /// property is false.
        /// </summary>
        public bool CellEditorActive
        {
            get { return editedCellEditor != null; }
        }



        public Color CellHighlightColor
        {
            get { return Color.LightSteelBlue; }
        }

        #endregion /* #region Properties */



        #region Event handling methods

        #region Control events



        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // MeasureCells needs a window handle for CreateGraphics and does nothing without one;
            // this is the first point where the handle exists.
            this.MeasureCells();
        }



        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            this.Invalidate();
        }



        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // editorCloseOnFocusLostLock is non-zero while StartCellEditor moves focus into a new
            // editor, so that move does not close the editor being opened. ContainsControl keeps
            // the editor open when focus went into the editor's own control.
            if (editorCloseOnFocusLostLock == 0 && !ContainsControl)
            {
                this.CloseCellEditor(CellEditorCloseReason.Deactivation);
            }

            this.Invalidate();
        }



        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            // ReleaseCellEditor raises openEditorLock while it selects this control, so handing
            // focus back after closing an editor keeps openEditor set. A real entry clears it, and
            // cells are then only marked until Enter or a click.
            if (openEditorLock == 0)
            {
                openEditor = false;
            }
        }



        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);

            // Only in-place editors are closed here. A drop-down editor lives in the separate
            // popup form and is closed by the popup's mouse filter, app deactivation or visibility
            // changes.
            this.SetHighlightedCell(null);

            if (editedCell != null && editedCell.EditorType == HeaderCellEditorType.InPlace)
            {
                this.CloseCellEditor(CellEditorCloseReason.Deactivation);
            }

            this.Invalidate();
        }



        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            mouseInside = true;

            this.Invalidate();
        }



        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            mouseInside = false;
            this.SetHighlightedCell(null);

            this.Invalidate();
        }



        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // GetCellAt only returns visible, editable cells, so a click on a label cell or on
            // empty space does nothing.
            if (e.Button == MouseButtons.Left)
            {
                HeaderCell cell = this.GetCellAt(e.X, e.Y);
                if (cell != null)
                {
                    this.SetHighlightedCell(cell);
                    // highlightedCell can still be null here, because SetHighlightedCell discards
                    // the cell when the mouse is not inside and the control does not hold focus.
                    if (highlightedCell != null)
                    {
                        this.Select();
                    }
                    else if (!this.ContainsControl)
                    {
                        Control parent = this.Parent;
                        if (parent != null)
                        {
                            parent.Select();
                        }
                    }

                    // openEditor is set first so that SetCellEditor creates a real editor instead
                    // of only recording the cell. If highlightedCell is null, StartCellEditor
                    // closes any open editor instead.
                    openEditor = true;
                    this.StartCellEditor(highlightedCell, false);
                }
            }
        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            HeaderCell highlight = this.GetCellAt(e.X, e.Y);
            bool containsControl = this.ContainsControl;
            // When the control does not hold focus, the highlight follows the mouse and clears
            // over gaps. When it holds focus, moving over a gap keeps the last highlighted cell.
            if (highlight != null || !containsControl)
            {
                this.SetHighlightedCell(highlight);
            }

            // With nothing highlighted, this falls back to editedCell, so the comparison below is
            // equal and nothing changes.
            highlight = highlightedCell != null ? highlightedCell : editedCell;
            if (highlight != editedCell)
            {
                // The auto flag marks the call as hover-driven. With focus held and the mouse over
                // a drop-down cell B, B's editor opens. Over any other cell, null is passed and
                // CloseCellEditor confirms and closes the current editor. An open in-place editor
                // is still kept for a hover over another drop-down cell, because StartCellEditor
                // returns early in that case.
                this.StartCellEditor(
                    containsControl && highlight != null && highlight.EditorType == HeaderCellEditorType.DropDown ?
                    highlight : null, true);
            }
        }



        protected override void OnChangeUICues(UICuesEventArgs e)
        {
            base.OnChangeUICues(e);

            if (e.ChangeFocus)
            {
                this.Invalidate();
            }
        }



        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            HeaderCellPaintFlags paintFlags = HeaderCellPaintFlags.None;

            if (mouseInside)
            {
                paintFlags |= HeaderCellPaintFlags.HeaderControlHovered;
            }

            IContainerControl containerControl = this.GetContainerControl();
            if (containerControl != null && containerControl.ActiveControl == this)
            {
                paintFlags |= HeaderCellPaintFlags.HeaderControlHovered;
            }

            if (this.ContainsControl)
            {
                paintFlags |= HeaderCellPaintFlags.HeaderControlFocused;
            }

            if (this.ShowFocusCues)
            {
                paintFlags |= HeaderCellPaintFlags.ShowFocusCues;
            }

            // The focus rectangle is drawn only when the control holds focus and focus cues are
            // shown. The size is reduced by one pixel so the right and bottom edges fall inside
            // the client area.
            if ((paintFlags & (HeaderCellPaintFlags.HeaderControlFocused | HeaderCellPaintFlags.ShowFocusCues)) ==
                (HeaderCellPaintFlags.HeaderControlFocused | HeaderCellPaintFlags.ShowFocusCues))
            {
                Rectangle cr = this.ClientRectangle;
                cr.Size = new Size(cr.Width - 1, cr.Height - 1);

                ControlPaint.DrawFocusRectangle(e.Graphics, cr);
            }



            // An edited cell, even one recorded without an open editor, takes precedence over the
            // hovered cell for highlighting.
            HeaderCell highlight = editedCell != null ? editedCell : highlightedCell;

            for (int i = 0, n = this.cells.Count; i < n; i++)
            {
                HeaderCell cell = this.cells[i];
                Rectangle bounds = cell.Bounds;

                HeaderCellPaintFlags cellPaintFlags =
                    object.ReferenceEquals(cell, highlight) ? paintFlags | HeaderCellPaintFlags.Highlight : paintFlags;

                // The highlight fill and border are drawn before the cell paints over them. The
                // border is one pixel smaller so it stays within the cell bounds.
                if ((cellPaintFlags & HeaderCellPaintFlags.Highlight) != 0)
                {
                    e.Graphics.FillRectangle(cellHighlightBrush, bounds);
                    e.Graphics.DrawRectangle(Pens.MediumBlue, bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
                }

                if (cell.Visible)
                {
                    cell.Paint(e, bounds, cellPaintFlags);
                }
            }
        }



        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (this.Parent == null)
            {
                // A control without a parent cannot host or place an editor. Deactivation confirms
                // the pending changes before closing.
                this.CloseCellEditor(CellEditorCloseReason.Deactivation);
            }
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (!this.Visible)
            {
                this.CloseCellEditor(CellEditorCloseReason.Deactivation);
            }
        }



        /// <summary>
        /// Returning false hands the key to ProcessDialogKey, which moves the editor. Example: with
        /// cells A and B both editable and A current, Right finds B in test mode, returns false,
        /// and ProcessDialogKey then opens B. At the last editable cell, the base result applies.
        /// Enter counts as Tab only once openEditor is set; before that it returns false, so
        /// ProcessDialogKey can open the editor.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Enter:
                    if (!openEditor)
                    {
                        return false;
                    }
                    goto case Keys.Tab;

                case Keys.Tab:
                case Keys.Right:
                    if (this.SimulateTab(true, true))
                    {
                        return false;
                    }
                    goto default;

                case Keys.Left:
                case Keys.Shift | Keys.Tab:
                    if (this.SimulateTab(false, true))
                    {
                        return false;
                    }
                    goto default;

                default:
                    return base.IsInputKey(keyData);
            }
        }

        #endregion /* #region Control events */



        #region Bubbled child control events

        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                // The first Enter switches into editing and opens an editor on editedCell, the
                // cell recorded while openEditor was false. If editedCell is null, StartCellEditor
                // closes instead. Later presses of Enter move on like Tab.
                case Keys.Enter:
                    if (!openEditor)
                    {
                        openEditor = true;
                        this.StartCellEditor(editedCell, false);
                        return true;
                    }
                    goto case Keys.Tab;

                case Keys.Tab:
                case Keys.Right:
                    // When no neighbouring editable cell exists, SimulateTab passes null to
                    // StartCellEditor, which confirms and closes the current editor before the key
                    // falls through to the base handling.
                    if (this.SimulateTab(true, false))
                    {
                        return true;
                    }
                    goto default;

                case Keys.Left:
                case Keys.Shift | Keys.Tab:
                    if (this.SimulateTab(false, false))
                    {
                        return true;
                    }
                    goto default;

                default:
                    return base.ProcessDialogKey(keyData);
            }
        }

        #endregion /* #region Bubbled child control events */

        #endregion /* #region Event handling methods */



        /// <summary>
        /// On a directed selection such as tabbing in, an editor opens on the next or previous
        /// editable cell. With no current cell, this is the first editable cell going forward and
        /// the last one going backward.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            if (directed)
            {
                this.SimulateTab(forward, false);
            }
        }



        #region Implementation

        #region Properties

        /// <summary>
        /// True when focus is on the control itself or anywhere inside the current editor's
        /// control, including an editor hosted in the popup form.
        /// </summary>
        private bool ContainsControl
        {
            get { return Focused || editedCellEditor != null && editedCellEditor.Control.ContainsFocus; }
        }



        /// <summary>
        /// The setter makes the control selectable only while at least one cell is editable. When
        /// the count drops to zero, focus is pushed to the next tab stop in the parent, searching
        /// nested controls and wrapping around.
        /// </summary>
        internal int EditableCellCountInternal
        {
            get { return editableCellCountInternal; }
            set
            {
                if (value != editableCellCountInternal)
                {
                    editableCellCountInternal = value;
                    if (editableCellCountInternal > 0)
                    {
                        SetStyle(ControlStyles.Selectable, true);
                    }
                    else
                    {
                        SetStyle(ControlStyles.Selectable, false);

                        Control parent = this.Parent;
                        if (parent != null)
                        {
                            parent.SelectNextControl(this, true, true, true, true);
                        }
                    }
                }
            }
        }

        #endregion /* #region Properties */



        #region Methods



        /// <summary>
        /// The highlight is forced to null when the mouse is outside and the control does not hold
        /// focus. The control is invalidated only when the highlighted cell actually changes.
        /// </summary>
        protected void SetHighlightedCell(HeaderCell newHighlightedCell)
        {
            if (!mouseInside && !this.ContainsControl)
            {
                newHighlightedCell = null;
            }

            if (!object.ReferenceEquals(newHighlightedCell, highlightedCell))
            {
                highlightedCell = newHighlightedCell;
                this.Invalidate();
            }
        }


        protected internal int GetDefaultCellLeft()
        {
            return 2;
        }



        protected internal int GetDefaultCellTop()
        {
            return 2;
        }



        protected HeaderCell GetCellAt(int ptX, int ptY)
        {
            return this.GetCellAt(new Point(ptX, ptY));
        }



        /// <summary>
        /// Returns the first visible, editable cell in collection order whose bounds contain the
        /// point, or null.
        /// </summary>
        protected HeaderCell GetCellAt(Point pt)
        {
            foreach (HeaderCell cell in cells)
            {
                if (cell.Visible && cell.IsEditable && cell.Bounds.Contains(pt))
                {
                    return cell;
                }
            }

            return null;
        }



        /// <summary>
        /// Deactivation and AnotherEditor confirm the editor's changes, and Cancel closes without
        /// ConfirmChanges. The release and the hiding of the popup happen even when no editor is
        /// open, which also clears a cell recorded without an editor.
        /// </summary>
        public void CloseCellEditor(CellEditorCloseReason reason)
        {
            if (editedCellEditor != null)
            {
                switch (reason)
                {
                    case CellEditorCloseReason.Deactivation:
                    case CellEditorCloseReason.AnotherEditor:
                        editedCellEditor.ConfirmChanges();
                        break;
                }
            }

            this.ReleaseCellEditor();
            if (dropDownForm != null)
            {
                dropDownForm.Hide();
            }
        }



        private void StartCellEditor(HeaderCell cell, bool auto)
        {
            this.StartCellEditor(cell, auto, false, false);
        }



        /// <summary>
        /// When the same cell already has an editor, nothing is rebuilt and only the popup
        /// visibility check below runs. A null cell closes the current editor with AnotherEditor,
        /// confirming its changes.
        /// </summary>
        private void StartCellEditor(HeaderCell cell, bool auto, bool directed, bool forward)
        {
            if (cell != null)
            {
                if (!object.ReferenceEquals(editedCell, cell) || editedCellEditor == null)
                {
                    if (editedCellEditor != null)
                    {
                        // A hover-driven request never replaces an open in-place editor, so moving
                        // the mouse does not interrupt typing.
                        if (editedCell.EditorType == HeaderCellEditorType.InPlace && auto)
                        {
                            return;
                        }

                        editedCellEditor.ConfirmChanges();
                    }

                    this.ReleaseCellEditor();
                    // A new editor opens only while focus is in this control or its editor; the
                    // Select inside ReleaseCellEditor usually ensures this.
                    if (cell != null && this.ContainsControl)
                    {
                        // This keeps OnLostFocus from closing the editor while focus moves into
                        // the newly created editor control.
                        editorCloseOnFocusLostLock++;
                        try
                        {
                            this.SetCellEditor(cell, directed, forward);
                        }
                        finally
                        {
                            editorCloseOnFocusLostLock--;
                        }
                    }
                }

                // The popup is hidden when the result is not a drop-down editor, for example when
                // an in-place editor opened or when openEditor was false and only the cell was
                // recorded.
                if (dropDownForm != null && (editedCellEditor == null || editedCell.EditorType != HeaderCellEditorType.DropDown))
                {
                    dropDownForm.Hide();
                }
            }
            else
            {
                this.CloseCellEditor(CellEditorCloseReason.AnotherEditor);
            }
        }



        /// <summary>
        /// Selects this control first, so focus leaves the editor before the editor is disposed.
        /// openEditorLock stops OnEnter from clearing openEditor, so tabbing on still opens the
        /// next editor. In-place cells are notified afterwards because the editor covered their
        /// content.
        /// </summary>
        private void ReleaseCellEditor()
        {
            HeaderCell lastEditedCell = editedCell;
            bool updatePla;

            if (editedCellEditor != null)
            {
                openEditorLock++;
                try
                {
                    this.Select();
                }
                finally
                {
                    openEditorLock--;
                }

                updatePla = editedCell.EditorType == HeaderCellEditorType.InPlace;

                IHeaderCellEditor ed = editedCellEditor;
                ed.ControlResized -= new EventHandler(cellEditor_ControlResized);
                if (dropDownForm != null)
                {
                    dropDownForm.Controls.Clear();
                }
                // The editor's control is detached from the popup and from this control before
                // disposal, so no parent keeps a disposed child.
                ed.Control.Parent = null;
                ed.Dispose();
            }
            else
            {
                updatePla = false;
            }

            // Both fields are cleared even when no editor existed, which drops a cell recorded
            // while openEditor was false.
            editedCellEditor = null;
            editedCell = null;

            if (updatePla && lastEditedCell != null)
            {
                lastEditedCell.NotifyContentChanged();
            }

            this.Invalidate();
        }



        private enum CellEditorCameFrom
        {
            Unspecified,
            Left,
            Right
        }

        /// <summary>
        /// When openEditor is false, the cell is only recorded as editedCell, so it paints as
        /// highlighted and Enter can open it later. OpenNewEditor may return null, and then nothing
        /// changes.
        /// </summary>
        private void SetCellEditor(HeaderCell cell, bool directed, bool forward)
        {
            if (openEditor)
            {
                IHeaderCellEditor ed = cell.OpenNewEditor();
                if (ed != null)
                {
                    editedCellEditor = ed;
                    editedCell = cell;
                    try
                    {
                        ed.ControlResized += new EventHandler(cellEditor_ControlResized);

                        switch (cell.EditorType)
                        {
                            case HeaderCellEditorType.InPlace:
                                // The in-place editor is placed exactly over the cell as a child
                                // of this control.
                                ed.Control.Location = cell.Location;
                                this.Controls.Add(ed.Control);
                                try
                                {
                                    ed.Control.Focus();
                                }
                                catch
                                {
                                    // If focusing fails, every child control of this control is
                                    // removed, including the new editor, before the exception
                                    // continues.
                                    this.Controls.Clear();
                                    throw;
                                }
                                break;

                            case HeaderCellEditorType.DropDown:
                                if (dropDownForm == null)
                                {
                                    dropDownForm = new DropDownForm(this);
                                }

                                // The drop-down editor is placed directly below the cell, in
                                // screen coordinates, and the popup is sized to the editor
                                // control.
                                Point edLocation = cell.Location;
                                edLocation.Y += cell.Size.Height;

                                dropDownForm.Bounds = new Rectangle(PointToScreen(edLocation), ed.Control.Size);
                                dropDownForm.Controls.Add(ed.Control);
                                try
                                {
                                    dropDownForm.Show();
                                    // On a directed move, focus goes to the first tab stop in the
                                    // popup going forward, or the last one going backward.
                                    // Otherwise the editor control itself gets focus.
                                    if (directed)
                                    {
                                        dropDownForm.SelectNextControl(null, forward, true, true, false);
                                    }
                                    else
                                    {
                                        ed.Control.Focus();
                                    }
                                }
                                catch
                                {
                                    dropDownForm.Controls.Clear();
                                    throw;
                                }
                                break;

                            default:
                                throw new InvalidOperationException();
                        }
                    }
                    catch
                    {
                        // Rollback: the handler is detached, the editor disposed and both fields
                        // cleared, so no half-open editor remains when the exception propagates.
                        ed.ControlResized -= new EventHandler(cellEditor_ControlResized);
                        ed.Dispose();
                        editedCellEditor = null;
                        editedCell = null;
                        throw;
                    }

                    if (editedCell.EditorType == HeaderCellEditorType.InPlace)
                    {
                        editedCell.NotifyContentChanged();
                    }
                }
            }
            else
            {
                editedCell = cell;
            }
        }


        /// <summary>
        /// Measures every cell with one Graphics object, then recomputes the highlight because the
        /// cell bounds may have moved.
        /// </summary>
        private void MeasureCells()
        {
            if (IsHandleCreated)
            {
                using (Graphics g = this.CreateGraphics())
                {
                    foreach (HeaderCell cell in cells)
                    {
                        cell.MeasureCell(g);
                    }
                }

                RefreshHighlighted();
            }
        }



        internal void RefreshHighlighted()
        {
            // Without a handle, the point (-1, -1) is used instead of the mouse position.
            Point pt = IsHandleCreated ? this.PointToClient(MousePosition) : new Point(-1, -1);
            this.SetHighlightedCell(this.GetCellAt(pt));
        }



        /// <summary>
        /// A null cell, or one not in the collection, starts the search at index 0; otherwise the
        /// search starts just after the cell. Only IsEditable is checked, not Visible. Example: in
        /// [label, A, label, B], the next cell after A skips index 2 and returns B, and the next
        /// cell after B is null.
        /// </summary>
        public HeaderCell GetNextEditableCell(HeaderCell cell)
        {
            int i = cell != null ? cells.IndexOf(cell) : -1;
            i = i < 0 ? 0 : i + 1;
            int n = cells.Count;
            for (; i < n && !cells[i].IsEditable; i++) ;

            if (i >= n)
            {
                return null;
            }
            return cells[i];
        }



        /// <summary>
        /// Mirrors GetNextEditableCell: the search starts from the last index when there is no
        /// valid starting cell and walks down, returning null below index 0.
        /// </summary>
        public HeaderCell GetPrevEditableCell(HeaderCell cell)
        {
            int i = cell != null ? cells.IndexOf(cell) : -1;
            i = i < 0 ? cells.Count - 1 : i - 1;
            for (; i >= 0 && !cells[i].IsEditable; i--) ;

            if (i < 0)
            {
                return null;
            }
            return cells[i];
        }



        /// <summary>
        /// The edited cell, or else the highlighted cell, is the starting point. In test mode the
        /// method only reports whether a neighbour exists. Otherwise it opens that neighbour's
        /// editor as a directed move, or closes the current editor when there is none.
        /// </summary>
        private bool SimulateTab(bool forward, bool test)
        {
            HeaderCell cell = editedCell != null ? editedCell : highlightedCell;

            cell = forward ? GetNextEditableCell(cell) : GetPrevEditableCell(cell);

            if (!test)
            {
                this.StartCellEditor(cell, false, true, forward);
            }

            return cell != null;
        }



        /// <summary>
        /// Borderless popup window that hosts drop-down editors below their cell and closes the
        /// editor when a mouse action happens outside its window hierarchy.
        /// </summary>
        private class DropDownForm : Form
        {

            #region Entities

            /// <summary>
            /// Registers the window message on first use and caches its id. RegisterWindowMessage
            /// returns the same id for the same string, so popups in different windows share it. A
            /// zero result throws.
            /// </summary>
            public static int WM_HIERARCHY_TEST
            {
                get
                {
                    if (wm_HIERARCHY_TEST == 0)
                    {
                        wm_HIERARCHY_TEST = MELMEREN.Win32.NativeMethods.RegisterWindowMessage("MELMEREN.HeaderControl.HierarchyTestMessage");
                        if (wm_HIERARCHY_TEST == 0)
                        {
                            throw new InvalidOperationException();
                        }
                    }
                    return wm_HIERARCHY_TEST;
                }
            }

            /// <summary>
            /// The reply value that means yes to the hierarchy test; any other reply counts as no.
            /// </summary>
            private static readonly IntPtr WmHierarchyTestResult = new IntPtr(0x1234);

            private static int wm_HIERARCHY_TEST = 0;

            #endregion /* #region Entities */


            #region Message filter

            /// <summary>
            /// A single filter is added to the application when the first handler subscribes.
            /// Removing handlers does not remove the filter; with no handlers, it finds a null
            /// delegate and does nothing.
            /// </summary>
            private class GlobalMessageFilter : IMessageFilter
            {
                public delegate void MouseButtonActionHandler(IntPtr hWnd);

                private static MouseButtonActionHandler mouseButtonAction = null;

                private GlobalMessageFilter()
                {
                }

                public static event MouseButtonActionHandler MouseButtonAction
                {
                    add
                    {
                        mouseButtonAction += value;
                        if (mouseButtonAction != null && instance == null)
                        {
                            GlobalMessageFilter filter = new GlobalMessageFilter();
                            Application.AddMessageFilter(filter);
                            instance = filter;
                        }
                    }

                    remove
                    {
                        mouseButtonAction -= value;
                    }
                }

                #region IMessageFilter Members

                /// <summary>
                /// The delegate is read into a local before the null check, so a handler removed
                /// concurrently does not cause a null call. Returning false lets every message
                /// continue to its window normally.
                /// </summary>
                bool IMessageFilter.PreFilterMessage(ref Message m)
                {
                    // Mouse-related events.
                    if (0x201 <= m.Msg && m.Msg <= 0x20D && m.Msg != 522 || 0xA1 <= m.Msg && m.Msg <= 0xAD && m.Msg != 170)
                    {
                        MouseButtonActionHandler action = mouseButtonAction;
                        if (action != null)
                        {
                            action(m.HWnd);
                        }
                    }

                    return false;
                }

                #endregion /* #region IMessageFilter Members */

                private static GlobalMessageFilter instance = null;
            }

            #endregion /* #region Message filter */



            /// <summary>
            /// hWnd is walked up to its root owner. If that is the popup, the click is inside.
            /// Otherwise the root window is asked, through the registered message, whether the
            /// popup belongs to its hierarchy. A zero root counts as outside.
            /// </summary>
            private static bool HierarchyTest(IntPtr hWnd, IntPtr dropDownFormHandle)
            {
                hWnd = MELMEREN.Win32.NativeMethods.GetAncestor(hWnd, MELMEREN.Win32.GetAncestorFlags.GetRootOwner);
                if (hWnd != IntPtr.Zero)
                {
                    if (hWnd == dropDownFormHandle)
                    {
                        return true;
                    }

                    return MELMEREN.Win32.NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(
                        null, hWnd), WM_HIERARCHY_TEST, dropDownFormHandle, IntPtr.Zero) == WmHierarchyTestResult;
                }
                else
                {
                    return false;
                }
            }

            private readonly HeaderControl headerControl;
            private readonly FakeActiveTitleRelation fakeActiveTitle;

            private bool messageFilterInstalled;



            /// <summary>
            /// Setup for a plain popup: no border or caption buttons, manual placement through
            /// Bounds, and no taskbar entry.
            /// </summary>
            public DropDownForm(HeaderControl headerControl)
            {
                if (headerControl == null)
                {
                    throw new ArgumentNullException("headerControl");
                }

                this.headerControl = headerControl;
                this.fakeActiveTitle = new FakeActiveTitleRelation(null, this);

                this.BackColor = SystemColors.Window;
                this.FormBorderStyle = FormBorderStyle.None;
                this.StartPosition = FormStartPosition.Manual;
                this.ControlBox = false;
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.ShowInTaskbar = false;
            }



            /// <summary>
            /// A new delegate for the same method and target compares equal, so this removes the
            /// handler added in OnVisibleChanged.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing && messageFilterInstalled)
                {
                    GlobalMessageFilter.MouseButtonAction -= new GlobalMessageFilter.MouseButtonActionHandler(globalMessageFilter_MouseButtonAction);
                    messageFilterInstalled = false;
                }

                base.Dispose(disposing);
            }



            protected override void OnHandleDestroyed(EventArgs e)
            {
                base.OnHandleDestroyed(e);

                // The handler is also dropped when the window handle goes away, so the filter
                // never calls into a popup without a handle.
                if (messageFilterInstalled)
                {
                    GlobalMessageFilter.MouseButtonAction -= new GlobalMessageFilter.MouseButtonActionHandler(globalMessageFilter_MouseButtonAction);
                    messageFilterInstalled = false;
                }
            }



            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    cp.ClassStyle |= 0x0800;           // CS_SAVEBITS
                    // Assigning Style replaces every style bit set by the base class, leaving only
                    // the popup style.
                    cp.Style = unchecked((int)0x80000000);   // WS_POPUP
                    return cp;
                }
            }



            /// <summary>
            /// Background erasing is skipped; the popup is sized to its hosted editor in
            /// SetCellEditor and cellEditor_ControlResized.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs pevent)
            {
                // Empty.
            }



            protected override void OnVisibleChanged(EventArgs e)
            {
                base.OnVisibleChanged(e);

                bool visible = Visible;

                // While shown, the popup is owned by the header control's top-level form, and the
                // owner is cleared when it is hidden.
                Owner = visible ? (Form)headerControl.TopLevelControl : null;
                this.fakeActiveTitle.MainForm = Owner;

                // The filter handler is added or removed only on a real change, and
                // messageFilterInstalled mirrors the subscription.
                if (visible != this.messageFilterInstalled)
                {
                    GlobalMessageFilter.MouseButtonActionHandler handler = new GlobalMessageFilter.MouseButtonActionHandler(globalMessageFilter_MouseButtonAction);
                    if (visible)
                    {
                        GlobalMessageFilter.MouseButtonAction += handler;
                    }
                    else
                    {
                        GlobalMessageFilter.MouseButtonAction -= handler;
                    }

                    messageFilterInstalled = visible;
                }
            }



            /// <summary>
            /// Tab first moves between controls inside the popup without wrapping, then moves the
            /// editor to the header's next cell, then walks up the header's parents looking for the
            /// next tab stop. If the topmost control reached is itself a DropDownForm, the same
            /// steps repeat for that form; otherwise the base handling runs.
            /// </summary>
            protected override bool ProcessTabKey(bool forward)
            {
                for (DropDownForm ancestor = this; ancestor != null; )
                {
                    if (ancestor.SelectNextControl(ancestor.ActiveControl, forward, true, true, false))
                    {
                        return true;
                    }

                    if (ancestor.headerControl.SimulateTab(forward, false))
                    {
                        return true;
                    }

                    Control child = ancestor.headerControl;
                    Control parent;
                    for (; (parent = child.Parent) != null; child = parent)
                    {
                        if (parent.SelectNextControl(child, forward, true, true, false))
                        {
                            return true;
                        }
                    }

                    ancestor = child as DropDownForm;
                }

                return base.ProcessTabKey(forward);
            }



            [SecurityPermission(SecurityAction.LinkDemand)]
            [EditorBrowsable(EditorBrowsableState.Advanced)]
            protected override void WndProc(ref Message m)
            {
                switch (m.Msg)
                {
                    case MELMEREN.Win32.NativeMethods.WM_ACTIVATEAPP:
                        // Switching between applications closes and confirms the editor before
                        // normal processing.
                        headerControl.CloseCellEditor(CellEditorCloseReason.Deactivation);
                        base.WndProc(ref m);
                        break;

                    default:
                        if (m.Msg == DropDownForm.WM_HIERARCHY_TEST)
                        {
                            // Answers whether this popup's header control leads up to the popup
                            // handle passed in WParam, using the static test starting from the
                            // header control's handle.
                            m.Result = HierarchyTest(headerControl.Handle, m.WParam) ? DropDownForm.WmHierarchyTestResult : MELMEREN.Win32.Utilities.IntPtrFalse;
                            break;
                        }

                        base.WndProc(ref m);
                        break;
                }
            }



            /// <summary>
            /// A mouse action on the header control itself counts as inside, so the control's own
            /// mouse handling decides what happens.
            /// </summary>
            private bool HierarchyTest(IntPtr ctlHWnd)
            {
                if (ctlHWnd == headerControl.Handle)
                {
                    return true;
                }
                return HierarchyTest(ctlHWnd, Handle);
            }



            private void globalMessageFilter_MouseButtonAction(IntPtr hWnd)
            {
                // Only acts while subscribed, closing and confirming the editor for mouse actions
                // outside the popup's hierarchy.
                if (messageFilterInstalled && !this.HierarchyTest(hWnd))
                {
                    headerControl.CloseCellEditor(CellEditorCloseReason.Deactivation);
                }
            }

        }

        #endregion /* #region Methods */



        #region Events handling methods

        /// <summary>
        /// A drop-down editor resizes the popup to match, but only while the popup still contains
        /// that editor. An in-place editor makes its cell refresh its content.
        /// </summary>
        private void cellEditor_ControlResized(object sender, EventArgs e)
        {
            switch (editedCell.EditorType)
            {
                case HeaderCellEditorType.DropDown:
                    if (dropDownForm != null && dropDownForm.Contains(editedCellEditor.Control))
                    {
                        dropDownForm.ClientSize = editedCellEditor.Control.Size;
                    }
                    break;

                case HeaderCellEditorType.InPlace:
                    editedCell.NotifyContentChanged();
                    break;

                default:
                    throw new InvalidOperationException();
            }
        }

        #endregion /* #region Events handling methods */

        #endregion /* #region Implementation */



        #region Fields

        private readonly HeaderCell.HeaderCellCollection cells;

        private Brush cellHighlightBrush;

        private bool mouseInside;
        /// <summary>
        /// Decides whether navigation opens editors or only marks cells. It is set by a click or
        /// Enter and cleared when focus really enters the control.
        /// </summary>
        private bool openEditor;
        /// <summary>
        /// Non-zero while ReleaseCellEditor refocuses this control, so that OnEnter keeps
        /// openEditor.
        /// </summary>
        private uint openEditorLock;

        private HeaderCell highlightedCell;

        /// <summary>
        /// May hold a cell with no editor while openEditor is false; editedCellEditor is non-null
        /// only when an editor is actually open.
        /// </summary>
        internal HeaderCell editedCell;
        internal IHeaderCellEditor editedCellEditor;

        /// <summary>
        /// Created on the first drop-down editor, reused after that, and disposed with the control.
        /// </summary>
        private DropDownForm dropDownForm;

        // Access via properties only.
        private int editableCellCountInternal;

        #endregion /* #region Fields */



        #region Locks to control auto-closing of cell editors.

        /// <summary>
        /// Non-zero while StartCellEditor moves focus into a new editor, so OnLostFocus does not
        /// close it.
        /// </summary>
        private uint editorCloseOnFocusLostLock;

        #endregion /* #region Locks to control auto-closing of cell editors */



        /// <summary>
        /// Deactivation and AnotherEditor confirm the editor's changes; Cancel closes without
        /// confirming.
        /// </summary>
        public enum CellEditorCloseReason
        {
            Deactivation,
            AnotherEditor,
            Cancel,
        }
    }
}
