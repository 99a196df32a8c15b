/*
 * Shows glyphs in a scrollable grid and lets the user highlight, click, drag and reorder them. The
 * grid is held in `rows` as a list of `List<CellInfo>` indexed as `[y][x]`. Each cell's pixel
 * rectangle is worked out live from the grid size and the scroll position. Mouse moves and arrow
 * keys set `HighlightCell`, which drives the tooltip, the border and the cursor. In Selection mode
 * a press fires `CellClicked` and drags a clone through an external `SimpleDragDropController`. In
 * Reorder mode `StartDragDrop` feeds the control's own `DragDropEngine`; the nested engine class
 * tracks move state during the drag, and `DragDropFinishedFunc` writes the swapped or copied
 * glyphs back. `OnPaint` draws only the visible cells, or everything into `bitmapCache`, which is
 * discarded whenever fonts, colours, grid size or settings change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.Editor;
using BorderStyle = MELMEREN.Windows.Forms.BorderStyle;

using MELMEREN.CSharpParser;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor
{
	public partial class GlyphTableControl : MELMEREN.Windows.Forms.UserControl, IDragDropControl
	{
		/// <summary>
		/// Used by `HighlightCellChanged` and `CellChanged`; the `CellInfo` in the arguments is the
		/// new cell and may be null when the highlight is cleared.
		/// </summary>
		public delegate void CellChangedHandler(object sender, CellChangedArgs e);

		/// <summary>
		/// Answers whether a cell may be dragged or given the hand cursor in Reorder mode; with no
		/// delegate set, `IsCellMoveable` treats every cell as moveable.
		/// </summary>
		public delegate bool TestIfCellIsMoveableDelegate(CellInfo cellInfo);

		#region Subclasses

		/// <summary>
		/// Carries the cell an event refers to; `HighlightCell` passes its new value here, which
		/// can be null.
		/// </summary>
		public class CellChangedArgs : EventArgs
		{
			private CellInfo info;
			public CellChangedArgs(CellInfo info)
			{
				this.info = info;
			}
			public CellInfo CellInfo
			{
				get { return info;}
			}
		}

		/// <summary>
		/// Hooks the drag events of this control's `DragDropEngine`. During a reorder drag it keeps
		/// `DragCellTarget` following the highlighted cell and records whether the current effect
		/// is a move, which `OnPaint` reads. It also keeps the drag source aside while the cursor
		/// is outside the control.
		/// </summary>
		public class GlyphTableDragDropClassEngine : AbstractDragDropClassEngine
		{
			/// <summary>
			/// Format key under which `StartDragDrop` and `ReorderDoDragDrop` pack a
			/// `GlyphExchange` and under which `DragDropFinishedFunc` and `OnDragDrop` read it
			/// back.
			/// </summary>
			public const string DataFormatNameConst = "Baltie4GlyphTableInternalExchange_1.1";

			/// <summary>
			/// True while the last drag-over effect was Move. `OnPaint` then draws the source cell
			/// as it would look after the swap.
			/// </summary>
			private bool inMoveState = false;
			/// <summary>
			/// `DragCell` as it was when the drag started. `OnDragLeave` swaps `DragCell` for a
			/// glyph-less placeholder, and `OnDragEnter` restores it from here.
			/// </summary>
			private CellInfo startInfo;

			/// <summary>
			/// Turns on the graphic cursors and installs a keyboard controller, so arrow keys move
			/// the pointer by whole cells while a drag runs over this control.
			/// </summary>
			public GlyphTableDragDropClassEngine(GlyphTableControl editor) : base(editor)
			{
				CursorManager.UseGraphicCancelCursor = true;
				CursorManager.UseGraphicPlusCancelCursor = true;
				CursorManager.UseGraphicHoldCursor = true;
				CursorManager.UseGraphicPlusCursor = true;
				DragDropControl.DragDropEngine.KeyboardController = new GlyphTableControlKeyboardController(editor, DragDropControl.DragDropEngine);
			}

			public override string DataFormatName
			{	get {return DataFormatNameConst;} }

			public GlyphTableControl GlyphTableControl
			{	get {return (GlyphTableControl)DragDropControl;} }

			internal bool InMoveState
			{
				get { return inMoveState; }
			}

			protected override void OnDragStarted(object sender, EventArgs e)
			{
				base.OnDragStarted (sender, e);
				this.startInfo = this.GlyphTableControl.DragCell;
			}

			/// <summary>
			/// `startInfo` is dropped so a later drag cannot restore a stale source.
			/// </summary>
			protected override void OnDragFinished(object sender, DragDropFinishedArgs e)
			{
				base.OnDragFinished (sender, e);
				this.startInfo = null;
				Point pos = Cursor.Position;
				pos = this.GlyphTableControl.PointToClient(pos);
				// No real mouse event arrives when a drag ends, so a synthetic move at the current
				// pointer position refreshes the highlight and the cursor.
				this.GlyphTableControl.GlyphTableControl_MouseMove(this.GlyphTableControl, new MouseEventArgs(Control.MouseButtons, 0, pos.X, pos.Y, 0));
			}

			protected override void OnDragOver(object sender, DragEventArgs e)
			{
				base.OnDragOver (sender, e);
				Point pos = this.GlyphTableControl.PointToClient(new Point(e.X, e.Y));
				this.GlyphTableControl.MakeHighlightCell(pos.X, pos.Y);
				// With no allowed effect only the highlight follows the pointer; `DragCellTarget`
				// and `inMoveState` keep their previous values.
				if (e.Effect == DragDropEffects.None)
					return;

				// A copy leaves the source unchanged, so the move preview in `OnPaint` is turned
				// off. The target only follows the highlight when this control started the drag
				// (`DragCell` set).
				if (e.Effect == DragDropEffects.Copy)
				{
					if (this.GlyphTableControl.DragCell != null)
						this.GlyphTableControl.DragCellTarget =
							this.GlyphTableControl.HighlightCell;
					inMoveState = false;
					return;
				}

				// A move turns the preview on, so the source cell is painted with the glyph it
				// will receive.
				if (e.Effect == DragDropEffects.Move)
				{
					if (this.GlyphTableControl.DragCell != null)
						this.GlyphTableControl.DragCellTarget =
							this.GlyphTableControl.HighlightCell;
					inMoveState = true;
				}
			}

			/// <summary>
			/// When data in this control's format is present but cannot be turned back into a
			/// `GlyphExchange`, the drop effect is set to None. Any exception goes to `ReportError`
			/// instead of leaving the handler.
			/// </summary>
			protected override void OnDragDrop(object sender, DragEventArgs e)
			{
				try
				{
					if (e.Data.GetDataPresent(DataFormatName))
					{
						GlyphExchange exchange = GlyphExchange.FromDataObject(e.Data, DataFormatName);
						if (exchange == null)
						{
							e.Effect = DragDropEffects.None;
							return;
						}
					}
				}
				catch (Exception ex)
				{
					ReportError(ex);
				}
			}

			protected override void OnDragLeave(object sender, EventArgs e)
			{
				this.GlyphTableControl.HighlightCell = null;
				this.GlyphTableControl.DragCellTarget = null;
				// The source is replaced by a glyph-less cell at the same position. If the drop
				// lands elsewhere, `DragDropFinishedFunc` then has no glyph to write into a
				// target, while a Move still overwrites the source cell.
				if (this.GlyphTableControl.DragCell != null)
					this.GlyphTableControl.DragCell = new CellInfo(this.GlyphTableControl, null, this.GlyphTableControl.DragCell.X, this.GlyphTableControl.DragCell.Y);
				base.OnDragLeave (sender, e);
			}

			/// <summary>
			/// Clears any stale highlight and puts back the real source saved in `OnDragStarted`,
			/// undoing the placeholder from `OnDragLeave`.
			/// </summary>
			protected override void OnDragEnter(object sender, DragEventArgs e)
			{
				this.GlyphTableControl.HighlightCell = null;
				this.GlyphTableControl.DragCell = this.startInfo;
				base.OnDragEnter (sender, e);
			}
		}

		/// <summary>
		/// During a drag whose target is this control, arrow keys move the mouse pointer by one
		/// grid step as long as it stays inside the control's screen rectangle. V pastes a clone of
		/// the dragged glyph into the cell under the pointer.
		/// </summary>
		internal class GlyphTableControlKeyboardController : DragDropEngine.DefaultKeyboardController
		{
			private GlyphTableControl editor;
			public GlyphTableControlKeyboardController(
				GlyphTableControl editor, MELMEREN.Windows.Forms.DragDropEngine engine) : base(engine)
			{
				this.editor = editor;
			}

			public override void  OnKeyDown(System.Windows.Forms.KeyEventArgs e, ref bool escapePressed, ref bool continueLoop)
			{
				// Other drag targets get only the default keyboard handling.
				if (this.dragDropEngine.TargetControl == this.editor)
				{
					if (!e.Handled)
					{
						Rectangle rect = editor.ClientRectangle;
						rect = editor.RectangleToScreen(rect);
						switch (e.KeyData)
						{
							case Keys.Left:
								// Example: with a grid width of 40, `rect.X` = 50 and the pointer
								// at X = 100, 50 < 60 holds, so the pointer moves to 60. At X = 80
								// the check 50 < 40 fails and the pointer stays.
								if (rect.X < Cursor.Position.X - editor.EditorGridWidth)
								{
									Cursor.Position = new Point(Cursor.Position.X -
																editor.EditorGridWidth,
																Cursor.Position.Y);
									e.Handled = true;
								}
								break;
							case Keys.Right:
								if (rect.Right > Cursor.Position.X + editor.EditorGridWidth)
								{
									Cursor.Position = new Point(Cursor.Position.X +
																editor.EditorGridWidth,
																Cursor.Position.Y);
									e.Handled = true;
								}
								break;
							case Keys.Up:
								if (rect.Y < Cursor.Position.Y - editor.EditorGridHeight)
								{
									Cursor.Position = new Point(Cursor.Position.X,
																Cursor.Position.Y -
																editor.EditorGridHeight);
									e.Handled = true;
								}
								break;
							case Keys.Down:
								if (rect.Bottom > Cursor.Position.Y + editor.EditorGridHeight)
								{
									Cursor.Position = new Point(Cursor.Position.X,
																Cursor.Position.Y +
																editor.EditorGridHeight);
									e.Handled = true;
								}
								break;
							case Keys.V:
								Point pos = Cursor.Position;
								pos = editor.PointToClient(pos);
								// The cell lookup uses the pointer position in client coordinates.
								// The `X`/`Y` ≥ 0 test also rejects any `CellInfo` built with -1
								// coordinates.
								CellInfo info = editor.GetCellInfo(pos.X, pos.Y);
								if (info != null && info.X >= 0 && info.Y >= 0 &&
									editor.DragCell != null && editor.DragCell.Glyph != null)
								{
									editor.SetGlyphAt(editor.DragCell.Glyph.Clone(), info.X, info.Y);
								}
								// V is consumed even when nothing was pasted, so the key never
								// reaches the default controller's own handling.
								e.Handled = true;
								break;
						}
					}
				}
				// The base controller always runs, so it still sets `escapePressed` and
				// `continueLoop` after the keys above are handled.
				base.OnKeyDown (e, ref escapePressed, ref continueLoop);
			}
		}

		/// <summary>
		/// One slot of the grid: its glyph (null for an empty slot), its column `x` and row `y`,
		/// and the owning control. Coordinates of -1 mark a cell that stands for a glyph not placed
		/// in the grid.
		/// </summary>
		public class CellInfo
		{
			#region Attributes

			private Glyph glyph;
			private int x;
			private int y;
			private GlyphTableControl control;

			#endregion

			#region Properties

			public Glyph Glyph
			{
				get { return glyph;}
			}
			#endregion

			#region Methods

			public void MakeHighlight()
			{
				control.HighlightCell = this;
			}

			/// <summary>
			/// Inset alignment keeps the 2-pixel lime border inside `Bounds`, so it does not draw
			/// over neighbouring cells.
			/// </summary>
			public void DrawBorder(Graphics g)
			{
				using (Pen pen = new Pen(Color.Lime, 2))
				{
					pen.Alignment = PenAlignment.Inset;
					g.DrawRectangle(pen, this.Bounds);
				}
			}

			/// <summary>
			/// Repaints only this cell's rectangle.
			/// </summary>
			public void Invalidate()
			{
				control.Invalidate(this.Bounds);
			}

			#endregion

			/// <summary>
			/// The position is computed on each call from the current scroll offset, so a stored
			/// `CellInfo` stays correct after scrolling. Example: grid 40×29, cell (2, 3),
			/// `AutoScrollPosition` (0, -58) gives the rectangle (80, 29, 40, 29).
			/// </summary>
			public Rectangle Bounds
			{
				get
				{
					Point pos = control.AutoScrollPosition;
					return new Rectangle(pos.X + x * control.EditorGridWidth,
						control.AutoScrollPosition.Y + y * control.EditorGridHeight,
						control.EditorGridWidth,
						control.EditorGridHeight);
				}
			}

			public int X
			{
				get { return x; }
			}

			public int Y
			{
				get { return y; }
			}

			#region Internals

			/// <summary>
			/// Any glyph placed in a cell is put into design mode. A null glyph is allowed and
			/// yields an empty cell.
			/// </summary>
			internal CellInfo(GlyphTableControl control, Glyph glyph, int x, int y)
			{
				this.control = control;
				this.glyph = glyph;

				if (glyph != null)
					this.glyph.DesignMode = true;
				this.x = x;
				this.y = y;
			}

			#endregion
		}

		#endregion

		#region Attributes

		/// <summary>
		/// Created in the constructor. Its `DataFormatName` labels all exchange data, and `OnPaint`
		/// reads its `InMoveState`.
		/// </summary>
		protected GlyphTableDragDropClassEngine engine;
		/// <summary>
		/// Change this through `Mode` so that `AllowDrop` is kept in step with it.
		/// </summary>
		private EditMode mode = EditMode.Selection;

		#region Public attributes

		private bool autoSize = true;

		#endregion

		#region Protected attributes

		protected enum EditMode {Selection, Reorder}
		#endregion

		#region Private attributes

		private IContainer components;
		/// <summary>
		/// One `List&lt;CellInfo&gt;` per row, indexed `rows[y][x]`. A row can hold fewer cells
		/// than `GlyphsPerLine`.
		/// </summary>
		private ArrayList rows;
		private MELMEREN.Windows.Forms.ToolTip toolTip;
		/// <summary>
		/// External controller used for Selection-mode drags and F6 example search; while it is
		/// null, both do nothing.
		/// </summary>
		private SimpleDragDropController ddEngine = null;
		/// <summary>
		/// -1 sizes the control by `rows.Count`. A value of 0 or more fixes the row count used for
		/// sizing, caps the painted rows and limits where the highlight border is drawn.
		/// </summary>
		private int maxRowCount = -1;
		private MouseEventHandler cellClicked;
		private bool focusable = true;
		private bool popupFakeUnionGlyphs = true;
		/// <summary>
		/// Image of the whole table, reused by `OnPaint` while `BitmapCaching` is on. Every change
		/// that alters appearance disposes it and sets it to null, so the next paint rebuilds it.
		/// </summary>
		protected Bitmap bitmapCache = null;
		private bool bitmapCaching = false;
		/// <summary>
		/// Cell size in pixels. It is used for hit-testing, painting, scroll steps and sizing.
		/// </summary>
		private int gridWidth = 40;
		private int gridHeight = 29;
		private int glyphsPerLine;
		private bool cellHighlighting = true;
		private bool showTooltip = true;
		private DragDropEngine dragDropEngine;
		private CellInfo highlightCell;
		private event CellChangedHandler cellChanged;
		private event CellChangedHandler highlightCellChanged;
		private bool dragDropGroups = true;
		private bool autoDragDrop = true;
		/// <summary>
		/// `Color.Empty` keeps each glyph's own background; any other colour is swapped in only
		/// while that glyph paints.
		/// </summary>
		private Color glyphBackground = Color.Empty;
		/// <summary>
		/// Fills the area behind glyphs whose `BackColor` is `Transparent`; `Color.Empty` falls
		/// back to the control's `BackColor`.
		/// </summary>
		private Color transparentGlyphBackground = Color.Black;
		/// <summary>
		/// Glyph under the pointer at the last mouse-down, or null over an empty slot or outside
		/// the grid.
		/// </summary>
		private Glyph glyphClicked = null;
		private TestIfCellIsMoveableDelegate testIfCellIsMoveable = null;
		/// <summary>
		/// Cell under the pointer at the last context-menu request; `ContextCell` prefers it over
		/// the highlight.
		/// </summary>
		private CellInfo rightMouseUpCell = null;
		private Point contextMenuPosition;
		private bool navigateToHelp = true;
		private bool ignoreRButton = false;

		/// <summary>
		/// When set, a move leaves a clone of this glyph in the source cell instead of the target's
		/// glyph, and `OnPaint` previews it there during the move.
		/// </summary>
		private Glyph moveSubstitutionGlyph;

		protected CellInfo dragCellTarget = null;
		#endregion

		#region Protected attributes

		/// <summary>
		/// Source cell of the current reorder drag; null when no drag is running.
		/// </summary>
		protected CellInfo dragCell = null;
		private bool onlyDefaultCursor = false;
		#endregion
		#endregion

		#region Properties

		/// <summary>
		/// `AllowDrop` is reassigned on every set, even when the mode is unchanged, so only Reorder
		/// mode accepts drops.
		/// </summary>
		protected EditMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				if (value != mode)
				{
					mode = value;
				}
				if (mode == EditMode.Reorder)
					this.AllowDrop = true;
				else this.AllowDrop = false;
			}
		}

		public event MouseEventHandler CellClicked
		{
			add
			{
				cellClicked += value;
			}
			remove
			{
				cellClicked -= value;
			}
		}

		Rectangle IDragDropControl.DragDropClientRectangle
		{
			get { return this.ClientRectangle; }
		}

		[Category("Appearance")]
		[DefaultValue(true)]
		public bool AutoSize
		{
			get
			{
				return autoSize;
			}
			set
			{
				autoSize = value;
			}
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowBorder
		{
			get
			{
				return BorderStyle == BorderStyle.FixedSingle;
			}
			// Turning the border off also sets `BorderColor` to `BackColor`.
			set
			{
				if ((BorderStyle == BorderStyle.FixedSingle) != value)
				{
					if (value)
						BorderStyle = BorderStyle.FixedSingle;
					else
					{
						BorderStyle = BorderStyle.None;
						BorderColor = BackColor;
					}
				}
			}
		}

		[Browsable(false)]
		public ArrayList Rows
		{
			get { return rows; }
		}

		public bool ReorderMode
		{
			get { return Mode == EditMode.Reorder; }
			set
			{
				if (value)
					Mode = EditMode.Reorder;
				else Mode = EditMode.Selection;
			}
		}

		[DefaultValue(true)]
		[Category("Appearance")]
		public bool PopupFakeUnionGlyphs
		{
			get
			{
				return popupFakeUnionGlyphs;
			}
			set
			{
				if (popupFakeUnionGlyphs != value)
				{
					popupFakeUnionGlyphs = value;
					if (value == false && bitmapCache != null)
					{
						bitmapCache.Dispose();
						bitmapCache = null;
					}
				}
			}
		}

		[DefaultValue(-1)]
		[Category("Appearance")]
		public int MaxRowCount
		{
			get
			{
				return maxRowCount;
			}
			// Resizes only when `AutoSize` is on. Example: `glyphsPerLine` 10, grid 40×29,
			// `BorderWidth` 2, `MaxRowCount` 3 gives `Size` 404×91 and `AutoScrollMaximum` 399×86.
			// A negative value uses `rows.Count` instead.
			set
			{
				if (maxRowCount != value)
				{
					maxRowCount = value;
					int m = 0;
					if (maxRowCount < 0)
					{
						if (rows != null)
						{
							m = rows.Count;
						}
					}
					else
					{
						m = maxRowCount;
					}
					if (autoSize)
					{
						this.SuspendLayout();
						this.Size = new Size(glyphsPerLine * EditorGridWidth + BorderWidth * 2, m * EditorGridHeight + BorderWidth * 2);
						this.AutoScrollMaximum = new Size(glyphsPerLine * EditorGridWidth - 1, m * EditorGridHeight - 1);
						this.ResumeLayout();
					}
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(true)]
		public bool Focusable
		{
			get
			{
				return focusable;
			}
			set
			{
				if (focusable != value)
				{
					focusable = value;
					SetStyle(ControlStyles.Selectable, value);
				}
			}
		}		

		/// <summary>
		/// Turning caching off frees the cached image at once.
		/// </summary>
		public bool BitmapCaching
		{
			get
			{
				return bitmapCaching;
			}
			set
			{
				if (bitmapCaching != value)
				{
					bitmapCaching = value;
					if (value == false && bitmapCache != null)
					{
						bitmapCache.Dispose();
						bitmapCache = null;
					}
				}
			}
		}
		/// <summary>
		/// Recomputes size and scroll range from `GlyphsPerLine`, the grid size and the row count,
		/// using `MaxRowCount` when it is 0 or more. Unlike the `MaxRowCount` setter, it updates
		/// the scroll range even when `AutoSize` is off, and then repaints.
		/// </summary>
		private void UpdateSize()
		{
			int m = rows == null ? 0 : rows.Count;
			if (maxRowCount >= 0)
			{
				m = maxRowCount;
			}
			this.SuspendLayout();
			if (autoSize)
				this.Size = new Size(glyphsPerLine * EditorGridWidth + BorderWidth * 2, m * EditorGridHeight + BorderWidth * 2);
			this.AutoScrollMaximum = new Size(glyphsPerLine * EditorGridWidth - 1, m * EditorGridHeight - 1);
			this.ResumeLayout();
			this.Invalidate();
		}

		[Browsable(false)]
		public int GlyphsPerLine
		{
			get { return glyphsPerLine; }
		}

		/// <summary>
		/// A new width changes layout and glyph metrics, so the control resizes and
		/// `RefreshContent` drops the cache and reapplies the font.
		/// </summary>
		public int EditorGridWidth
		{
			get { return gridWidth; }
			set
			{
				if (value != gridWidth)
				{
					gridWidth = value;
					UpdateSize();
					RefreshContent();
				}
			}
		}

		public int EditorGridHeight
		{
			get { return gridHeight; }
			set
			{
				if (value != gridHeight)
				{
					gridHeight = value;
					UpdateSize();
					RefreshContent();
				}
			}
		}

		/// <summary>
		/// Rebuilds the table with no glyphs while keeping the current `GlyphsPerLine`.
		/// </summary>
		public void ClearCommands()
		{
			this.InitializeCells((Glyph[])null, GlyphsPerLine);
		}

		/// <summary>
		/// Counts only cells that hold a glyph. `Commands` returns one entry per cell including
		/// empty ones, so for a row [A, empty, B] the count is 2 but `Commands` is [A, null, B].
		/// </summary>
		public int CommandsCount
		{
			get
			{
				int cnt = 0;
				for (int i = 0; i < rows.Count; i++)
				{
					foreach(CellInfo item in (List<CellInfo>)rows[i])
					{
						if (item != null && item.Glyph != null)
							cnt ++;
					}
				}
				return cnt;
			}
		}

		public IconCommand[] Commands
		{
			get
			{
				List<IconCommand> list = new List<IconCommand>();
				for (int i = 0; i < rows.Count; i++)
				{
					foreach(CellInfo item in (List<CellInfo>)rows[i])
					{
						if (item != null && item.Glyph != null)
							list.Add(item.Glyph.IconCommand);
						else list.Add(null);
					}
				}
				return list.ToArray();
			}
		}

		/// <summary>
		/// Scrolling moves by whole cells, which fits the grid snapping in
		/// `OnAutoScrollPositionChanged`.
		/// </summary>
		protected override int ScrollStepVert
		{
			get
			{
				return EditorGridHeight;
			}
		}

		protected override int ScrollStepHorz
		{
			get
			{
				return EditorGridWidth;
			}
		}

		/// <summary>
		/// Appends after the last cell of the last row, or at column 0 of a new row when that row
		/// is full. Example: with `GlyphsPerLine` 4 and last row 2 holding 3 cells, the glyph goes
		/// to (3, 2); with 4 cells it goes to (0, 3). Expects at least one row, since row index -1
		/// throws.
		/// </summary>
		public void AddGlyph(Glyph glyph)
		{
			int y = rows.Count - 1;
			int x = 0;
			if (((List<CellInfo>)rows[y]).Count >= GlyphsPerLine)
				y ++;
			else x = ((List<CellInfo>)rows[y]).Count;
			SetGlyphAt(glyph, x, y);
			
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets up a double-buffered, user-painted control. It creates its own drag engine with
		/// right-button drags enabled and the nested engine that listens to it.
		/// </summary>
		public GlyphTableControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			VisualStyleEnabled = false;
			BackColor = SystemColors.Control;
			BorderStyle = BorderStyle.Sunken;
			BorderColor = BackColor;
			
			rows = new ArrayList();
			IsMouseWheelEnhancedScrollingEnabled = true;
			// The settings object outlives this control, so `Dispose` removes this same handler
			// again.
			PersistantBaltieEditorControlSettings.DefaultPersistantSettings.Changed += new EventHandler(DefaultPersistantSettings_Changed);
			dragDropEngine = new DragDropEngine(this);
			dragDropEngine.AllowRightMouseButtonDragDrop = true;
			engine = new GlyphTableDragDropClassEngine(this);
		}

		protected override void OnResize(EventArgs e)
		{
			UpdateSize();
			base.OnResize (e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateSize();
			base.OnSizeChanged (e);
		}

		/// <summary>
		/// Converts commands to glyphs through `GlyphFactory`. Null commands stay null slots, and a
		/// null array is passed on as null.
		/// </summary>
		public void InitializeCells(IconCommand[] commands, int glyphsPerLine)
		{
			Glyph[] glyphs = null;
			if (commands != null)
			{
				glyphs = new Glyph[commands.Length];
				for (int i = 0; i < commands.Length; i++)
				{
					if (commands[i] != null)
						glyphs[i] = GlyphFactory.CreateInstance(commands[i]);
				}
			}
			InitializeCells(glyphs, glyphsPerLine);
		}

		public void InitializeCells(Glyph[] glyphs)
		{
			InitializeCells(glyphs, GlyphsPerLine);
		}

		public void InitializeCells(IconCommand[] commands)
		{
			InitializeCells(commands, GlyphsPerLine);
		}

		/// <summary>
		/// Moves the highlight by whole cells from the current one, or from (0, 0) when nothing is
		/// highlighted. It also puts the mouse pointer at the new cell's centre, so the next
		/// `MouseMove` keeps the same highlight. A target outside the existing cells is ignored.
		/// </summary>
		private void MoveFocusDelta(int deltaX, int deltaY)
		{
			Point pos = new Point(0, 0);
			if (highlightCell != null)
				pos = new Point(highlightCell.X, highlightCell.Y);
			pos.X += deltaX;
			pos.Y += deltaY;
			CellInfo info = GetCellInfoAtCoordinate(pos.X, pos.Y);
			if (info != null)
			{
				HighlightCell = info;
				Point screenPos = this.PointToScreen(HighlightCell.Bounds.Location);
				screenPos.X += HighlightCell.Bounds.Width / 2;
				screenPos.Y += HighlightCell.Bounds.Height / 2;
				Cursor.Position = screenPos;
			}
		}

		/// <summary>
		/// Frees the bitmap cache through `BitmapCaching`, empties the grid and unsubscribes from
		/// the shared settings before the base dispose.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				BitmapCaching = false;
				if (components != null)
				{
					components.Dispose();
				}
				this.InitializeCells((Glyph[])null, 0);
				PersistantBaltieEditorControlSettings.DefaultPersistantSettings.Changed -= new EventHandler(DefaultPersistantSettings_Changed);
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Snaps the new scroll offset down to a whole cell unless the page already reaches the
		/// end, so the last row and column can still be scrolled fully into view. Example: cell
		/// height 29, `NewValue.Y` 70, page height 100, maximum 400: 170 &lt; 400, so Y becomes 70
		/// - 12 = 58.
		/// </summary>
		protected override void OnAutoScrollPositionChanged(MELMEREN.Windows.Forms.AutoScrollEventArgs e)
		{
			Point pos = e.NewValue;
			if (pos.Y + AutoScrollPage.Height < AutoScrollMaximum.Height)
			{
				e.NewValue = new Point(e.NewValue.X, e.NewValue.Y - (e.NewValue.Y % EditorGridHeight));
			}
			pos = e.NewValue;
			if (pos.X + AutoScrollPage.Width < AutoScrollMaximum.Width)
			{
				e.NewValue = new Point(e.NewValue.X - (e.NewValue.X % EditorGridWidth), e.NewValue.Y);
			}
			base.OnAutoScrollPositionChanged (e);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new MELMEREN.Windows.Forms.ToolTip(this.components, ToolTipType.Balloon);
			this.toolTip.TrackingPosition = new Point(0, 0);
			// 
			// GlyphTableControl
			// 
			this.Name = "GlyphTableControl";
			this.Size = new System.Drawing.Size(616, 256);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GlyphTableControl_MouseUp);
			this.MouseEnter += new System.EventHandler(this.GlyphTableControl_MouseEnter);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GlyphTableControl_MouseMove);
			this.MouseLeave += new System.EventHandler(this.GlyphTableControl_MouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GlyphTableControl_MouseDown);

		}
		#endregion

		[DefaultValue(true)]
		public bool CellHighlighting
		{
			get { return cellHighlighting; }
			set
			{
				if (cellHighlighting != value)
				{
					cellHighlighting = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Invalidates the old cell, then `UpdateTooltip`, which (while `ShowTooltip` is on)
		/// invalidates the new cell and sets its tip. Finally it raises `HighlightCellChanged` with
		/// the new value, which may be null.
		/// </summary>
		[Browsable(false)]
		public CellInfo HighlightCell
		{
			get { return highlightCell; }
			set
			{
				if (highlightCell != value)
				{
					if (highlightCell != null)
						this.Invalidate(highlightCell.Bounds);
					highlightCell = value;
					UpdateTooltip();
					if (highlightCellChanged != null)
						highlightCellChanged(this, new CellChangedArgs(value));
				}
			}
		}

		public event CellChangedHandler CellChanged
		{
			add { cellChanged += value; }
			remove { cellChanged -= value; }
		}

		public event CellChangedHandler HighlightCellChanged
		{
			add { highlightCellChanged += value; }
			remove { highlightCellChanged -= value; }
		}

		[DefaultValue(true)]
		public bool ShowTooltip
		{
			get { return showTooltip; }
			set
			{
				showTooltip = value;
			}
		}

		/// <summary>
		/// The tip is reset to empty first, so moving onto an empty cell shows none. A
		/// `FakeUnionGlyph` also supplies an image shown under its tip.
		/// </summary>
		public void UpdateTooltip()
		{
			if (showTooltip)
			{
				toolTip.SetToolTip(this, string.Empty);
				if (HighlightCell != null)
				{
					this.Invalidate(HighlightCell.Bounds);
					Glyph glyph = HighlightCell.Glyph;
					if (glyph != null)
					{
						if (glyph is FakeUnionGlyph)
						{
							toolTip.ImageUnderTooltip = ((FakeUnionGlyph)glyph).GetImageUnderTooltip();
						}
						toolTip.SetToolTip(this, glyph.ToolTip);
					}
				}
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			RefreshContent();
		}

		/// <summary>
		/// F6 searches for examples of the highlighted command. Arrow keys move the highlight.
		/// Return, Space, V and X start a move drag in Reorder mode or act as a click in Selection
		/// mode. C starts a copy-only drag in Reorder mode.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			if (!e.Handled)
			{
				switch (e.KeyData)
				{
					// F6 is marked handled even when no search can run.
					case Keys.F6: // help
						if (navigateToHelp && this.HighlightCell != null && this.HighlightCell.Glyph != null && this.SimpleDragDropController != null)
						{
							new SearchExamplesEngine(this.SimpleDragDropController.Control.ClipboardEngine).SearchFor(this.HighlightCell.Glyph.IconCommand, this);
						}
						e.Handled = true;
						return;
					case Keys.Left:
						MoveFocusDelta(-1, 0);
						e.Handled = true;
						break;
					case Keys.Up:
						MoveFocusDelta(0, -1);
						e.Handled = true;
						break;
					case Keys.Right:
						MoveFocusDelta(1, 0);
						e.Handled = true;
						break;
					case Keys.Down:
						MoveFocusDelta(0, 1);
						e.Handled = true;
						break;
					case Keys.Return:
					case Keys.Space: // start drag
					case Keys.V:
					case Keys.X:
						if (mode == EditMode.Reorder)
						{
							e.Handled = true;
							StartDragDrop(false);
						}
						else
						{
							if (HighlightCell != null && cellClicked != null)
							{
								// The synthetic click has coordinates (0, 0), so handlers must
								// read `HighlightCell` rather than `e.X`/`e.Y`.
								cellClicked(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
								e.Handled = true;
							}
						}
						break;
					case Keys.C:
						if (mode == EditMode.Reorder)
						{
							e.Handled = true;
							StartDragDrop(true);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Arrows, Return and Space are claimed as input keys so they reach `OnKeyDown` instead of
		/// moving focus between controls.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.Return:
				case Keys.Space:
					return true;
				default:
					return base.IsInputKey (keyData);
			}
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged (e);
			RefreshContent();
		}

		/// <summary>
		/// Takes pixel coordinates; null outside the grid or over an empty slot.
		/// </summary>
		public Glyph GetGlyphAt(int x, int y)
		{
			CellInfo i = GetCellInfo(x, y);
			if (i == null)
			{
				return null;
			}
			return i.Glyph;
		}

		public Glyph GlyphClicked
		{
			get { return glyphClicked; }
			set { glyphClicked = value; }
		}

		/// <summary>
		/// Takes grid coordinates. It returns null for negative values, rows past the end and
		/// columns past that row's length.
		/// </summary>
		public CellInfo GetCellInfoAtCoordinate(int x, int y)
		{
			CellInfo info;
			if (y >= 0 && y < rows.Count && x >= 0)
			{
				List<CellInfo> row = (List<CellInfo>)rows[y];
				if (x < row.Count)
					info = row[x];
				else
					info = null;
			}
			else
				info = null;
			return info;
		}

		/// <summary>
		/// Converts a client pixel position to grid coordinates, compensating for scrolling.
		/// `Math.Floor` maps points left of or above the grid to -1 rather than 0. Example: -10 /
		/// 40 = -0.25 floors to -1, which is then rejected.
		/// </summary>
		public CellInfo GetCellInfo(int x, int y)
		{
			// Guards against dividing by a zero cell size.
			if (EditorGridWidth == 0 || EditorGridHeight == 0)
			{
				return null;
			}
			x = (int)Math.Floor((x - AutoScrollPosition.X) / (double)EditorGridWidth);
			y = (int)Math.Floor((y - AutoScrollPosition.Y) / (double)EditorGridHeight);
			return GetCellInfoAtCoordinate(x, y);
		}

		public void MakeHighlightCell(int x, int y)
		{
			HighlightCell = GetCellInfo(x, y);
		}

		public bool DragDropGroups
		{
			get { return dragDropGroups; }
			set { dragDropGroups = value; }
		}

		/// <summary>
		/// Selection-mode drag: a clone of the highlighted glyph goes to the external controller,
		/// so the table itself never changes. `FakeUnionGlyph` cells are skipped when
		/// `DragDropGroups` is off.
		/// </summary>
		private void FireDoDragDrop()
		{
			if (HighlightCell != null && HighlightCell.Glyph != null && autoDragDrop && this.SimpleDragDropController != null)
			{
				if (dragDropGroups || !(HighlightCell.Glyph is FakeUnionGlyph))
				{
					Glyph[] clones =  BaltieEditorControl.CreateGlyphsClone(new Glyph[]{HighlightCell.Glyph});
					if (clones != null && clones.Length > 0)
						this.SimpleDragDropController.DoDragDrop(clones[0], new EventHandler(_OnContextMenu));
				}
			}
		}

		/// <summary>
		/// The highlight and `GlyphClicked` are updated before anything else, so handlers and drags
		/// see the cell under the press.
		/// </summary>
		private void GlyphTableControl_MouseDown(object sender, MouseEventArgs e)
		{
			MakeHighlightCell(e.X, e.Y);
			glyphClicked = GetGlyphAt(e.X, e.Y);
			switch (Mode)
			{
				case EditMode.Selection:
					// With `IgnoreRightMouseButton` set, a right press asks for the context menu
					// right away.
					if (e.Button == MouseButtons.Right && ignoreRButton)
						_OnContextMenu(sender, e);
					if (HighlightCell != null && HighlightCell.Glyph != null && cellClicked != null)
						cellClicked(this, e);
					if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Left)
					{
						// Only single clicks start a drag; the second press of a double click does
						// not.
						if (e.Clicks == 1)
							FireDoDragDrop();
					}
					break;
				// In Reorder mode a right-button drag copies only, and a left-button drag may copy
				// or move.
				case EditMode.Reorder:
					if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Left)
					{
						StartDragDrop(e.Button == MouseButtons.Right);
					}
					break;
			}
		}

		/// <summary>
		/// Marks the highlighted cell as both source and target and packs its glyph into a
		/// `GlyphExchange`. Copy-only drags allow only the Copy effect, which keeps `inMoveState`
		/// false. `DragDropFinishedFunc` applies the result.
		/// </summary>
		protected virtual void StartDragDrop(bool copyOnly)
		{
			if (HighlightCell != null && IsCellMoveable(HighlightCell))
			{
				this.DragCell = HighlightCell;
				this.DragCellTarget = HighlightCell;
				GlyphExchange ext = new GlyphExchange(new Glyph[] {HighlightCell.Glyph}, null, copyOnly, false, IconCodeFragmentFlags.None);
				if (copyOnly)
					this.DragDropEngine.DoDragDrop(ext.GetDataObject(engine.DataFormatName), DragDropEffects.Copy, new DragDropFinishedCallback(DragDropFinishedFunc));
				else this.DragDropEngine.DoDragDrop(ext.GetDataObject(engine.DataFormatName), DragDropEffects.Copy | DragDropEffects.Move, new DragDropFinishedCallback(DragDropFinishedFunc));
			}
		}

		/// <summary>
		/// True when no `TestIfCellIsMoveable` delegate is set, otherwise that delegate's answer.
		/// </summary>
		protected bool IsCellMoveable(CellInfo cellInfo)
		{
			return testIfCellIsMoveable == null || testIfCellIsMoveable(cellInfo);
		}

		public TestIfCellIsMoveableDelegate TestIfCellIsMoveable
		{
			get { return testIfCellIsMoveable; }
			set { testIfCellIsMoveable = value; }
		}

		/// <summary>
		/// Starts a copy-only reorder drag for a glyph that is not in the grid. The source is a
		/// placeholder at (-1, -1), so `IsValid` prevents anything being written back to a source
		/// cell.
		/// </summary>
		public void ReorderDoDragDrop(Glyph glyph)
		{
			if (glyph == null)
				throw new ArgumentNullException("glyph");
			GlyphExchange ext = new GlyphExchange(new Glyph[] {glyph}, null, true, false, IconCodeFragmentFlags.None);
			this.DragCell = new CellInfo(this, glyph, -1, -1);
			this.DragCellTarget = null;
			this.DragDropEngine.DoDragDrop(ext.GetDataObject(engine.DataFormatName), DragDropEffects.Copy, new DragDropFinishedCallback(DragDropFinishedFunc));
		}

		/// <summary>
		/// Remembers the cell under the pointer for `ContextCell`. The menu is shown through
		/// `BeginInvoke`, so it opens after the current mouse or drag handling returns.
		/// </summary>
		private void _OnContextMenu(object sender, EventArgs e)
		{
			Point pos = this.PointToClient(Control.MousePosition);
			this.rightMouseUpCell = GetCellInfo(pos.X, pos.Y);
			if (ContextMenu != null)
			{
				if (this.ClientRectangle.Contains(pos))
				{
					contextMenuPosition = pos;
					this.BeginInvoke(new MethodInvoker(_ContextMenuShow));
				}
			}
		}

		/// <summary>
		/// The control may be disposed, hidden or resized before the queued call runs, so handle,
		/// visibility and position are checked again.
		/// </summary>
		private void _ContextMenuShow()
		{
			if (!IsDisposed && IsHandleCreated && Visible)
			{
				if (this.ClientRectangle.Contains(this.contextMenuPosition) && ContextMenu != null)
				{
					ContextMenu.Show(this, this.contextMenuPosition);
				}
			}
		}

		/// <summary>
		/// Cell a context-menu command should act on: the one under the last menu request, else the
		/// highlighted one.
		/// </summary>
		[Browsable(false)]
		public CellInfo ContextCell
		{
			get
			{
				if (rightMouseUpCell == null)
					return this.highlightCell;
				return rightMouseUpCell;
			}
		}

		public Glyph MoveSubstitutionGlyph
		{
			get { return moveSubstitutionGlyph; }
			set
			{
				if (moveSubstitutionGlyph != value)
				{
					moveSubstitutionGlyph = value;
				}
			}
		}

		[Category("Appearance")]
		[DefaultValue(true)]
		public bool AutoDragDrop
		{
			get { return autoDragDrop; }
			set { autoDragDrop = value; }
		}

		/// <summary>
		/// Glyph colours are baked into the cached image, so a change drops the cache and repaints.
		/// </summary>
		[Browsable(false)]
		public Color GlyphBackground
		{
			get { return glyphBackground; }
			set
			{
				if (glyphBackground != value)
				{
					glyphBackground = value;
					if (bitmapCache != null)
					{
						bitmapCache.Dispose();
						bitmapCache = null;
					}
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		public Color TransparentGlyphBackground
		{
			get { return transparentGlyphBackground; }
			set
			{
				if (transparentGlyphBackground != value)
				{
					transparentGlyphBackground = value;
					if (bitmapCache != null)
					{
						bitmapCache.Dispose();
						bitmapCache = null;
					}
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Selection mode clears the highlight on enter and leave; Reorder mode keeps it.
		/// </summary>
		private void GlyphTableControl_MouseEnter(object sender, EventArgs e)
		{
			switch (Mode)
			{
				case EditMode.Selection:
					HighlightCell = null;
					break;
				case EditMode.Reorder:
					break;
			}
		}

		private void GlyphTableControl_MouseLeave(object sender, EventArgs e)
		{
			switch (Mode)
			{
				case EditMode.Selection:
					HighlightCell = null;
					break;
				case EditMode.Reorder:
					break;
			}
		}

		/// <summary>
		/// Paints the background and every visible glyph cell, then the highlight and drag-target
		/// borders on top. Any exception is passed to `Application.OnThreadException` instead of
		/// leaving the paint handler.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				Graphics g = e.Graphics;
				Rectangle clipRect = e.ClipRectangle;
				Bitmap bitmapCacheTmp = null;
				// With caching on and no cache yet, a bitmap for the whole table is created to
				// draw into.
				if (bitmapCaching && bitmapCache == null)
				{
					bitmapCacheTmp = new Bitmap(GlyphsPerLine * EditorGridWidth, rows.Count * EditorGridHeight);
				}
				// Cells are drawn only when caching is off or the cache must be built; otherwise
				// the stored image is reused further down.
				if ((bitmapCaching && bitmapCache == null) || bitmapCaching == false)
				{
					if (bitmapCaching)
					{
						g = Graphics.FromImage(bitmapCacheTmp);
						clipRect = new Rectangle(0, 0, bitmapCacheTmp.Width, bitmapCacheTmp.Height);
					}
					// Visible column and row range from the clip bounds, widened by one cell on
					// each side. Example: scroll X -80, clip 0 to 200, width 40: start = floor(79
					// / 40) - 1 = 0, end = ceil(281 / 40) + 1 = 9.
					int startX = (int)Math.Floor((-AutoScrollPosition.X + g.ClipBounds.Left - 1) / EditorGridWidth) - 1;
					int endX = (int)Math.Ceiling((-AutoScrollPosition.X + g.ClipBounds.Right + 1) / EditorGridWidth) + 1;
					int startY = (int)Math.Floor((-this.AutoScrollPosition.Y + g.ClipBounds.Top - 1) / EditorGridHeight) - 1;
					int endY = (int)Math.Ceiling((-this.AutoScrollPosition.Y + g.ClipBounds.Bottom + 1) / EditorGridHeight) + 1;
					// Rows beyond `MaxRowCount` are never painted.
					if (endY > maxRowCount && maxRowCount >= 0)
					{
						endY = maxRowCount;
					}
					// The cache must hold the whole table, so the visible-range limits are
					// replaced with the full grid.
					if (bitmapCaching)
					{
						startX = 0;
						startY = 0;
						endX = GlyphsPerLine;
						endY = rows.Count;
					}
					using (Brush brush = new SolidBrush(this.BackColor))
					{
						g.FillRectangle(brush, clipRect);
					}
					DrawGlyphEventArgs arg = new DrawGlyphEventArgs();

					// loop through items.
					if (startX < 0)
						startX = 0;
					if (startY < 0)
						startY = 0;
					for(int iy = startY; iy < rows.Count && iy < endY; iy ++)
					{
						List<CellInfo> row = (List<CellInfo>)rows[iy];
						for (int ix = startX; ix < row.Count && ix < endX; ix ++)
						{
							CellInfo info = row[ix];
							if (info != null && info.Glyph != null)
							{
								Rectangle bounds = info.Bounds;
								DrawGlyphState state = DrawGlyphState.Default;

								// A rounded left edge is drawn at the row start or after an empty
								// slot; next to a glyph, the join is filled instead. Example: in
								// [A, B, empty, C], A is rounded left and joined right, B joined
								// left and rounded right, C rounded on both sides.
								if (ix == 0)
								{
									state |= DrawGlyphState.DrawLeftRound;
								}
								else if (row[ix - 1] != null && row[ix - 1].Glyph != null)
								{
									state |= DrawGlyphState.DrawLeftRoundBackground;
								}
								else
								{
									state |= DrawGlyphState.DrawLeftRound;
								}

								// The right edge follows the same rule, rounding at the row end or
								// before an empty slot.
								if (ix + 1 == row.Count)
								{
									state |= DrawGlyphState.DrawRightRound;
								}
								else if (row[ix + 1] != null && row[ix + 1].Glyph != null)
								{
									state |= DrawGlyphState.DrawRightRoundBackground;
								}
								else
								{
									state |= DrawGlyphState.DrawRightRound;
								}

								Color color = info.Glyph.BackColor;
								bool restoreBG = false;
								// Transparent glyphs get `TransparentGlyphBackground`, or the
								// control's `BackColor`, filled behind them.
								if (info.Glyph.BackColor == Color.Transparent)
								{
									Color back = transparentGlyphBackground;
									if (back == Color.Empty)
										back = this.BackColor;
									using (SolidBrush brush = new SolidBrush(back))
									{
										g.FillRectangle(brush, info.Bounds);
									}
								}
								else if (GlyphBackground != Color.Empty && info.Glyph.BackColor != GlyphBackground)
								{
									restoreBG = true;
									info.Glyph.BackColor = GlyphBackground;
								}
								Glyph useGlyph = info.Glyph;

								// During a move the source cell previews the result: the
								// substitution glyph if set, nothing if there is no target, else
								// the target's glyph.
								if (this.dragCell != null && this.dragCell.X == ix && this.dragCell.Y == iy && this.engine.InMoveState)
								{
									if (moveSubstitutionGlyph != null)
										useGlyph = moveSubstitutionGlyph;
									else if (DragCellTarget == null)
										useGlyph = null;
									else
									{
										useGlyph = dragCellTarget.Glyph;
									}
								}
								if (useGlyph != null)
								{
									try
									{
										arg.UpdateArgs(g, useGlyph, bounds, this.Font, useGlyph.State | state, info.Y, info.X);
										useGlyph.FirePaint(arg);
								}
									catch(Exception ex)
									{
										// A failing glyph is reported, and the remaining cells
										// still paint.
										Application.OnThreadException(ex);
									}
								}
								else
								{
									// A cell with nothing to show is filled with the control
									// background.
									using (Brush back = new SolidBrush(this.BackColor))
									{
										g.FillRectangle(back, info.Bounds);
									}
								}
								// Puts back the glyph's colour saved before the override.
								if (restoreBG)
								{
									restoreBG = false;
									info.Glyph.BackColor = color;
								}
							}
						}
					}
				}
				// After building, the bitmap's graphics is released and the image kept; each paint
				// then copies only the clip region.
				if (bitmapCaching)
				{
					if (bitmapCache == null)
					{
						g.Dispose();
						g = e.Graphics;
						bitmapCache = bitmapCacheTmp;
					}
					g.DrawImage(bitmapCache, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
				}
				// The highlight border is drawn only on rows within `MaxRowCount`, while
				// `CellHighlighting` is on, and on glyph cells, except in Reorder mode where empty
				// cells can also be drop targets.
				if (HighlightCell != null)
				{
					if ((HighlightCell.Y < MaxRowCount || MaxRowCount < 0) && (CellHighlighting) &&
						(HighlightCell.Glyph != null || Mode == EditMode.Reorder))
						HighlightCell.DrawBorder(e.Graphics);
				}
				// The drop target always gets a border, even on empty cells.
				if (DragCellTarget != null)
				{
					DragCellTarget.DrawBorder(e.Graphics);
				}
			}
			catch(Exception ex)
			{
				Application.OnThreadException(ex);
			}
		}

		/// <summary>
		/// The source's preview in `OnPaint` depends on both the source and the target, so both are
		/// invalidated before and after the change.
		/// </summary>
		protected CellInfo DragCell
		{
			get { return dragCell; }
			set
			{
				if (dragCell != value)
				{
					if (dragCell != null)
						dragCell.Invalidate();
					if (dragCellTarget != null)
						dragCellTarget.Invalidate();
					dragCell = value;
					if (dragCell != null)
						dragCell.Invalidate();
					if (dragCellTarget != null)
						dragCellTarget.Invalidate();
					this.UpdateTooltip();
				}
			}
		}

		public CellInfo GetDragCell()
		{
			return this.DragCell;
		}

		public CellInfo GetDragCellTarget()
		{
			return this.DragCellTarget;
		}

		/// <summary>
		/// Invalidates the source as well as the target, since the source's move preview shows the
		/// target's glyph.
		/// </summary>
		protected CellInfo DragCellTarget
		{
			get { return dragCellTarget; }
			set
			{
				if (value != dragCellTarget)
				{
					if (dragCellTarget != null)
						dragCellTarget.Invalidate();
					if (dragCell != null)
						dragCell.Invalidate();
					dragCellTarget = value;
					if (dragCellTarget != null)
						dragCellTarget.Invalidate();
					if (dragCell != null)
						dragCell.Invalidate();
					this.UpdateTooltip();
				}
			}
		}

		private void GlyphTableControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MakeHighlightCell(e.X, e.Y);
			MouseMoveSetCursor();
		}

		public bool OnlyDefaultCursor
		{
			get { return onlyDefaultCursor; }
			set { onlyDefaultCursor = value; }
		}

		/// <summary>
		/// Selection mode shows the hand-plus cursor over glyph cells. Reorder mode shows the hand
		/// over any cell that `IsCellMoveable` accepts. `OnlyDefaultCursor` forces the default
		/// cursor in both modes.
		/// </summary>
		protected virtual void MouseMoveSetCursor()
		{
			switch (Mode)
			{
				case EditMode.Selection:
					if (HighlightCell != null && HighlightCell.Glyph != null && !OnlyDefaultCursor)
						this.Cursor = BaltieCursors.HandPlus;
					else
						this.Cursor = Cursors.Default;
					break;
				case EditMode.Reorder:
					if (HighlightCell != null && IsCellMoveable(HighlightCell) && !OnlyDefaultCursor)
						this.Cursor = Cursors.Hand;
					else
						this.Cursor = Cursors.Default;
					break;
			}
		}

		[DefaultValue(false)]
		public bool IgnoreRightMouseButton
		{
			get { return ignoreRButton; }
			set { ignoreRButton = value; }
		}

		[Browsable(false)]
		public SimpleDragDropController SimpleDragDropController
		{
			get { return ddEngine; }
			set
			{
				ddEngine = value;
			}
		}

		/// <summary>
		/// Any command change can alter a glyph's look, so the cached image is dropped and rebuilt
		/// on the next paint.
		/// </summary>
		private void IconCommand_Changed(object sender, global::MELMEREN.SourceCode.ChangeEventArgs e)
		{
			if (bitmapCache != null)
			{
				bitmapCache.Dispose();
			}
			bitmapCache = null;
		}

		private void GlyphTableControl_MouseUp(object sender, MouseEventArgs e)
		{
			MakeHighlightCell(e.X, e.Y);
			switch (Mode)
			{
				case EditMode.Selection:
				case EditMode.Reorder:
					break;
			}
		}

		/// <summary>
		/// Drops the cache and pushes the current font and system colours into every glyph, then
		/// repaints.
		/// </summary>
		private void RefreshContent()
		{
			if (bitmapCache != null)
			{
				bitmapCache.Dispose();
				bitmapCache = null;
			}
			foreach (List<CellInfo> list in this.rows)
			{
				foreach (CellInfo info in list)
				{
					if (info.Glyph != null)
					{
						info.Glyph.Font = this.Font;
						info.Glyph.OnSystemColorsChanged(EventArgs.Empty);
					}
				}
			}
			this.Invalidate();
		}

		private void DefaultPersistantSettings_Changed(object sender, EventArgs e)
		{
			RefreshContent();
		}

		public bool NavigateToHelp
		{
			get { return navigateToHelp; }
			set { navigateToHelp = value; }
		}

		/// <summary>
		/// Shows help for the command under the pointer when the request lands on a glyph cell;
		/// otherwise the base handling runs unmarked.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (!hevent.Handled)
			{
				Point pos = hevent.MousePos;
				pos = this.PointToClient(pos);
				CellInfo info = GetCellInfo(pos.X, pos.Y);
				if (info != null && info.Glyph != null)
				{
					ApplicationManager.ShowHelp(info.Glyph.IconCommand.HelpKeyword, this);
					hevent.Handled = true;
				}
			}
			base.OnHelpRequested (hevent);
		}

		public DragDropEngine DragDropEngine
		{
			get
			{
				return this.dragDropEngine;
			}
		}

		#endregion

		/// <summary>
		/// Rejects negative coordinates, which mark cells that stand for glyphs not in the grid.
		/// </summary>
		protected bool IsValid(int x, int y)
		{
			return x >= 0 && y >= 0;
		}

		/// <summary>
		/// Applies a finished reorder drag to the grid and always ends by clearing the source and
		/// target and setting the cursor. Example of a move: A at (0, 0) dropped on B at (2, 1)
		/// with no substitution glyph leaves B at (0, 0) and A at (2, 1).
		/// </summary>
		protected virtual void DragDropFinishedFunc(DragDropFinishedArgs e)
		{
			// A cancelled or refused drop changes no cell.
			if (e.Effects == SpecialDragDropEffects.None)
			{
				this.DragCell = null;
				this.DragCellTarget = null;
				return;
			}
			if (this.DragCell != null)
			{
				GlyphExchange ext = GlyphExchange.FromDataObject(e.DataObject, engine.DataFormatName);
				// Cells are swapped unless this was a plain copy of copy-only data. A copy writes
				// only the target. A move also puts the target's glyph, or a clone of
				// MoveSubstitutionGlyph, into the source cell.
				if (e.Effects != SpecialDragDropEffects.Copy || ext == null || !ext.AllowOnlyCopy)
				{
					// swap cells dragged & target
					Glyph src = DragCell.Glyph, dst = null;
					// The target's glyph is read before anything is written, so the swap uses its
					// original value.
					if (moveSubstitutionGlyph == null)
					{
						if (DragCellTarget != null)
							dst = DragCellTarget.Glyph;
					}
					else
					{
						dst = moveSubstitutionGlyph.Clone();
					}
					// The source cell is written only for a Move and only when it is a real grid
					// position.
					if (e.Effects == SpecialDragDropEffects.Move && IsValid(DragCell.X, DragCell.Y)) 
						SetGlyphAt(dst, DragCell.X, DragCell.Y);
					if (DragCellTarget != null)
					{
						// The source has no glyph when `OnDragLeave` replaced it with a
						// placeholder. In that case only a substitution clone, if set, goes into
						// the target.
						if (src == null) // inserted icon
						{
							if (moveSubstitutionGlyph != null)
								src = moveSubstitutionGlyph.Clone();
							if (IsValid(DragCellTarget.X, DragCellTarget.Y))
								SetGlyphAt(src, DragCellTarget.X, DragCellTarget.Y);
						}
						else if (IsValid(DragCellTarget.X, DragCellTarget.Y))
							SetGlyphAt(src, DragCellTarget.X, DragCellTarget.Y);
					}
				}
			}
			// After the drop the cursor shows the holding hand over a cell, unless
			// `OnlyDefaultCursor` is set.
			this.DragCell = null;
			this.DragCellTarget = null;
			if (HighlightCell != null && !OnlyDefaultCursor)
				this.Cursor = BaltieCursors.HandHold;
			else
				this.Cursor = Cursors.Default;
		}

		#region IDragDropControl Members


		/// <summary>
		/// These explicit interface members pass straight through to the control's own focus, size
		/// and scroll properties.
		/// </summary>
		bool IDragDropControl.Focus()
		{
			return this.Focus();
		}

		Size IDragDropControl.Size
		{
			get
			{
				return this.Size;
			}
		}

		Size IDragDropControl.AutoScrollPage
		{
			get
			{
				return this.AutoScrollPage;
			}
			set
			{
				this.AutoScrollPage = value;
			}
		}

		Size IDragDropControl.AutoScrollMaximum
		{
			get
			{
				return this.AutoScrollMaximum;
			}
			set
			{
				this.AutoScrollMaximum = value;
			}
		}

		#endregion
	}

}
