using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.Win32;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Provides the control with capabilities of hierarchical list.
	/// </summary>
	public class TreeControl : UserControl
	{
		/// <summary>
		/// The editor currently open over a cell, or null. RegisterInplaceEdit closes any previous
		/// editor before setting this, so at most one editor is registered at a time.
		/// </summary>
		internal TreeCell.IInplaceEditor inplaceEditor;

		/// <summary>
		/// Header child control at the top of the client area; its column widths and order drive
		/// hit-testing, cell layout and the horizontal scroll range.
		/// </summary>
		private readonly TreeHeader treeHeader;

		/// <summary>
		/// Brushes built from gridBackColor in the constructor, with the same [row parity][column
		/// parity] layout; each GridBackColorXY setter swaps the matching brush.
		/// </summary>
		private Brush[][] BackBrushes;
		/// <summary>
		/// The first index is the row parity, which the painters toggle on every painted row; the
		/// second is the column position parity (k % 2).
		/// </summary>
		private Color[][] gridBackColor = new Color[][] {
			new Color[] {Color.White, Color.WhiteSmoke}, // line even
			new Color[] {Color.AntiqueWhite, Color.NavajoWhite}}; // line odd

		/// <summary>
		/// Loaded once per type from embedded resources; they are drawn as expansion marks when no
		/// themed tree glyph is available.
		/// </summary>
		private static readonly Icon closedImage = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(TreeControl), "images.closed.ico"));
		private static readonly Icon openImage = new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(TreeControl), "images.open.ico"));
		private Pen linePen;
		private Pen borderLinePen;
		internal ToolTip toolTip;
		private FontManager fonts;

		private EventHandler FocusedItemChangedEvent;
		/// <summary>
		/// The focused item captured at mouse down, before the click changes selection, so
		/// OnMouseUp can tell the item or cell whether focus moved; reset to null at the end of
		/// every mouse up.
		/// </summary>
		private TreeItem previousMouseFocusedItem;

		private MouseEventHandler MouseDownUnhandledEvent;
		private MouseEventHandler MouseUpUnhandledEvent;

		/// <summary>
		/// The cell last reported as under the mouse, kept so that SetHoveringCell can send
		/// matching leave and enter notifications.
		/// </summary>
		private TreeCell hoveringCell;
		/// <summary>
		/// True only while OnParentFontChanged runs, so OnFontChanged can skip clearing the font
		/// cache and remeasuring for a font inherited from the parent.
		/// </summary>
		private bool parentFontChange;
		/// <summary>
		/// Time count after which a typed character starts a new mnemonic prefix instead of
		/// extending mnemonicsString; set half a second after each key press.
		/// </summary>
		private long mnemonicsTimer;
		private string mnemonicsString = "";

		/// <summary>
		/// Strategy object that does all tree painting; replaced through CurrentPainterImpl.
		/// </summary>
		private AbstractPainter painter;

		private TreeItem.TreeItemCollection items;
		private TreeItem focusedItem;
		internal TreeItem highlightedItem;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; IsUpdating is true while it is nonzero.
		/// </summary>
		private int updateCounter;

		protected override bool AutoScrollChildrenControls { get { return false; } }

		/// <summary>
		/// Any open editor is first force-closed with its changes discarded. If it still refuses,
		/// this throws and the new editor is not initialized. The field is set only after
		/// Initialize returns, so an editor whose Initialize throws is never registered.
		/// </summary>
		internal void RegisterInplaceEdit(TreeCell cell, TreeCell.IInplaceEditor editor)
		{
			if (!CloseInplaceEdit(true, true))
				throw new InvalidOperationException();
			editor.Initialize(cell);
			inplaceEditor = editor;
		}

		/// <summary>
		/// The editor may refuse to close, in which case it stays registered. The cell is still
		/// re-measured and the control repainted. The result is true only when no editor remains open.
		/// </summary>
		public bool CloseInplaceEdit(bool discard, bool forced)
		{
			if (inplaceEditor != null)
			{
				// Locals are taken because the field is cleared before Dispose runs, and the cell
				// is still needed in the finally block.
				TreeCell.IInplaceEditor e = inplaceEditor;
				TreeCell c = e.Cell;
				try
				{
					if (e.OnClosing(discard, forced))
					{
						inplaceEditor = null;
						e.Dispose();
					}
				}
				finally
				{
					// Runs even when OnClosing or Dispose throws, so the cell is re-measured for
					// its non-editing state either way.
					c.Measure();
					Invalidate(false);
				}
			}
			return inplaceEditor == null;
		}

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Gray")]
		public Color LineColor
		{
			// The connecting-line pen is shared by both painters, so line color and dash style
			// take effect on the next repaint.
			get {return linePen.Color;}
			set
			{
				if (value != LineColor)
				{
					linePen.Color = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof(DashStyle), "Dot")]
		public DashStyle LineDashStyle
		{
			get { return linePen.DashStyle; }
			set
			{
				if (value != LineDashStyle)
				{
					linePen.DashStyle = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Checked by the Ctrl+C branch of OnKeyDown; when false, copying to the clipboard is
		/// disabled.
		/// </summary>
		private bool allowCopy = true;
		[Category("Appearance"), DefaultValue(true)]
		public bool AllowCopy { get { return allowCopy; } set { allowCopy = value; } }

		public TreeControl()
		{
			// These styles give double-buffered painting done entirely by the control, with a full
			// repaint on resize.
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			// Created before any child or item collection, because SelectedItem and the painters
			// read selectedItems.
			selectedItems = new SelectionTreeItemCollection(this);

			// ---- create header control
			treeHeader = new TreeHeader();
			// Width and tracking events from the header all lead to OnColumnsChanged, and a
			// visibility change leads to a resize of the tree area.
			treeHeader.ColumnWidthChanged += new TreeHeaderColumnEventHandler(treeHeader_ColumnWidthChanged);
			treeHeader.AfterColumnTrack += new TreeHeaderColumnWidthEventHandler(treeHeader_AfterColumnTrack);
			treeHeader.ColumnTracking += new TreeHeaderColumnWidthConformableEventHandler(treeHeader_ColumnTracking);
			treeHeader.VisibleChanged += new EventHandler(treeHeader_VisibleChanged);
			treeHeader.Location = new Point(0, 0);
			// The header starts at the top-left with a fixed height of 20; its width is later kept
			// at the wider of the scroll range and the client width.
			treeHeader.Size = new Size(ClientWidth, 20);
			Controls.Add(treeHeader);

			items = new ControlTreeItemCollection(this);
			linePen = new Pen(Color.Gray);
			linePen.DashStyle = DashStyle.Dot;
			borderLinePen = new Pen(Color.LightGray);
			highlightBrush = new SolidBrush(highlightColor);
			selectionBrush = new SolidBrush(selectionColor);
			IsMouseWheelEnhancedScrollingEnabled = true;
			// Brushes are created in the same layout as gridBackColor, so GridBackColorXY and
			// BackBrushes[X][Y] always describe the same color.
			BackBrushes = new Brush[][] {
				new Brush[] {new SolidBrush(gridBackColor[0][0]), new SolidBrush(gridBackColor[0][1])}, // line even
				new Brush[] {new SolidBrush(gridBackColor[1][0]), new SolidBrush(gridBackColor[1][1])}}; // line odd
			toolTip = new ToolTip();
			inactiveSelectionBrush = new SolidBrush(inactiveSelectionColor);

			// The optimized painter is the default, so CurrentPainterImpl reports 2 until it is
			// changed.
			painter = new OptimalizedTreeControlPainter2(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clearing focus first invalidates the old item and raises FocusedItemChanged
				// before the brushes and pens below are disposed.
				FocusedItem = null;
				toolTip.Dispose();
				for (int i = 0, iMax = BackBrushes.Length; i < iMax; i++)
				{
					Brush[] row = BackBrushes[i];
					for (int j = 0, jMax = row.Length; j < jMax; j++)
						row[j].Dispose();
				}
				inactiveSelectionBrush.Dispose();
				highlightBrush.Dispose();
				selectionBrush.Dispose();
				borderLinePen.Dispose();
				linePen.Dispose();
				// fonts is created lazily by the Fonts getter, so it may never have existed.
				if (fonts != null)
					fonts.Dispose();
			}
			base.Dispose(disposing);
		}

		[Category("Appearance")]
		public ToolTip ToolTip { get { return toolTip; } }

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "White")]
		public Color GridBackColor00
		{
			get {return gridBackColor[0][0];}
			set
			{
				if (GridBackColor00 != value)
				{
					// The old brush is disposed and replaced by one of the new color; a repaint is
					// requested only when ShowGrid is on.
					BackBrushes[0][0].Dispose();
					gridBackColor[0][0] = value;
					BackBrushes[0][0] = new SolidBrush(value);
					if (showGrid)
						Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "WhiteSmoke")]
		public Color GridBackColor01
		{
			get {return gridBackColor[0][1];}
			set
			{
				if (GridBackColor01 != value)
				{
					BackBrushes[0][1].Dispose();
					gridBackColor[0][1] = value;
					BackBrushes[0][1] = new SolidBrush(value);
					if (showGrid)
						Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "AntiqueWhite")]
		public Color GridBackColor10
		{
			get {return gridBackColor[1][0];}
			set
			{
				if (GridBackColor10 != value)
				{
					BackBrushes[1][0].Dispose();
					gridBackColor[1][0] = value;
					BackBrushes[1][0] = new SolidBrush(value);
					if (showGrid)
						Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "NavajoWhite")]
		public Color GridBackColor11
		{
			get {return gridBackColor[1][1];}
			set
			{
				if (GridBackColor11 != value)
				{
					BackBrushes[1][1].Dispose();
					gridBackColor[1][1] = value;
					BackBrushes[1][1] = new SolidBrush(value);
					if (showGrid)
						Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TreeHeader TreeHeader { get { return treeHeader; } }

		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TreeHeaderColumnCollection Columns { get { return treeHeader.Columns; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public TreeItem.TreeItemCollection Items { get { return items; } }

		/// <summary>
		/// The bracket defers per-item remeasuring, so the scroll range and repaint are updated
		/// once by EndUpdate rather than for each item.
		/// </summary>
		public void ExpandAll()
		{
			BeginUpdate();
			ExpandAll(items);
			EndUpdate();
		}

		internal void ExpandAll(TreeItem.TreeItemCollection coll)
		{
			// Calls ExpandAll on each item of the given collection; a null collection throws
			// ArgumentNullException.
			if (coll == null) throw new ArgumentNullException("coll");
			int i = 0;
			for (int n = coll.Count; i < n; i++)
				coll[i].ExpandAll();
		}

		public void CollapseAll()
		{
			BeginUpdate();
			CollapseAll(items);
			EndUpdate();
		}

		internal void CollapseAll(TreeItem.TreeItemCollection coll)
		{
			if (coll == null) throw new ArgumentNullException("coll");
			int i = 0;
			for (int n = coll.Count; i < n; i++)
				coll[i].CollapseAll();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeItem FocusedItem
		{
			get {return focusedItem;}
			set
			{
				// Items that belong to another control and reassignment of the current item are
				// ignored. Both the old and the new item are invalidated so the focus cue moves.
				// Selection is not changed here.
				if ((value == null || value.TreeControl == this) && value != focusedItem)
				{
					InvalidateItem(focusedItem);
					focusedItem = value;
					InvalidateItem(focusedItem);
					OnFocusedItemChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TreeItem SelectedItem
		{
			// Returns the earliest item still in the selection list, not necessarily the focused
			// one.
			get { return selectedItems != null && selectedItems.Count > 0 ? selectedItems[0] : null; }
			// Replaces the whole selection with this item and focuses it; an item from another
			// control clears selection and focus instead.
			set {SetSelectedItem(value == null || value.TreeControl == this ? value : null);}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SelectionTreeItemCollection SelectedItems { get { return selectedItems; } }

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowGrid
		{
			get {return showGrid;}
			set
			{
				if (value != showGrid)
				{
					showGrid = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowLines
		{
			get {return showLines;}
			set
			{
				if (value != showLines)
				{
					showLines = value;
					Invalidate();
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowExpansionMarks
		{
			get {return showExpansionMarks;}
			set
			{
				if (value != showExpansionMarks)
				{
					showExpansionMarks = value;
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		public FontManager Fonts { get { return fonts == null ? fonts = new FontManager() : fonts; } }

		public void BeginUpdate()
		{
			// Must be paired with EndUpdate; while the counter is nonzero, RemeasureContent and
			// ForceRemeasure only record that measuring is needed.
			updateCounter++;
		}

		public void EndUpdate()
		{
			updateCounter--;
			// UpdateLockedActions does nothing until the counter is back to zero, so only the
			// outermost EndUpdate applies the deferred work.
			UpdateLockedActions();
		}

		public void ScrollToItem(TreeItem item)
		{
			if (item != null)
			{
				int offsetToParent = 0;
				int itemTopIndex = 0;
				// When GetItemY finds the item, offsetToParent holds its vertical position, which
				// ScrollToRegion uses together with the row height; otherwise nothing scrolls.
				if (item.GetItemY(items, ref itemTopIndex, ref offsetToParent))
					ScrollToRegion(offsetToParent, item.ItemHeight);
			}
		}

		public void ScrollToTreeBranch(TreeItem item)
		{
			if (item != null)
			{
				int offsetToParent = 0;
				int itemTopIndex = 0;
				if (item.GetItemY(items, ref itemTopIndex, ref offsetToParent))
					ScrollToRegion(offsetToParent, item.ItemHeight + item.ExpandedChildrenHeight);
			}
		}

		public event EventHandler FocusedItemChanged
		{
			// Synchronized accessors lock while the delegate is combined or removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{FocusedItemChangedEvent += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {FocusedItemChangedEvent -= value;}
		}

		#region event wiring

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			base.OnPaintBackground(pevent);
			// The base class paints first; the default painter's background step is empty, so its
			// grid and rows are painted in OnPaint.
			painter.OnPaintBackgound(pevent);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			painter.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// An open editor is asked to close, keeping its changes. If it refuses, the base class
			// still receives the event, but the tree ignores the click and the selection stays as
			// it was.
			bool editClosed = CloseInplaceEdit(false, false);
			base.OnMouseDown(e);
			if (!editClosed)
				return;
			// Recorded before selection changes below, so OnMouseUp can pass whether this click
			// moved focus.
			previousMouseFocusedItem = focusedItem;
			Focus();
			// Removing the scroll offset gives content coordinates. For example, scrolled down 100
			// pixels (AutoScrollPosition.Y = -100), a click at client y 30 becomes content y 130.
			int x = e.X - AutoScrollPosition.X;
			int y = e.Y - AutoScrollPosition.Y;
			TreeItem item = null;
			// GetCellAt rewrites x relative to the hit cell; in the first column a negative x
			// means the click fell in the indent area, where lines and expansion marks are drawn.
			TreeCell cell = GetCellAt(ref x, ref y, ref item);
			SetHoveringCell(x >= 0 ? cell : null);

			// A left click in the indent area, or a left double click anywhere on a row, toggles
			// expansion instead of selecting.
			if (item != null && e.Button == MouseButtons.Left && ((cell != null && x < 0) || e.Clicks > 1))
			{
				ToggleItemExpansion(item);
			}
			else if (item != null)
			{
				bool handled = false;
				if (x >= 0)
				{
					// The item gets the first chance to handle the click, then the cell; if
					// neither handles it, MouseDownUnhandled is raised.
					if (item == null || !(handled = item.OnMouseDown(e)))
						if (cell != null)
							handled = cell.OnMouseDown(e, x, y);
				}
				if (!handled)
					OnMouseDownUnhandled(e);

				// The middle button never changes selection or focus.
				if (e.Button != MouseButtons.Middle)
				{
					switch (Control.ModifierKeys)
					{
						// Only Control on its own toggles the clicked item; Control combined with
						// other modifiers falls to the default branch.
						case Keys.Control:
							item.IsSelected = !item.IsSelected;
							item.IsFocused = true;
							break;
						default:
							// A right click on an already selected item only moves focus, so an
							// existing multiple selection is kept.
							if (e.Button == MouseButtons.Right && item.IsSelected)
							{
								item.IsFocused = true;
							}
							else if (selectionMode == SelectionMode.MultiSimple)
							{
								item.IsSelected = !item.IsSelected;
							}
							else
							{
								SetSelectedItem(item);
							}
							break;
					}
				}
			}
			else
			{
				// A click below the last row clears both selection and focus.
				SetSelectedItem(null);
			}
		}

		public event MouseEventHandler MouseDownUnhandled
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{MouseDownUnhandledEvent += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {MouseDownUnhandledEvent -= value;}
		}

		protected virtual void OnMouseDownUnhandled(MouseEventArgs e)
		{
			if (MouseDownUnhandledEvent != null) MouseDownUnhandledEvent.Invoke(this, e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The base class handles the wheel first; the hit test then uses the new scroll
			// position, so hover state and highlight follow the rows now under the pointer.
			base.OnMouseWheel(e);

			int x = e.X - AutoScrollPosition.X;
			int y = e.Y - AutoScrollPosition.Y;
			TreeItem item = null;
			TreeCell cell = GetCellAt(ref x, ref y, ref item);
			SetHoveringCell(x >= 0 ? cell : null);
			if (highlightHoverItem) SetHighlighted(item);
			if (x >= 0)
			{
				// As in OnMouseMove, the item sees the move first and the cell only when the item
				// does not handle it.
				if (item == null || !item.OnMouseMove(e))
					if (cell != null)
						cell.OnMouseMove(e, x, y);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			int x = e.X - this.AutoScrollPosition.X;
			int y = e.Y - this.AutoScrollPosition.Y;
			TreeItem item = null;
			TreeCell cell = GetCellAt(ref x, ref y, ref item);
			SetHoveringCell(x >= 0 ? cell : null);
			// The hover highlight follows the pointer only when HighlightHoverItem is on; a null
			// item clears it.
			if (highlightHoverItem) SetHighlighted(item);
			if (x >= 0)
			{
				if (item == null || !item.OnMouseMove(e))
					if (cell != null)
						cell.OnMouseMove(e, x, y);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			int x = e.X - this.AutoScrollPosition.X;
			int y = e.Y - this.AutoScrollPosition.Y;
			TreeItem item = null;
			TreeCell cell = GetCellAt(ref x, ref y, ref item);
			SetHoveringCell(x >= 0 ? cell : null);
			bool handled = false;
			if (x >= 0)
			{
				// Compares the focus recorded at mouse down with the current one, so a handler can
				// tell a click that moved focus from one on the already focused row.
				bool focusChanged = !ReferenceEquals(this.previousMouseFocusedItem, this.focusedItem);

				if (item == null || !(handled = item.OnMouseUp(e, focusChanged)))
					if (cell != null)
						handled = cell.OnMouseUp(e, x, y, focusChanged);
			}
			// Clicks below the rows, in the indent area, or not handled by item or cell raise
			// MouseUpUnhandled.
			if (!handled)
				OnMouseUpUnhandled(e);
			previousMouseFocusedItem = null;
		}

		public event MouseEventHandler MouseUpUnhandled
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{MouseUpUnhandledEvent += value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {MouseUpUnhandledEvent -= value;}
		}
		protected virtual void OnMouseUpUnhandled(MouseEventArgs e)
		{
			if (MouseUpUnhandledEvent != null) MouseUpUnhandledEvent.Invoke(this, e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Leaving the control clears the hovered cell and the highlighted row, invalidating
			// the row so the highlight disappears.
			SetHoveringCell(null);
			InvalidateItem(highlightedItem);
			highlightedItem = null;
		}

		internal void SetHoveringCell(TreeCell cell)
		{
			// Leave and enter are sent in pairs. Moving from cell 0 to cell 1 of the same row
			// sends only a cell leave and a cell enter. Moving to another row, or off all rows,
			// also sends OnMouseLeave to the old item and OnMouseEnter to the new one.
			if (!ReferenceEquals(cell, hoveringCell))
			{
				TreeItem hoveringItem = cell != null ? cell.Item : null;
				if (hoveringCell != null)
				{
					hoveringCell.OnMouseLeave();
					if (hoveringCell.Item == hoveringItem)
						hoveringItem = null; // mouse inside the item, but another cell
					else
						hoveringCell.Item.OnMouseLeave();
				}
				hoveringCell = cell;
				if (hoveringCell != null)
				{
					if (hoveringItem != null)
						hoveringItem.OnMouseEnter();
					hoveringCell.OnMouseEnter();
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Starts as handled; the default branches reset it, so only keys this method acts on
			// are kept from the focused item.
			bool handled = true;
			switch (e.KeyCode)
			{
				// handled here
				case Keys.Space:
					// Ctrl+Space toggles selection of the focused item without moving focus.
					if (e.Modifiers == Keys.Control && focusedItem != null)
						focusedItem.IsSelected = !focusedItem.IsSelected;
					break;
				case Keys.C:
					// Builds one text line per visible selected item, in the order the items were
					// added to the selection: Level tabs, then each cell's readable text followed
					// by a tab. For example, a level-2 item with cells "a" and "b" gives two tabs,
					// "a", a tab, "b", and a tab.
					if (e.Modifiers == Keys.Control && allowCopy)
					{
						var sb = new StringBuilder();
						int rows = 0;
						foreach (TreeItem item in selectedItems)
						{
							if (item.ItemVisible)
							{
								if (rows > 0)
									sb.Append(Environment.NewLine);
								if (item.Level > 0)
									sb.Append(new string('\t', item.Level));
								foreach (TreeCell cell in item.Cells)
								{
									sb.Append(cell.ToReadableString());
									sb.Append("\t");
								}
								rows++;
							}
						}
						try
						{
							// The second argument asks the clipboard to keep the data after the
							// application exits. Thread-abort and interrupt exceptions are
							// rethrown; any other failure is logged and shown in a message box.
							Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, sb.ToString()), true);
						}
#pragma warning disable 420 // ignore volatile
						catch(ThreadAbortException) { throw; }
						catch(ThreadInterruptedException) { throw; }
						catch(XThreadAbortException) { throw; }
#pragma warning restore 420
						catch(Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);
							MessageBox.Show(exception.Message);
						}
					}
					break;
				case Keys.Left:
					switch (e.Modifiers)
					{
						case Keys.None:
							// Plain Left collapses an expanded focused item; otherwise it moves to
							// the parent, selecting it alone, or toggling its selection in
							// MultiSimple mode.
							if (focusedItem != null)
							{
								if (focusedItem.Expanded)
								{
									focusedItem.Expanded = false;
								}
								else
								{
									TreeItem parent = focusedItem.Parent;
									if (parent != null)
									{
										if (selectionMode == SelectionMode.MultiSimple)
											parent.IsSelected = !parent.IsSelected;
										else
											SetSelectedItem(parent);
										ScrollToItem(focusedItem);
									}
								}
							}
							break;
                        case Keys.Control:
                            // Ctrl+Left and Ctrl+Right scroll horizontally by one line through a
                            // Win32 scroll message instead of moving focus.
                            Win32.Utilities.SendScrollMessage(this, Win32.Utilities.ScrollBar.Horizontal, Win32.Utilities.ScrollBarCommand.LineInc);
                            break;
						default:
							handled = false;
							break;
					}
					break;
				case Keys.Right:
					switch (e.Modifiers)
					{
						case Keys.None:
							// Plain Right goes to the first child of an expanded item, expands a
							// collapsed item that has children, and for a leaf selects the last
							// sibling in its collection.
							if (focusedItem != null)
							{
								if (focusedItem.Expanded)
								{
									if (focusedItem.Items.Count > 0)
									{
										SetSelectedItem(focusedItem.Items[0]);
										ScrollToItem(focusedItem);
									}
								}
								else if (focusedItem.HasChildren)
								{
									focusedItem.Expanded = true;
								}
								else
								{
									TreeItem parent = focusedItem.Parent;
									TreeItem.TreeItemCollection siblings = parent != null ? parent.Items : this.items;
									if (siblings.Count > 0)
									{
										SetSelectedItem(siblings[siblings.Count - 1]);
										ScrollToItem(focusedItem);
									}
								}
							}
							break;
                        case Keys.Control:
                            Win32.Utilities.SendScrollMessage(this, Win32.Utilities.ScrollBar.Horizontal, Win32.Utilities.ScrollBarCommand.LineDec);
                            break;
						default:
							handled = false;
							break;
					}
					break;
				case Keys.Up:
					// With no focused item, navigation starts from the first root item. Ctrl+Alt
					// moves among items of the same level, other modifiers move to the previous
					// visible row, and Alt alone does nothing.
					TreeItem prevItem = GetStartingItem(focusedItem);
					switch (e.Modifiers)
					{
						case Keys.Control | Keys.Alt:
							prevItem = GetPrevLevelItem(prevItem);
							break;
						default:
							prevItem = GetPrevItem(prevItem);
							break;
					}
					if (prevItem != null && e.Modifiers != Keys.Alt)
					{
						// Plain Up clears the selection before adding the target. Any modifier
						// without Control adds the target to the existing selection, so Shift+Up
						// extends it by one row. Combinations that include Control only move
						// focus.
						if (e.Modifiers == Keys.None)
							selectedItems.Clear();

						if ((e.Modifiers & Keys.Control) == 0x00)
						{
							selectedItems.Add(prevItem);
						}
						FocusedItem = prevItem;
						ScrollToItem(focusedItem);
					}
					break;
				case Keys.Down:
					// Mirrors the Up case with the next visible row or the next same-level item.
					TreeItem nextItem = GetStartingItem(focusedItem);
					switch (e.Modifiers)
					{
						case Keys.Control | Keys.Alt:
							nextItem = GetNextLevelItem(nextItem);
							break;
						default:
							nextItem = GetNextItem(nextItem);
							break;
					}
					if (nextItem != null && e.Modifiers != Keys.Alt)
					{
						if (e.Modifiers == Keys.None)
							selectedItems.Clear();

						if ((e.Modifiers & Keys.Control) == 0x00)
						{
							selectedItems.Add(nextItem);
						}
						FocusedItem = nextItem;
						ScrollToItem(focusedItem);
					}
					break;
				case Keys.Prior:
					// Page Up targets the row one page above (see GetPrevPageItem) and follows the
					// same selection rules as Up. With Shift, every row from the start up to, but
					// not including, the target is also selected by walking PrevVisible.
					TreeItem startItem = GetStartingItem(focusedItem);
					TreeItem whatItem = GetPrevPageItem(startItem);
					if (whatItem != null && e.Modifiers != Keys.Alt)
					{
						if (e.Modifiers == Keys.None)
							selectedItems.Clear();

						if ((e.Modifiers & Keys.Control) == 0x00)
						{
							selectedItems.Add(whatItem);
						}
						if ((e.Modifiers & Keys.Shift) != 0x00)
						{
							while (startItem != null && startItem != whatItem)
							{
								startItem.IsSelected = true;
								startItem = startItem.PrevVisible;
							}
						}
						FocusedItem = whatItem;
						ScrollToItem(focusedItem);
					}
					break;
				case Keys.Next:
					// Page Down mirrors Page Up: the target is one page below, and Shift selects
					// the rows walked with NextVisible from the start to the target.
					TreeItem readItem = GetStartingItem(focusedItem);
					TreeItem itemM = GetNextPageItem(readItem);
					if (itemM != null && e.Modifiers != Keys.Alt)
					{
						if (e.Modifiers == Keys.None)
							selectedItems.Clear();

						if ((e.Modifiers & Keys.Control) == 0x00)
						{
							selectedItems.Add(itemM);
						}
						if ((e.Modifiers & Keys.Shift) != 0x00)
						{
							while (readItem != null && readItem != itemM)
							{
								readItem.IsSelected = true;
								readItem = readItem.NextVisible;
							}
						}
						FocusedItem = itemM;
						ScrollToItem(focusedItem);
					}
					break;
				case Keys.Home:
					TreeItem tree = GetStartingItem(focusedItem);
					// Home targets the first root item; with Shift, the rows from the start row
					// back to it are selected.
					if (items.Count > 0 && e.Modifiers != Keys.Alt)
					{
						TreeItem whatItem2 = items[0];
						if (e.Modifiers == Keys.None)
							selectedItems.Clear();

						if ((e.Modifiers & Keys.Control) == 0x00)
						{
							selectedItems.Add(whatItem2);
						}
						if ((e.Modifiers & Keys.Shift) != 0x00)
						{
							while (tree != null && tree != whatItem2)
							{
								tree.IsSelected = true;
								tree = tree.PrevVisible;
							}
						}
						FocusedItem = whatItem2;
						ScrollToItem(focusedItem);
					}
					break;
				case Keys.End:
					TreeItem fromItem = GetStartingItem(focusedItem);
					// End targets the last visible row of the fully expanded tail of the tree;
					// with Shift, the rows from the start row down to it are selected.
					TreeItem whatItem1 = GetLastVisible();
					if (whatItem1 != null && e.Modifiers != Keys.Alt)
					{
						if (e.Modifiers == Keys.None)
							selectedItems.Clear();

						if ((e.Modifiers & Keys.Control) == 0x00)
						{
							selectedItems.Add(whatItem1);
						}
						if ((e.Modifiers & Keys.Shift) != 0x00)
						{
							while (fromItem != null && fromItem != whatItem1)
							{
								fromItem.IsSelected = true;
								fromItem = fromItem.NextVisible;
							}
						}
						FocusedItem = whatItem1;
						ScrollToItem(focusedItem);
					}
					break;
				default:
					handled = false;
					break;
			}
			e.Handled = handled;
			// Keys not consumed here are offered to the focused item before the base class sees
			// them.
			if (!e.Handled)
			{
				if (focusedItem != null)
					focusedItem.OnKeyDown(e);

			}
			base.OnKeyDown(e);
		}

		protected override void OnParentFontChanged(EventArgs e)
		{
			try
			{
				// The flag marks the OnFontChanged raised from inside the base call as an
				// inherited change; the finally block resets it even if a handler throws.
				this.parentFontChange = true;
				base.OnParentFontChanged(e);
			}
			finally
			{
				this.parentFontChange = false;
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Only a change of the control's own font clears the cache, notifies the root items
			// and requests a remeasure. Setting ForceRemeasure measures right away when not
			// updating and the handle exists.
			if (!this.parentFontChange)
			{
				if (this.fonts != null)
					this.fonts.Clear();
				foreach (TreeItem item in this.items)
				{
					item.OnControlFontChanged(e);
				}
				ForceRemeasure = true;
			}
		}

		protected override int ScrollStepVertDec
		{
			get
			{
				// Hit-tests the row at the top edge of the visible rows, so one line of vertical
				// scroll moves by that row's height instead of a fixed step.
				int x = -this.AutoScrollPosition.X, y = -this.AutoScrollPosition.Y;
				// The header height is added back because GetCellAt subtracts the tree area's top.
				// For example, scrolled 40 pixels with a 20-pixel header gives y = 60, which
				// GetCellAt turns back into content y 40.
				if (this.treeHeader != null && this.treeHeader.Visible)
				{
					y += this.treeHeader.Height;
				}
				TreeItem hit = null;
				GetCellAt(ref x, ref y, ref hit);
				if (hit != null)
					return hit.ItemHeight;
				else
					return base.ScrollStepVertDec;
			}
		}

		protected override int ScrollStepVertInc
		{
			get
			{
				int x = -this.AutoScrollPosition.X, y = -this.AutoScrollPosition.Y;
				if (this.treeHeader != null && this.treeHeader.Visible)
				{
					y += this.treeHeader.Height;
				}
				TreeItem hit = null;
				// One pixel higher than in ScrollStepVertDec, so the row ending just above the top
				// edge decides the step size.
				y--;
				GetCellAt(ref x, ref y, ref hit);
				if (hit != null)
					return hit.ItemHeight;
				else
					return base.ScrollStepVertInc;
			}
		}

		protected override void OnAutoScrollPositionChanged(AutoScrollEventArgs e)
		{
			// Scrolling force-closes an open editor, keeping its changes.
			this.CloseInplaceEdit(false, true);
			Point v = e.NewValue;
			// Unless the new page would reach the end of the content, the new position is snapped
			// by the offset into the row at the current top. For example, if the current top is 45
			// pixels into content and rows are 20 high, the hit row leaves y = 5, and a NewValue.Y
			// of 65 becomes 60.
			if (v.Y + base.AutoScrollPage.Height < base.AutoScrollMaximum.Height)
			{
				int x = -AutoScrollPosition.X, y = -AutoScrollPosition.Y;
				if (this.treeHeader != null && this.treeHeader.Visible)
				{
					y += this.treeHeader.Height;
				}
				TreeItem hit = null;
				GetCellAt(ref x, ref y, ref hit);
				if (hit != null)
				{
					e.NewValue = new Point(e.NewValue.X, e.NewValue.Y - y);
				}
			}
			base.OnAutoScrollPositionChanged(e);
			// The header is kept at least as wide as the scroll range, so its columns line up with
			// the cells after horizontal scrolling.
			this.treeHeader.Width = (this.AutoScrollMaximum.Width > this.ClientWidth ? this.AutoScrollMaximum.Width : this.ClientWidth);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.treeHeader.Width = (this.AutoScrollMaximum.Width > this.ClientWidth ? this.AutoScrollMaximum.Width : this.ClientWidth);
		}

		protected override void OnUserScroll(int deltaX, int deltaY)
		{
			base.OnUserScroll(deltaX, deltaY);
			// The header is a child control, so a horizontal user scroll moves it by the same
			// delta as the content.
			if (deltaX != 0 && this.treeHeader.Visible)
				this.treeHeader.Left += deltaX;
		}

		private void TestMnemonics(KeyPressEventArgs e)
		{
			// Typed characters build a lowercase search prefix while each key comes within half a
			// second of the last and differs from the previous character. Repeating a character,
			// or a pause, restarts the prefix with that character, so pressing "a" repeatedly
			// moves through items matching "a".
			long now = XTimer.SystemTimeCount;
			if (this.mnemonicsTimer > now && this.mnemonicsString.Length > 0
				&& this.mnemonicsString[this.mnemonicsString.Length - 1] != Char.ToLower(e.KeyChar))
			{
				this.mnemonicsString += Char.ToLower(e.KeyChar).ToString();
			}
			else
			{
				this.mnemonicsString = Char.ToLower(e.KeyChar).ToString();
			}
			TreeItem i = this.focusedItem;
			bool validated = false;
			// The search starts after the focused item, wraps to the first root item at the end,
			// and tests the focused item itself last.
			do
			{
				if (i != null)
					i = i.NextVisible;
				if (i == null)
					i = this.items[0];
				if (i.ValidateMnemonics(this.mnemonicsString))
				{
					validated = true;
					break;
				}
			}
			while (i != this.focusedItem);
			// Restarted on every key, whether or not a match was found.
			this.mnemonicsTimer = now + XTimer.ToCount(0.5);
			if (validated && i != null)
			{
				// A match becomes the only selected and the focused item, its branch is scrolled
				// into view, and the key is marked handled so it is not forwarded to the item.
				this.SelectedItem = i;
				this.ScrollToTreeBranch(i);
				e.Handled = true;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			bool handled = true;
			switch (e.KeyChar)
			{
				// '+' expands the focused item only when it has children, '-' collapses it, and
				// '*' expands its whole visible subtree.
				case '+':
					if (this.focusedItem != null && this.focusedItem.HasChildren)
						this.focusedItem.Expanded = true;
					break;
				case '-':
					if (this.focusedItem != null)
						this.focusedItem.Expanded = false;
					break;
                case '*':
                    if (this.focusedItem != null)
                        this.RecursiveSetExpanded(this.focusedItem, true);
                    break;
				default:
					// Other characters go to the mnemonic search; a key it does not match stays
					// unhandled and goes on to the focused item.
					if (this.focusedItem != null)
						TestMnemonics(e);
					handled = e.Handled;
					break;
			}
			e.Handled = handled;
			if (!e.Handled)
			{
				if (this.focusedItem != null)
					this.focusedItem.OnKeyPress(e);
			}
			base.OnKeyPress(e);
		}

		[DefaultValue(true)]
		public override bool IsMouseWheelEnhancedScrollingEnabled
		{
			get { return base.IsMouseWheelEnhancedScrollingEnabled; }
			set { base.IsMouseWheelEnhancedScrollingEnabled = value; }
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Claiming these keys, with and without Shift, sends them to OnKeyDown instead of
			// letting the form use them for dialog navigation; other combinations are left to the
			// base class.
			switch (keyData)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.Prior:
				case Keys.Next:
				case Keys.End:
				case Keys.Home:
				case Keys.Space:
				case Keys.Up | Keys.Shift:
				case Keys.Down | Keys.Shift:
				case Keys.Prior | Keys.Shift:
				case Keys.Next | Keys.Shift:
				case Keys.End | Keys.Shift:
				case Keys.Home | Keys.Shift:
					return true;
				default:
					return base.IsInputKey(keyData);
			}
		}

		#endregion

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// The focused row is repainted when the control gains or loses focus, so its
			// appearance can follow the focus state.
			this.InvalidateItem(this.FocusedItem);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			this.InvalidateItem(this.FocusedItem);
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);
			Invalidate();
		}

		protected internal override Rectangle AutoScrollClientRectangle
		{
			get
			{
				// When the header is shown, the tree area starts below it and is shorter by its
				// height; hit-testing and painting offset by this rectangle's Top.
				Rectangle rc = base.AutoScrollClientRectangle;
				return !this.treeHeader.Visible
					? rc
					: new Rectangle(rc.Left, this.treeHeader.Bottom, rc.Width, rc.Height - this.treeHeader.Height);
			}
		}

		protected virtual void OnColumnsChanged(EventArgs e)
		{
			// While a column is being dragged, rows are only repainted; other column changes
			// remeasure the content first. The scroll range is then reset to the total column
			// width and the content height plus one.
			if (!(e is TreeHeaderColumnWidthConformableEventArgs))
				this.RemeasureContent();
			this.Invalidate(false);
			this.AutoScrollMaximum = new Size(this.Columns.TotalColumnsWidth, this.items.ContentHeight + 1);
		}

		protected virtual void OnFocusedItemChanged(EventArgs e)
		{
			if (FocusedItemChangedEvent != null) FocusedItemChangedEvent.Invoke(this, e);
		}

		protected internal virtual void OnItemExpandedChanged(TreeItem item)
		{
			// Collapsing, or expanding an item whose children exist, shifts everything below it,
			// so the area from the item's top to the bottom is repainted; expanding an empty item
			// repaints only its row.
			if (!item.Expanded || (item.HasChildren && item.Items.Count > 0))
			{
				// Starting from the scroll position makes the y returned by GetItemY
				// client-relative, ready to use as the invalidation rectangle's top.
				int y = AutoScrollPosition.Y;
				int itemTopIndex = 0;
				if (item.GetItemY(items, ref itemTopIndex, ref y))
					Invalidate(new Rectangle(0, y, ClientSize.Width, ClientSize.Height - y));
				else
					Invalidate();
			}
			else
			{
				InvalidateItem(item);
			}
		}

		protected void ScrollToRegion(int y, int height)
		{
			Point p = AutoScrollPosition;
			// Scrolls down only as far as needed to show the region plus one extra region height
			// below it, and aligns the region to the top when it starts above the view. With a
			// 200-pixel view, y 500 and height 20: from offset 0 the result is 340; from offset
			// 400 it stays 400; from offset 600 it becomes 500.
			int value = y - AutoScrollClientRectangle.Height + height * 2;
			if (value + p.Y < 0) value = -p.Y;
			if (y - value < 0) value = y;
			// The setter takes a positive position, so the current horizontal offset is negated to
			// leave it unchanged.
			p.X = -p.X;
			p.Y = value;
			AutoScrollPosition = p;
		}

		protected void RefreshHighlighted()
		{
			// Re-runs the hover hit test at the current mouse position, for use after content or
			// scroll changes; without highlighting or a window handle, hover and highlight are
			// cleared.
			if (highlightHoverItem && IsHandleCreated)
			{
				Point p = PointToClient(Control.MousePosition);
				int x = p.X - this.AutoScrollPosition.X;
				int y = p.Y - this.AutoScrollPosition.Y;
				TreeItem hit = null;
				TreeCell cell = null;
				if (ClientRectangle.Contains(new Point(x, y)))
					cell = GetCellAt(ref x, ref y, ref hit);
				SetHoveringCell(cell);
				SetHighlighted(hit);
			}
			else
			{
				SetHoveringCell(null);
				SetHighlighted(null);
			}
		}

		protected void SetHighlighted(TreeItem newHighlighted)
		{
			// Both the old and the new row are invalidated so the highlight moves without a full
			// repaint.
			if (!ReferenceEquals(newHighlighted, highlightedItem))
			{
				InvalidateItem(highlightedItem);
				highlightedItem = newHighlighted;
				InvalidateItem(highlightedItem);
			}
		}

		protected TreeItem GetStartingItem(TreeItem item)
		{
			// Returns the given item, or the first root item when nothing is focused, or null when
			// the tree is empty.
			return item == null
				? (items.Count > 0 ? items[0] : null)
				: item;
		}

		protected TreeItem GetPrevItem(TreeItem item)
		{
			if (item == null) return null;
			return item.PrevVisible;
		}

		protected TreeItem GetNextItem(TreeItem item)
		{
			if (item == null) return null;
			return item.NextVisible;
		}

		protected TreeItem GetPrevPageItem(TreeItem current)
		{
			if (current != null)
			{
				int x = 0;
				int y = 0;
				// Moves up by one client height less the row's own height, hit-tests there, and
				// steps one row forward so the target stays within the page. For example, a row at
				// 500 in a 200-pixel view with 20-pixel rows gives 320. A position above the
				// content yields the first root item; if GetItemY cannot find the row, the start
				// item is returned.
				if (current.GetItemY(items, ref x, ref y))
				{
					y -= ClientSize.Height - current.ItemHeight;
					current = null;
					if (y >= 0)
					{
						GetCellAt(ref x, ref y, ref current);
						if (current != null)
							current = current.NextVisible;
					}
				}
				return current == null
					? (items.Count > 0 ? items[0] : null)
					: current;
			}
			return null;
		}

		protected TreeItem GetNextPageItem(TreeItem current)
		{
			if (current != null)
			{
				int x = 0;
				int y = 0;
				// If the row cannot be located, counting starts from the top of the content.
				if (!current.GetItemY(items, ref x, ref y))
					y = 0;
				y += ClientSize.Height;
				current = null;
				GetCellAt(ref x, ref y, ref current);
				// The row one client height below is hit-tested and the one before it is taken;
				// past the end of the content, the last visible row is used.
				if (current != null)
					current = current.PrevVisible;
				return current == null
					? GetLastVisible()
					: current;
			}
			return null;
		}

		protected TreeItem GetPrevLevelItem(TreeItem item)
		{
			if (item == null) return null;
			return item.PrevSameLevelItem;
		}

		protected TreeItem GetNextLevelItem(TreeItem item)
		{
			if (item == null) return null;
			return item.NextSameLevelItem;
		}

		protected void InvalidateItem(TreeItem item)
		{
			if (item != null)
				item.Invalidate();
		}

		protected void ToggleItemExpansion(TreeItem item)
		{
			// After toggling, the branch, now including children if expanded, is scrolled into
			// view.
			item.Expanded = !item.Expanded;
			ScrollToTreeBranch(item);
		}

		protected void RecursiveSetExpanded(TreeItem item, bool expanded)
		{
			// Only items with ItemVisible set are processed. When expanding, ChildrenNeeded runs
			// before the children are visited, and Expanded is set in the finally block, after the
			// subtree and even if the recursion throws. When collapsing, the item is collapsed
			// before its children.
			if (item.ItemVisible)
			{
				try
				{
					if (expanded)
						item.ChildrenNeeded();
					else
						item.Expanded = false;
					foreach (TreeItem i in item.Items)
					{
						this.RecursiveSetExpanded(i, expanded);
					}
				}
				finally
				{
					if (expanded)
						item.Expanded = true;
				}
			}
		}

		#region processing

		protected TreeCell GetCellAt(ref int x, ref int y, ref TreeItem foundItem)
		{
			// Converts to coordinates inside the tree area; root rows start at leftMargin plus
			// rootIndent.
			x -= AutoScrollClientRectangle.Left;
			y -= AutoScrollClientRectangle.Top;
			return GetCellAt(items, rootIndent + leftMargin, true, ref x, ref y, ref foundItem);
		}
		private TreeCell GetCellAt(TreeItem.TreeItemCollection items, int currentIndent, bool notTightNow, ref int x, ref int y, ref TreeItem foundItem)
		{
			// Returns the cell at (x, y), sets foundItem to its row, and rewrites x and y relative
			// to that cell and row. A y inside a row but past the last column sets foundItem and
			// returns null; a y below all rows leaves foundItem unchanged and returns null.
			for (int i = 0; i < items.Count; i++)
			{
				TreeItem item = items[i];
				int itemHeight = item.ItemHeight;
				// With 20-pixel rows and a first row expanded over 40 pixels of children, y 50
				// skips the first row (y 30), recurses into the children, and lands in the second
				// child with y 10.
				if (y < itemHeight)
				{
					foundItem = item;
					for (int k = 0; k < this.Columns.Count; k++)
					{
						TreeHeaderColumn column = this.Columns[k];
						int columnWidth = column.Width;
						if (x < columnWidth)
						{
							// In the first column, x is reduced by the indent, so a hit in the
							// indent gives a negative x. For example, with indent 17 and x 10, x
							// becomes -7.
							if (k == 0)
								x = x - currentIndent;
							int columnIndex = column.Index;
							if (columnIndex < item.Cells.Count)
								return item.Cells[columnIndex];
						}
						x -= columnWidth;
					}
					return null; // beyond the right boundary of last column (behind the invisible area)
				}
				else
				{
					y -= itemHeight; // subtract height of actual unexpanded tree item
				}
				if (item.Expanded)
				{
					if (y < item.Items.ContentHeight)
					{
						// Child rows are indented by the parent's visual indent; once a
						// tight-indent item has been passed, deeper levels are treated as already
						// tight.
						return GetCellAt(item.Items, currentIndent + GetVisualIndent(item, notTightNow), item.TightIndent ? false : notTightNow, ref x, ref y, ref foundItem);
					}
					y -= item.Items.ContentHeight; // subtract height of child items
				}
			}
			return null; // beyond the bottom boundary of last item (behind the invisible area)
		}

		private void SetSelectedItem(TreeItem item)
		{
			// Clearing and adding go through the selection collection, so SelectionMode applies;
			// the item is focused even when SelectionMode.None keeps it out of the selection.
			selectedItems.Clear();
			if (item != null)
				selectedItems.Add(item);
			FocusedItem = item;
		}

		private TreeItem GetLastVisible()
		{
			TreeItem item = null;
			TreeItem.TreeItemCollection coll = items;
			// Descends through the last item of each expanded level, then steps back with
			// PrevVisible until a visible row is found.
			while (coll != null)
			{
				if (coll.Count <= 0)
					break;
				item = coll[coll.Count - 1];
				if (!item.Expanded)
					break;
				coll = item.Items;
			}
			while (item != null && !item.ItemVisible)
				item = item.PrevVisible;
			return item;
		}

		#endregion

		#region invalidation implementation

		public void RemeasureContent()
		{
			// While updating, only the field is set, so no measuring happens now;
			// UpdateLockedActions later resets ForceRemeasure, and that change triggers the
			// deferred measure.
			if (IsUpdating)
				this.forceRemeasure = true;
			else
			{
				using (Graphics g = this.CreateGraphics())
					items.Measure(g);
				this.RefreshHighlighted();
				// Invalidating with children also repaints the header.
				Invalidate(true);
			}
		}

		private void UpdateLockedActions()
		{
			// Reached from EndUpdate and from root content-height changes. Resetting the flags
			// measures only those that were set, because their setters measure on any change of
			// value. The scroll range becomes total column width by content height plus one.
			if (!IsUpdating)
			{
				ForceRemeasure = false;
				ForceRemeasure2 = false;
				Size ss = AutoScrollMaximum;
				ss.Width = Columns.TotalColumnsWidth;
				ss.Height = items.ContentHeight + 1;
				AutoScrollMaximum = ss;
				RefreshHighlighted();
				Invalidate();
			}
		}

		private static int GetVisualIndent(TreeItem item, bool notTightNow)
		{
			// A tight item inside a not-yet-tight context adds only its own Indent; otherwise
			// normalMinimalIndent is added. For example, Indent 5 and normalMinimalIndent 10 give
			// 5 or 15.
			return notTightNow && item.TightIndent ? item.Indent : item.Indent + item.TreeControl.normalMinimalIndent;
		}

		#endregion

		#region properties

		private bool showGrid;
		private bool showLines;
		private bool showExpansionMarks;
		/// <summary>
		/// Root rows begin at leftMargin plus rootIndent; the root connecting line is drawn at
		/// leftMargin.
		/// </summary>
		private int leftMargin = 7;
		private int rootIndent = 10;
		private int normalMinimalIndent = 10;
        private SelectionMode selectionMode = SelectionMode.One;
		private SelectionTreeItemCollection selectedItems;

		[DefaultValue(7)]
		[Category("Appearance")]
		public int LeftMargin
		{
			get {return leftMargin;}
			set
			{
				if (leftMargin != value)
				{
					// Negative margins and indents are rejected with ArgumentOutOfRangeException;
					// an accepted change repaints the control.
					if (value < 0)
                        throw new ArgumentOutOfRangeException("value");
					leftMargin = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(10)]
		[Category("Appearance")]
		public int RootIndent
		{
			get {return rootIndent;}
			set
			{
				if (rootIndent != value)
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value");
					rootIndent = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(10)]
		[Category("Appearance")]
		public int NormalMinimalIndent
		{
			get {return normalMinimalIndent;}
			set
			{
				if (normalMinimalIndent != value)
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value");
					normalMinimalIndent = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(typeof(SelectionMode), "One")]
		[Category("Behavior")]
		public SelectionMode SelectionMode
		{
			get {return selectionMode;}
			set
			{
				if (value != selectionMode)
				{
					selectionMode = value;
					// Any change of mode drops the whole selection, clearing IsSelected on the
					// first remaining item each round until the collection is empty.
					while (0 < selectedItems.Count)
						selectedItems[0].IsSelected = false;
				}
			}
		}

		private Color highlightColor = Color.LightBlue;
		private Brush highlightBrush;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Brush HighlightBrush {get {return highlightBrush;}}

		[Category("Appearance")]
		[DefaultValue(typeof(Color), "LightBlue")]
		public Color HighlightColor
		{
			get {return highlightColor;}
			set
			{
				if (highlightColor != value)
				{
					// The old brush is disposed and rebuilt for the new color, so the brush
					// returned by HighlightBrush changes after this setter.
					highlightBrush.Dispose();
					highlightColor = value;
					highlightBrush = new SolidBrush(highlightColor);
					Invalidate();
				}
			}
		}

		#region Selected items appearance

		private bool hideSelection;
		private bool alwaysFocusSelection;
		private Color inactiveSelectionColor = SystemColors.ScrollBar;
		private Brush inactiveSelectionBrush;

		[Category("Appearance")]
		[DefaultValue(typeof(SystemColors), "ScrollBar")]
		public Color InactiveSelectionColor
		{
			get { return inactiveSelectionColor; }
			set
			{
				if (inactiveSelectionColor != value)
				{
					inactiveSelectionColor = value;
					// Brushes handed out by the Brush getters are replaced, not modified, when
					// their colors change.
					inactiveSelectionBrush.Dispose();
					inactiveSelectionBrush = new SolidBrush(inactiveSelectionColor);
					Invalidate();
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(false)]
		public bool HideSelection
		{
			get { return hideSelection; }
			set
			{
				if (hideSelection != value)
				{
					hideSelection = value;
					Invalidate();
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(false)]
		public bool AlwaysFocusSelection
		{
			get { return alwaysFocusSelection; }
			set
			{
				if (alwaysFocusSelection != value)
				{
					alwaysFocusSelection = value;
					Invalidate();
				}
			}
		}

		private bool showSelectionCue = true;
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowSelectionCue
		{
			get { return showSelectionCue; }
			set
			{
				if (showSelectionCue != value)
				{
					showSelectionCue = value;
					Invalidate();
				}
			}
		}

		private Color selectionColor = SystemColors.Highlight;
		[Category("Appearance")]
		[DefaultValue(typeof(SystemColors), "Highlight")]
		public Color SelectionColor
		{
			get { return selectionColor; }
			set
			{
				if (selectionColor != value)
				{
					selectionBrush.Dispose();
					selectionColor = value;
					selectionBrush = new SolidBrush(selectionColor);
					Invalidate();
				}
			}
		}

		private Brush selectionBrush;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Brush SelectionBrush { get { return selectionBrush; } }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Brush InactiveSelectionBrush { get { return inactiveSelectionBrush; } }

		#endregion

		private bool highlightHoverItem = true;
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool HighlightHoverItem
		{
			get { return highlightHoverItem; }
			set
			{
				if (highlightHoverItem != value)
				{
					// Turning highlighting off clears the current highlight at once through
					// RefreshHighlighted.
					highlightHoverItem = value;
					RefreshHighlighted();
					Invalidate();
				}
			}
		}

		#region internal properties
		[Browsable(false)]
		internal bool IsUpdating { get { return updateCounter != 0; } }
		private bool forceRemeasure;
		[Browsable(false)]
		internal bool ForceRemeasure {
			get { return forceRemeasure; }
			set
			{
				// Measuring happens on any change of value, in either direction, when not updating
				// and the handle exists; while updating, only the flag is stored.
				if (forceRemeasure != value)
				{
					forceRemeasure = value;
					if (!this.IsUpdating && this.IsHandleCreated)
					{
						using (Graphics g = CreateGraphics())
							items.Measure(g);
					}
				}
			}
		}
		private bool forceRemeasure2;
		[Browsable(false)]
		internal bool ForceRemeasure2 {
			get { return forceRemeasure2; }
			set
			{
				// Same pattern as ForceRemeasure but calls Measure2, and its setter does not check
				// for a window handle.
				if (forceRemeasure2 != value)
				{
					forceRemeasure2 = value;
					if (!IsUpdating)
					{
						using (Graphics g = CreateGraphics())
							items.Measure2(g);
					}
				}
			}
		}
		#endregion

		#endregion

		#region component model design

		/// <summary>
		/// Selects the painter implementation: 1 for the old painter, 2 for the optimized one.
		/// </summary>
		[Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CurrentPainterImpl
		{
			set
			{
				if (value != CurrentPainterImpl)
				{
					switch (value)
					{
						case 1:
							this.painter = new OldAndSlowTreeControlPainter(this);
							break;
						// Any value other than 1 installs the optimized painter, which the getter
						// reports as 2.
						default:
							this.painter = new OptimalizedTreeControlPainter2(this);
							break;
					}
					Invalidate();
				}
			}
			get
			{
				if (this.painter is OldAndSlowTreeControlPainter)
					return 1;
				else if (this.painter is OptimalizedTreeControlPainter2)
					return 2;
				else
					return 0;
			}
		}

		#endregion

		#region events

		private void treeHeader_AfterColumnTrack(object sender, TreeHeaderColumnWidthEventArgs ea)
		{
			// Tracking, end-of-track and width-change notifications all lead to OnColumnsChanged;
			// only the tracking arguments skip the remeasure there.
			OnColumnsChanged(ea);
		}

		private void treeHeader_ColumnTracking(object sender, TreeHeaderColumnWidthConformableEventArgs ea)
		{
			OnColumnsChanged(ea);
		}

		private void treeHeader_VisibleChanged(object sender, EventArgs e)
		{
			// Showing or hiding the header changes the tree area, so the header width is
			// recomputed and everything repainted.
			OnSizeChanged(EventArgs.Empty);
			Invalidate();
		}

		private void treeHeader_ColumnWidthChanged(object sender, TreeHeaderColumnEventArgs ea)
		{
			OnColumnsChanged(ea);
		}

		#endregion

		/// <summary>
		/// Nested painter base class; being nested lets painters read the control's private layout
		/// fields and brushes directly.
		/// </summary>
		private abstract class AbstractPainter
		{
			public TreeControl TreeControl;
			public AbstractPainter(TreeControl treeControl)
			{
				if (treeControl == null)
					throw new ArgumentNullException("treeControl");
				this.TreeControl = treeControl;
			}
			public abstract void OnPaint(PaintEventArgs e);
			public abstract void OnPaintBackgound(PaintEventArgs e);
		}

		/// <summary>
		/// Paints by recursively walking the whole tree from the top, skipping work for rows
		/// outside the clip rectangle.
		/// </summary>
		private sealed class OldAndSlowTreeControlPainter : AbstractPainter
		{
			public OldAndSlowTreeControlPainter(TreeControl treeControl)
				: base(treeControl)
			{
			}

			public override void OnPaint(PaintEventArgs e)
			{
				// prevIndent is where a level's connecting line sits; currentIndent is where the
				// first cell of that level starts.
				int prevIndent = this.TreeControl.AutoScrollPosition.X + this.TreeControl.leftMargin;
				int currentIndent = prevIndent + this.TreeControl.rootIndent;
				PaintItemCollection(e, this.TreeControl.items, prevIndent, currentIndent, true,  // rootItems are not tight
					this.TreeControl.AutoScrollPosition.Y + this.TreeControl.AutoScrollClientRectangle.Top);
			}

			public override void OnPaintBackgound(PaintEventArgs e)
			{
				// Without a grid, the whole client area is filled with the first grid brush before
				// the rows are painted.
				if (!this.TreeControl.showGrid) // this isn't appropriate for drawing grid
					e.Graphics.FillRectangle(this.TreeControl.BackBrushes[0][0],
						new Rectangle(new Point(), this.TreeControl.ClientSize));
				int y = this.TreeControl.AutoScrollPosition.Y + this.TreeControl.AutoScrollClientRectangle.Top;
				PaintBackgroundItemCollection(e, this.TreeControl.items, 0,
					this.TreeControl.AutoScrollPosition.X + this.TreeControl.rootIndent + this.TreeControl.leftMargin, true, y);
				if (this.TreeControl.showGrid)
				{
					// With a grid, the area below the last row is filled as well.
					y += this.TreeControl.items.ContentHeight;
					if (y < e.ClipRectangle.Bottom)
						e.Graphics.FillRectangle(this.TreeControl.BackBrushes[0][0],
							0, y, e.ClipRectangle.Right, e.ClipRectangle.Bottom - y);
				}
			}

			/// <summary>
			/// Returns the row parity after the collection and any expanded children, so
			/// alternating colors continue across nesting levels.
			/// </summary>
			int PaintBackgroundItemCollection(PaintEventArgs e, TreeItem.TreeItemCollection items, int orderOffset, int currentIndent, bool notTightNow, int y)
			{
				if (y < e.ClipRectangle.Bottom)
				{
					int left = this.TreeControl.AutoScrollPosition.X + this.TreeControl.Columns.TotalColumnsWidth;
					for (int i = 0; i < items.Count; i++)
					{
						TreeItem item = items[i];
						int itemHeight = item.ItemHeight;
						if (y < e.ClipRectangle.Bottom)
						{
							if (!(y + items.ContentHeight < e.ClipRectangle.Top))
							{
								if (this.TreeControl.showGrid)
								{
									int currentX = left;
									// The area right of the last column uses the brush for the
									// column count's parity; columns are then painted from right
									// to left, and the first column starts at the indent.
									e.Graphics.FillRectangle(this.TreeControl.BackBrushes[orderOffset][this.TreeControl.Columns.Count % 2],
										left, y, e.ClipRectangle.Right - left, itemHeight);
									for (int k = this.TreeControl.Columns.Count - 1; k >= 0; k--)
									{
										TreeHeaderColumn column = this.TreeControl.Columns[k];
										int columnWidth = column.Width;
										int columnIndex = column.Index;
										currentX -= columnWidth;
										if (columnIndex < item.Cells.Count)
										{
											int cellLeft = k == 0 ? currentIndent : currentX;
											item.Cells[columnIndex].PaintBackground(e.Graphics,
												this.TreeControl.BackBrushes[orderOffset][k % 2],
												new Rectangle(cellLeft, y, columnWidth - cellLeft + currentX, item.ItemHeight));
										}
									}
									if (currentIndent > 0 && this.TreeControl.showGrid)
										e.Graphics.FillRectangle(this.TreeControl.BackBrushes[orderOffset][0],
											0, y, currentIndent, itemHeight);
								}

								// A selected row takes the selection background; the hover
								// highlight is drawn only on rows that are not selected.
								if (this.TreeControl.selectedItems.Contains(item))
								{
									item.PaintSelectionBackground(e.Graphics,
										new Rectangle(currentIndent, y, left - currentIndent, itemHeight), this.TreeControl);
								}
								else if (item == this.TreeControl.highlightedItem)
								{
									item.PaintHighlightBackground(e.Graphics,
										new Rectangle(currentIndent, y, left - currentIndent, itemHeight), this.TreeControl);
								}
							}
						}
						// Parity flips once per row, whether or not the row was painted.
						orderOffset = orderOffset > 0 ? 0 : 1;
						y += itemHeight;
						if (item.Expanded)
						{
							orderOffset = PaintBackgroundItemCollection(e, item.Items, orderOffset, currentIndent + TreeControl.GetVisualIndent(item, notTightNow),
								item.TightIndent ? false : notTightNow, y);
							y += item.Items.ContentHeight;
						}
					}
				}
				return orderOffset;
			}

			private void PaintItemCollection(PaintEventArgs e, TreeItem.TreeItemCollection items, int prevIndent, int currentIndent, bool notTightNow, int y)
			{
				int left = this.TreeControl.AutoScrollPosition.X + this.TreeControl.Columns.TotalColumnsWidth;
				foreach (TreeItem item in items)
				{
					int itemHeight = item.ItemHeight;
					// A row is painted only when it overlaps the clip rectangle; rows above it are
					// still walked so that y stays correct.
					bool actualPaint = y < e.ClipRectangle.Bottom && !(y + items.ContentHeight + itemHeight < e.ClipRectangle.Top);

					if (actualPaint)
					{
						int currentX = this.TreeControl.AutoScrollPosition.X;
						for (int k = 0; k < this.TreeControl.Columns.Count; k++)
						{
							TreeHeaderColumn column = this.TreeControl.Columns[k];
							int columnWidth = column.Width;
							int columnIndex = column.Index;
							if (columnIndex < item.Cells.Count)
							{
								int cellLeft = k == 0 ? currentIndent : currentX;
								item.Cells[columnIndex].InternalPaint(e, cellLeft, y, columnWidth - cellLeft + currentX, item.ItemHeight);
							}
							currentX += columnWidth;
						}

						if (item == this.TreeControl.focusedItem)
						{
							item.PaintSelectionCue(e.Graphics,
								new Rectangle(currentIndent, y, left - currentIndent, itemHeight), this.TreeControl);
						}
					}

					y += itemHeight;

					bool itemTightIndent = item.TightIndent && notTightNow;
					// For tight-indent rows, the children's vertical line sits at prevIndent plus
					// half of normalMinimalIndent minus one (17 + 5 - 1 = 21 for prevIndent 17);
					// otherwise it sits at currentIndent.
					int linesIndent = itemTightIndent ? prevIndent + this.TreeControl.normalMinimalIndent / 2 - 1 : currentIndent;
					int yHalf = y - item.ItemHeight / 2;

					if (item.Expanded)
					{
						if (this.TreeControl.showLines && item.Items.Count > 0)
						{
							TreeItem lastChild = item.Items[item.Items.Count - 1];
							// The vertical line ends at the middle of the last child's own row,
							// not below that child's expanded children.
							e.Graphics.DrawLine(this.TreeControl.linePen, linesIndent,
								itemTightIndent ? yHalf : y,
								linesIndent, y + item.Items.ContentHeight - lastChild.ItemHeight / 2 - lastChild.ExpandedChildrenHeight);
						}

						if (y + item.Items.ContentHeight > e.ClipRectangle.Top)
							PaintItemCollection(e, item.Items, linesIndent, currentIndent + TreeControl.GetVisualIndent(item, notTightNow),
								item.TightIndent ? false : notTightNow, y);

						y += item.Items.ContentHeight;
					}

					if (actualPaint)
					{
						// The horizontal connector runs from the parent line to 3 pixels before
						// the cell, and only when there are at least 3 pixels of room.
						if (this.TreeControl.showLines && prevIndent <= currentIndent - 3)
						{
							e.Graphics.DrawLine(this.TreeControl.linePen,
								prevIndent, yHalf, currentIndent - 3, yHalf);
						}

						if (this.TreeControl.showExpansionMarks && item.HasChildren)
						{
							Icon image = item.Expanded ? openImage : closedImage;
							e.Graphics.DrawIcon(image, (itemTightIndent ? prevIndent + this.TreeControl.normalMinimalIndent / 2
								: prevIndent + 1) - image.Width / 2, yHalf - image.Height / 2);
						}
					}
					// Stops after the first row that ends below the clip rectangle.
					if (y > e.ClipRectangle.Bottom)
						break;
				}
			}
		}

		/// <summary>
		/// Paints only the rows in the clip rectangle: GetItemAt finds the first one and its row
		/// parity without visiting rows above, then rows follow through NextVisible. Indentation is
		/// carried from one row to the next by UpdateIndent, which also draws the vertical lines of
		/// ancestor levels that begin above the clip.
		/// </summary>
		private sealed class OptimalizedTreeControlPainter2 : AbstractPainter
		{
			private const int GlyphPart = 2;
			private const int GlyphClosedState = 1;
			private const int GlyphOpenedState = 2;

			public OptimalizedTreeControlPainter2(TreeControl treeControl)
				: base(treeControl)
			{
			}

			public override void OnPaint(PaintEventArgs e)
			{
				// Content offset of the clip top. For example, scrolled 100 pixels, with clip top
				// 30 and a 20-pixel header, this gives 110.
				int y = -this.TreeControl.AutoScrollPosition.Y + e.ClipRectangle.Top - this.TreeControl.AutoScrollClientRectangle.Top;

				// prepare columns
				int left = this.TreeControl.AutoScrollPosition.X;
				// right is the client x where the last column ends; the row backgrounds stop
				// there.
				int right = left + this.TreeControl.Columns.TotalColumnsWidth;

				// get indent below root
				int prevIndent = this.TreeControl.AutoScrollPosition.X + this.TreeControl.leftMargin;
				int currentIndent = prevIndent + this.TreeControl.rootIndent;
				TreeItem item = null;
				
				int orderOffset = 0;
				int itemTopIndex = 0;
				// Fills item with the row under y, orderOffset with its parity, and itemTopIndex
				// with that row's content top.
				this.GetItemAt(this.TreeControl.items, y, ref item, ref orderOffset, ref itemTopIndex);

				TreeItem prevItem = null;

				// display backgrounds, nonselected indent
				y = e.ClipRectangle.Top - (y - itemTopIndex);

				// y is now the client y of the first row's top, which may lie above the clip top
				// when the row is only partly exposed.
				TreeItem firstItem = item;
				int loopTopY = y;
				if (this.TreeControl.showGrid)
				{
					while (item != null)
					{
						int currentX = right;
						// Grid backgrounds are painted in a separate first pass over the same
						// rows, before any text, so later passes draw over them.
						e.Graphics.FillRectangle(this.TreeControl.BackBrushes[orderOffset][this.TreeControl.Columns.Count % 2],
								right, y, e.ClipRectangle.Right - right, item.ItemHeight);
						for (int k = this.TreeControl.Columns.Count - 1; k >= 0; k--)
						{
							TreeHeaderColumn column = this.TreeControl.Columns[k];
							int columnWidth = column.Width;
							int columnIndex = column.Index;
							currentX -= columnWidth;
							if (columnIndex < item.Cells.Count)
							{
								int cellLeft = left;
								try
								{
									item.Cells[columnIndex].PaintBackground(e.Graphics,
										this.TreeControl.BackBrushes[orderOffset][k % 2],
										new Rectangle(cellLeft, y, columnWidth - cellLeft + currentX, item.ItemHeight));
								}
#pragma warning disable 420 // ignore volatile
								catch(ThreadAbortException) { throw; }
								catch(ThreadInterruptedException) { throw; }
								catch(XThreadAbortException) { throw; }
#pragma warning restore 420
								catch(Exception exception) { Application.OnThreadException(exception); }
							}
						}
						y += item.ItemHeight;
						item = item.NextVisible;
						if (y > e.ClipRectangle.Bottom)
							break;
						// Parity is toggled only after the clip check, which matters only when the
						// loop ends.
						orderOffset = orderOffset > 0 ? 0 : 1;
					}
				}

				item = firstItem;
				y = loopTopY; // go from top of visible area to bottom

				// display lines of first level
				if (this.TreeControl.items.Count > 1 && this.TreeControl.showLines)
				{
					// The root line is drawn only with at least two root items, from the middle of
					// the first root row to the middle of the last one, clipped to the clip
					// bottom.
					int bottomIndent = this.TreeControl.AutoScrollClientRectangle.Top + this.TreeControl.items.ContentHeight + this.TreeControl.AutoScrollPosition.Y
						- this.TreeControl.items[this.TreeControl.items.Count - 1].ItemHeight / 2
						- this.TreeControl.items[this.TreeControl.items.Count - 1].ExpandedChildrenHeight;
					if (bottomIndent > e.ClipRectangle.Bottom)
						bottomIndent = e.ClipRectangle.Bottom;
					e.Graphics.DrawLine(this.TreeControl.linePen, prevIndent, this.TreeControl.AutoScrollClientRectangle.Top +
						this.TreeControl.AutoScrollPosition.Y + this.TreeControl.items[0].ItemHeight / 2 + 1,
						prevIndent, bottomIndent);
				}

				// A disabled control draws no selection, highlight or focus cue.
				bool enabled = TreeControl.Enabled;
				// iterate items which are in the clip rectangle
				while (item != null)
				{
					int itemHeight = item.ItemHeight;

					// UpdateIndent is given the previous painted row so it can move the indent up
					// or down by the levels crossed.
					int currentX = this.TreeControl.AutoScrollPosition.X;

					// calculate current indent for this item (may be switching ancestors)
					this.UpdateIndent(e, y, prevItem, item, ref currentIndent);

					if (this.TreeControl.selectedItems.Contains(item) && enabled)
					{
						// Every call into item or cell painting is guarded: thread aborts and
						// interrupts are rethrown, and any other exception goes to
						// Application.OnThreadException so the remaining rows still paint.
						try
						{
							item.PaintSelectionBackground(e.Graphics, new Rectangle(currentIndent, y, right - currentIndent, itemHeight), this.TreeControl);
						}
#pragma warning disable 420 // ignore volatile
						catch(ThreadAbortException) { throw; }
						catch(ThreadInterruptedException) { throw; }
						catch(XThreadAbortException) { throw; }
#pragma warning restore 420
						catch(Exception exception) { Application.OnThreadException(exception); }
					}
					else if (item == this.TreeControl.highlightedItem)
					{
						if (enabled)
						{
							try
							{
								item.PaintHighlightBackground(e.Graphics, new Rectangle(currentIndent, y, right - currentIndent, itemHeight), this.TreeControl);
							}
#pragma warning disable 420 // ignore volatile
							catch(ThreadAbortException) { throw; }
							catch(ThreadInterruptedException) { throw; }
							catch(XThreadAbortException) { throw; }
#pragma warning restore 420
							catch(Exception exception) { Application.OnThreadException(exception); }
						}
					}
					for (int k = 0; k < this.TreeControl.Columns.Count; k++)
					{
						TreeHeaderColumn column = this.TreeControl.Columns[k];
						int columnWidth = column.Width;
						int columnIndex = column.Index;
						if (columnIndex < item.Cells.Count)
						{
							int cellLeft = k == 0 ? currentIndent : currentX;
							try
							{
								item.Cells[columnIndex].InternalPaint(e, cellLeft, y, columnWidth - cellLeft + currentX, item.ItemHeight);
							}
#pragma warning disable 420 // ignore volatile
							catch(ThreadAbortException) { throw; }
							catch(ThreadInterruptedException) { throw; }
							catch(XThreadAbortException) { throw; }
#pragma warning restore 420
							catch(Exception exception) { Application.OnThreadException(exception); }
						}
						currentX += columnWidth;
					}
					if (item == this.TreeControl.focusedItem)
					{
						if (enabled)
						{
							try
							{
								item.PaintSelectionCue(e.Graphics, new Rectangle(currentIndent, y, right - currentIndent, itemHeight), this.TreeControl);
							}
#pragma warning disable 420 // ignore volatile
							catch(ThreadAbortException) { throw; }
							catch(ThreadInterruptedException) { throw; }
							catch(XThreadAbortException) { throw; }
#pragma warning restore 420
							catch(Exception exception) { Application.OnThreadException(exception); }
						}
					}

					// The parent's visual indent is subtracted from the row's indent to give the x
					// of the line that connects the row to its parent; root rows use rootIndent.
					int parentIndent = item.Parent == null ? this.TreeControl.rootIndent : TreeControl.GetVisualIndent(item.Parent, item.Parent.TightIndent);
					int itemPrevIndent = currentIndent - parentIndent;

					// draw lines
					int yHalf = y + item.ItemHeight / 2 + 1;
					// yHalf is one pixel below the row middle and is shared by the connector and
					// the expansion glyph.
					if (this.TreeControl.showLines && itemPrevIndent <= currentIndent - 3)
					{
						e.Graphics.DrawLine(this.TreeControl.linePen, itemPrevIndent, yHalf, currentIndent - 3, yHalf);
					}

					if (this.TreeControl.showExpansionMarks && item.HasChildren)
					{
						this.RenderExpandGlyph(item, y, e, itemPrevIndent, yHalf);
					}

					prevItem = item;
					y += itemHeight;
					item = item.NextVisible;

					// Stops after the first row reaching past the clip bottom.
					if (y > e.ClipRectangle.Bottom)
						break;
				}
			}

			private void RenderExpandGlyph(TreeItem item, int y, PaintEventArgs e, int prevIndent, int yHalf)
			{
				// When the control and the application use visual styles, a 12 by 12 themed tree
				// glyph is drawn in place of the icon; the theme handle is opened and disposed on
				// each call.
				if (this.TreeControl.VisualStyleEnabled && VisualStyles.IsAppThemed)
				{
					VisualStyles vsrend = VisualStyles.OpenTheme(this.TreeControl, "TREEVIEW");
					if (vsrend != null)
					{
						try
						{
							Point gpt = new Point((item.TightIndent ? prevIndent + this.TreeControl.normalMinimalIndent / 2 : prevIndent + 1) - 6, yHalf - 5);
							vsrend.DrawThemeBackground(e.Graphics, GlyphPart, item.Expanded ? GlyphOpenedState : GlyphClosedState, new Rectangle(gpt, new Size(12, 12)));
						}
						finally
						{
							vsrend.Dispose();
						}
						return;
					}
				}
				{
					// Without a theme, the embedded icon is centered at the same x the themed
					// glyph uses.
					Icon image = item.Expanded ? openImage : closedImage;
					Point gpt = new Point((item.TightIndent ? prevIndent + this.TreeControl.normalMinimalIndent / 2 : prevIndent + 1) - image.Width / 2, yHalf - image.Height / 2);
					e.Graphics.DrawIcon(image, gpt.X, gpt.Y);
				}
			}

			private void GetItemAt(TreeItem.TreeItemCollection items, int y, ref TreeItem item, ref int orderOffset, ref int currentY)
			{
				// A collection ending above y is skipped whole, adding its rows to the parity and
				// its height to currentY. When y lies below all content, item stays null and
				// nothing is painted.
				if (items.ContentHeight + currentY < y)
				{
					CountOrderOffset(items, ref orderOffset);
					currentY += items.ContentHeight;
					return;
				}
				for (int i = 0; i < items.Count; i++)
				{
					TreeItem current = items[i];
					if (y < currentY + current.ItemHeight)
					{
						item = current;
						return;
					}
					// Parity flips for every row passed on the way to y, including rows inside
					// expanded children.
					orderOffset = (orderOffset + 1) % 2;
					currentY += current.ItemHeight;
					if (current.Expanded)
					{
						if (y < currentY + current.Items.ContentHeight)
						{
							GetItemAt(current.Items, y, ref item, ref orderOffset, ref currentY);
							return;
						}
						CountOrderOffset(current.Items, ref orderOffset);
						currentY += current.Items.ContentHeight;
					}
				}
			}

			private void CountOrderOffset(TreeItem.TreeItemCollection items, ref int orderOffset)
			{
				// Flips parity once for each row of the collection, then recurses into expanded
				// rows. For example, 3 rows with one expanded over 2 children is 5 rows, so the
				// parity flips.
				orderOffset = (orderOffset + items.Count) % 2;
				for (int i = 0; i < items.Count; i++)
				{
					TreeItem current = items[i];
					if (current.Expanded)
					{
						CountOrderOffset(current.Items, ref orderOffset);
					}
				}
			}

			private void UpdateIndent(PaintEventArgs e, int y, TreeItem parent, TreeItem client, ref int currentIndent)
			{
				// The parent parameter holds the previously painted row; when it is null, the root
				// collection is the reference, so the first row builds its indent from the root
				// level.
				TreeItem.TreeItemCollection currentParent = this.TreeControl.items;
				if (parent != null)
					currentParent = parent.ParentItems;

				// Rows in the same collection keep the current indent.
				if (client.ParentItems != currentParent)
				{
					// predecessor
					TreeItem current = client;
					TreeItem.TreeItemCollection goal = currentParent;
					int descentCount = 0;

					// Counts the levels between the row and the previous row's collection;
					// reaching null means the row is not deeper than the previous one.
					while (current != null && current.ParentItems != goal)
					{
						current = current.Parent;
						descentCount++;
					}

					if (current != null) // client is descent of parent
					{
						// wentBranchPoints keeps one entry per level crossed: its indent, its
						// distance, and the item. It is filled from the deepest level backwards,
						// so index 0 is the outermost level.
						current = client;

						// knowing distance of this item to the goal
						object[,] wentBranchPoints = new object[descentCount, 3];

						// we will paint lines if desired
						{
							int yy = y;
							int toLeft = currentIndent;
							int increment = descentCount;
							// sy builds up across levels. After each level it is the distance from
							// the top of that level's sibling collection down to the client row's
							// top. For a third child whose earlier siblings are 20 pixels high
							// with no children, sy = -20 + 40 + 20 = 40.
							int sy = -current.ItemHeight;
							while (current != null && current.ParentItems != goal)
							{
								int cIndent = TreeControl.GetVisualIndent(current, !current.TightIndent);
								if (this.TreeControl.showLines)
								{
									wentBranchPoints[--increment, 0] = cIndent;

									// calculate indent from parent top
									int index = current.Index;
									for (int i = 0; i < index; i++)
									{
										sy += current.ParentItems[i].ItemHeight + current.ParentItems[i].ExpandedChildrenHeight;
									}
									sy += current.ItemHeight;

									wentBranchPoints[increment, 1] = sy;
									wentBranchPoints[increment, 2] = current;
								}
								// The indent grows by each ancestor level crossed, giving the
								// client row's own indent.
								currentIndent += cIndent; // increase indent by width of current
								current = current.Parent;
							}

							if (this.TreeControl.showLines)
						    {
						        increment = 0;
						        for (; increment < descentCount; increment++)
						        {
						            int indent = (int) wentBranchPoints[increment, 0];
						            current = (TreeItem) wentBranchPoints[increment, 2];
						            TreeItem last = current.ParentItems[current.ParentItems.Count - 1]; // put top of the line to center height of last item of current
						            sy = (int) wentBranchPoints[increment, 1];
						            int ey = yy;
						            // Each line starts where its level's collection starts (ey -
						            // sy) and ends at the middle of that level's last row, clamped
						            // to the clip bottom.
						            int newBottom = ey - sy + current.ParentItems.ContentHeight - last.ItemHeight / 2 - last.ExpandedChildrenHeight;
						            Rectangle clipRect = e.ClipRectangle;
						            if (clipRect.Bottom < newBottom)
						            {
						                newBottom = e.ClipRectangle.Bottom;
						            }
						            e.Graphics.DrawLine(this.TreeControl.linePen, toLeft, ey - sy, toLeft, newBottom);

						            // Lines are drawn from the outermost level inward, starting at
						            // the indent the previous row had.
						            toLeft += indent;
						        }
						    }
						}
					}
					else
					{
						// ancestor
						current = parent;
						// When the previous row is deeper, the indents of each level it climbs to
						// reach the client's collection are subtracted; if no such path exists,
						// the indent is left unchanged.
						goal = client.ParentItems;
						while (current != null && current.ParentItems != goal)
						{
							current = current.Parent;
						}
						if (current != null)
						{
							current = parent;
							while (current != null && current.ParentItems != goal)
							{
								currentIndent -= TreeControl.GetVisualIndent(current, !current.TightIndent);
								current = current.Parent;
							}
						}
					}
				}
			}

			/// <summary>
			/// Grid and row backgrounds are painted in OnPaint by this painter.
			/// </summary>
			public override void OnPaintBackgound(PaintEventArgs e)
			{
				// nothing here
			}
		}

		#region SelectionTreeItemCollection Code
		/// <summary>
		/// Ordered list of selected items in the order they were added, which also sets the order
		/// SelectedItem and Ctrl+C use; only members inside this assembly can change it.
		/// </summary>
		public sealed class SelectionTreeItemCollection : ICollection
		{
			private TreeControl treeControl;
			private List<TreeItem> items;

			public SelectionTreeItemCollection(TreeControl treeControl)
			{
				this.items = new List<TreeItem>();
				this.treeControl = treeControl;
			}

			public IEnumerator GetEnumerator()
			{
				return this.items.GetEnumerator();
			}

			public void CopyTo(Array array, int index)
			{
				((ICollection)this.items).CopyTo(array, index);
			}

			public TreeItem this[int index]
			{
				get { return items[index]; }
			}

			public int Count
			{
				get { return this.items.Count; }
			}

			public bool IsSynchronized
			{
				get { return false; }
			}

			public object SyncRoot
			{
				get { return this; }
			}

			/// <summary>
			/// Clearing repaints the whole control rather than each item.
			/// </summary>
			public void Clear()
			{
				this.items.Clear();
				this.treeControl.Invalidate();
			}

			internal int Add(TreeItem item)
			{
				// SelectionMode.None refuses with -1, and SelectionMode.One clears first. Adding
				// an item that is already present returns its existing index without adding a
				// duplicate.
				if (this.treeControl.selectionMode == SelectionMode.None)
					return -1; // no selection allowed
				if (this.treeControl.selectionMode == SelectionMode.One)
					Clear(); // removes current selection
				int index = this.items.IndexOf(item);
				if (index < 0)
				{
					index = this.items.Count;
					this.items.Add(item);
					item.Invalidate();
				}
				return index;
			}

			internal void Remove(TreeItem item)
			{
				// IndexOf returns -1 for an absent item, which the overload below ignores.
				this.RemoveAt(this.items.IndexOf(item), item);
			}

			internal void RemoveAt(int index)
			{
				// Out-of-range indices are ignored.
				if (index >= 0 && index < this.items.Count)
					this.RemoveAt(index, this.items[index]);
			}

			internal void RemoveAt(int index, TreeItem item)
			{
				if (index >= 0)
				{
					this.items.RemoveAt(index);
					item.Invalidate();
				}
			}

			public bool Contains(TreeItem item)
			{
				return this.items.Contains(item);
			}
		}
		#endregion

		#region ControlTreeItemCollection Code
		/// <summary>
		/// Root item collection; its null ParentItem marks its items as roots, and it passes list
		/// changes on to the control.
		/// </summary>
		protected class ControlTreeItemCollection : TreeItem.TreeItemCollection
		{
			private TreeControl parentControl;
			public ControlTreeItemCollection(TreeControl parentControl)
			{
				this.parentControl = parentControl;
			}

			protected internal override TreeControl ParentControl { get { return this.parentControl; } }

			protected internal override TreeItem ParentItem { get { return null; } }

			protected override void OnClear()
			{
				// Selection and focus are cleared before the root items are removed.
				this.parentControl.SetSelectedItem(null);
				base.OnClear();
			}

			protected override void OnRemoveComplete(int index, object value)
			{
				base.OnRemoveComplete(index, value);
				// When the focused root item is removed, focus moves to the item now at the same
				// index, or to the last one, or to null. For example, removing index 2 of 3
				// focuses index 1. Selection is not changed here.
				if (this.parentControl.FocusedItem == value)
					this.parentControl.FocusedItem = index < this.Count
						? this[index]
						: this.Count > 0
							? this[this.Count - 1]
							: null;
			}

			protected override void OnContentHeightChanged()
			{
				base.OnContentHeightChanged();
				// A change in content height updates the scroll range and repaints, unless an
				// update is in progress.
				this.parentControl.UpdateLockedActions();
			}

			protected override void OnItemsChanged(TreeItem parentItem)
			{
				base.OnItemsChanged(parentItem);
				// A change under a parent item repaints only that item's row; a change at root
				// level repaints the whole control.
				if (parentItem != null)
					parentControl.InvalidateItem(parentItem);
				else
					this.parentControl.Invalidate();
			}
		}
		#endregion
	}
}
