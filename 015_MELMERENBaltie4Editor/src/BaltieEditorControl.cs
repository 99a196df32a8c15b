/*
 * Lays out glyphs on a grid of rows, each row a GlyphCollection in rows, and maps between logical
 * units and viewport pixels through zoom, scroll position and the left toolbar margin. The
 * selection is a pair of glyphs. SetSelection orders the pair, clips it to one row region, lets
 * glyphs widen it, and updates IsSelected flags by walking the glyphs in reading order.
 * BeginUpdate and BeginMassiveUpdate swap in cached or fake redraw controllers and defer
 * remeasuring, scroll sizing and comment highlighting to the outermost EndUpdate. Mouse-down
 * starts a drag-drop of glyph clones, and DragDropFinished applies the result to both the
 * originals and the clones.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;

using MELMEREN.Tools.Utility;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.Localization;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Controls;
using System.Diagnostics;

namespace MELMEREN.Baltie4.Editor {
	/// <summary>
	/// Editor control.
	/// </summary>
	public class BaltieEditorControl : MELMEREN.Windows.Forms.UserControl, IDragDropControl {
		#region Constants


		/// <summary>
		/// Zoom max.
		/// </summary>
		public const float ZoomMax = 21.64F;

		/// <summary>
		/// Zoom min (1%).
		/// </summary>
		public const float ZoomMin = 0.01F;

		/// <summary>
		/// Clipboard and drag drop internal format.
		/// </summary>
		public const string DataFormatName = "Baltie4EditorInternalExchange_1.1";

		/// <summary>
		/// Default editor grid height.
		/// </summary>
		public const int DefaultEditorGridHeight = 29;

		/// <summary>
		/// Default editor grid width.
		/// </summary>
		public const int DefaultEditorGridWidth = 40;

		private bool navigateToHelp = true;
		/// <summary>
		/// Backs MaxGlyphCount. -1 is the default, and the property's contract reads any value of
		/// zero or below as no limit.
		/// </summary>
		private int maxGlyphCount = -1;
		/// <summary>
		/// Gates the comment highlight driver. CommentHighlightJobDriverInstance only creates a
		/// driver while this is true, and switching it off through CommentHighlighting shuts the
		/// existing driver down.
		/// </summary>
		private bool commentHighlighting = true;
		/// <summary>
		/// Scale from logical units to viewport pixels. SetZoom clamps it to ZoomMin..ZoomMax,
		/// which keeps it above zero for the divisions in ViewportToLogical and OnPaint.
		/// </summary>
		private float zoom = 1f;
		/// <summary>
		/// When true, OnAutoScrollPositionChanged snaps the vertical scroll to whole rows. The
		/// EnsureVisible overloads clear it around their own scroll so the computed position is
		/// applied without rounding.
		/// </summary>
		private bool checkScrollPosition = true;
		/// <summary>
		/// Logical height of one row. The row index is y / EditorGridHeight throughout, so with 29
		/// a logical y of 60 falls in row 2.
		/// </summary>
		public readonly int EditorGridHeight = BaltieEditorControl.DefaultEditorGridHeight;
		/// <summary>
		/// Logical width of one grid column. It is used for column conversions and for row widths
		/// measured in columns.
		/// </summary>
		public readonly int EditorGridWidth = BaltieEditorControl.DefaultEditorGridWidth;
		/// <summary>
		/// Extra width that SetAutoScrollMaximum adds beyond the content and the toolbar margin.
		/// </summary>
		private int fakeMarginWidth = 9;
		private int fakeMarginHeight = 9;
		#endregion

		#region Fields

		/// <summary>
		/// Created on first use by DesignerVariables. Every change to an entry runs
		/// FireSystemSettingsChanged, which flags all glyphs for remeasuring.
		/// </summary>
		private DesignerVariableCollection designerVariables;

		//Edits stuff
		private IUndoRedoEngine undoRedoEngine;
		//Hilights jobs
		private object updateSync = new object();
		/// <summary>
		/// Set when the comment highlight driver has been created, so the lazy getter builds at
		/// most one. CommentHighlighting clears it when highlighting is switched off, which allows
		/// a new driver later.
		/// </summary>
		private bool commentHighlightJobDriverThreadCreated;
		private  CommentHighlightJobDriver commentHighlightJobDriver;


		//Aktivni a hover stuff
		private EventHandler OnActiveGlyphChanged;
		/// <summary>
		/// Backing delegate for EndUpdateFired. EndUpdate raises it when the outermost update
		/// closes, before any deferred remeasuring.
		/// </summary>
		private EventHandler OnEndUpdateFired;
		/// <summary>
		/// Glyph that receives key and mouse-up input. Assign it through ActiveGlyph so Leave and
		/// Enter fire and the selection is rechecked.
		/// </summary>
		private Glyph activeGlyph = null;
		/// <summary>
		/// Grid column under the mouse, computed in PerformMouseMove from logical coordinates. With
		/// the 40-unit column width, a logical x of 85 gives column 2. It is not updated while the
		/// pointer is over the toolbar margin.
		/// </summary>
		int cursorColumn;
		int cursorLine;

		//Selection
		private Glyph selectionStart = null;
		#endregion


		#region RedrawControllers
		/// <summary>
		/// Direct redraw controller.
		/// </summary>
		readonly IRedrawController directRedrawController;

		/// <summary>
		/// Redraw controller used during massive updates.
		/// </summary>
		readonly IRedrawController fakeRedrawController;

		/// <summary>
		/// Redraw controller caching invalidations during updates.
		/// </summary>
		readonly IRedrawController cachedRedrawController;

		/// <summary>
		/// Current redraw controller.
		/// </summary>
		IRedrawController redrawController;
		#endregion
		#region Fields

		/// <summary>
		/// Second end of the selection. SetSelection stores the pair so that selectionStart is the
		/// one nearer the top left. ResetSelection sets both to null, and InternalResetSelection
		/// does too but without clearing IsSelected flags.
		/// </summary>
		private Glyph selectionEnd = null;
		/// <summary>
		/// Hloubkova kopie radku.
		/// </summary>
		protected RowCollection rows;

		/// <summary>
		/// Pocitadlo pro pouziti v BeginUpdate a EndUpdate.
		/// </summary>
		protected int updateCount = 0;

		/// <summary>
		/// Prepocitat cele okno pri volani EndUpdate?
		/// </summary>
		protected bool remeasureAfterEndUpdate = false;

		/// <summary>
		/// Prepocitat pouze minimalni velikost pri volani EndUpdate?
		/// </summary>
		protected bool setAutoScrollMinSizeAfterEndUpdate = false;

		/// <summary>
		/// Nova minimalni velikost.
		/// </summary>
		protected Size newScrollMinSize;

		/// <summary>
		/// Backing delegates raised by NotifyGlyphAdded and NotifyGlyphRemoved.
		/// </summary>
		private GlyphEventHandler OnGlyphAdded;
		private GlyphEventHandler OnGlyphRemoved;

		/// <summary>
		/// Left-margin toolbars in layout order. OnLayout places the visible ones left to right,
		/// and CalcToolbarPosition makes their combined size the AutoScrollMargin width.
		/// </summary>
		private FastArray<AbstractToolbar> toolbars;
		private BuildingContextMenuEventHandler buildingContextMenuHandler;


		/// <summary>
		/// Built lazily from BackColor by BackBrush. OnBackColorChanged disposes and clears it so
		/// the next read matches the new color.
		/// </summary>
		Brush backBrush;

		/// <summary>
		/// Shows the hover glyph's ToolTip text, refreshed through HoverGlyphToolTipChanged.
		/// </summary>
		MELMEREN.Windows.Forms.ToolTip toolTip;
		MELMEREN.Windows.Forms.ToolTip ballonToolTip;

		/// <summary>
		/// Used by the Find and Replace commands. It can be replaced through
		/// FindAndReplaceStrategy, while Dispose only disposes defaultFindAndReplaceStrategy.
		/// </summary>
		private IFindAndReplaceStrategy findAndReplaceStrategy;
		/// <summary>
		/// Shows the context menu in StartContextMenu. When it is null, no menu is shown.
		/// </summary>
		private IContextMenuStrategy contextMenuStrategy;
		/// <summary>
		/// Performs Paste and Delete for ProcessCommand.
		/// </summary>
		private ClipboardEngine clipboardEngine;

		/// <summary>
		/// Used by designer services
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Set by ForceCalcCommentSections during an update, so that EndUpdate restarts the comment
		/// highlight driver once instead of on every change.
		/// </summary>
		private bool calcCommentSections = false;

		#endregion
		/// <summary>
		/// Find and replace strategy.
		/// </summary>
		readonly FindAndReplaceStrategy defaultFindAndReplaceStrategy;

		/// <summary>
		/// Its ForceBeginUpdate flag is set when OnMouseDown starts a drag and cleared in
		/// DragDropFinished.
		/// </summary>
		DragDropClassEngine dragDropEngine;

		/// <summary>
		/// Toolbar that called CaptureMouse. While it is set, mouse moves and mouse-up go to it
		/// even outside the margin, and the hover glyph stays null.
		/// </summary>
		AbstractToolbar capturedToolbar;

		/// <summary>
		/// Glyph under the mouse. Set it through HoverGlyph so the tooltip and cursor follow.
		/// </summary>
		Glyph hoverGlyph;

		/// <summary>
		/// Sages cursor.
		/// </summary>
		bool cursorArrowCom;

		EventHandler hoverGlyphChangedHandler;
		/// <summary>
		/// Viewport position of the last hover move. After the timer elapses, TimerElapsedImpl
		/// converts it to logical coordinates and activates the glyph there.
		/// </summary>
		private Point timerPt;

		/// <summary>
		/// Overrides the UserControl help event to handle the popup help behavior.
		/// </summary>
		/// <param name="hevent">The HelpEventArgs that represents what event was called to display the help.</param>
		protected override void OnHelpRequested(HelpEventArgs hevent) {
			// Only a click that lands on a glyph marks the event handled and opens help for its
			// command keyword. Otherwise base handling sees the event unhandled.
			if(!hevent.Handled) {
				// Retrieve the position of the click in client coordinates:
				Point pos = hevent.MousePos;
				// MousePos arrives in screen coordinates.
				pos = PointToClient(pos);
				// Determine if the click was within the bounds of the text field:
				Glyph g = HitTest(pos.X, pos.Y);
					
				// If so, show the popup:
				if(g != null) {
					ApplicationManager.ShowHelp(g.IconCommand.HelpKeyword, this);
					hevent.Handled = true;
				}
			}
			// Call the base method,
			// just in case some default handling needs to take place.
			base.OnHelpRequested(hevent);
		}

		/// <summary>
		/// Oznaci radky postupne od startRowId do endRowId.
		/// </summary>
		/// <param name="startRowId"></param>
		/// <param name="endRowId"></param>
		public void SelectRows(int startRowId, int endRowId) {
			// Both indexes are clamped into 0..Rows.Count-1 before use.
			if(startRowId < 0) {
				startRowId = 0;
			}
			if(endRowId < 0) {
				endRowId = 0;
			}
			if(startRowId >= Rows.Count) {
				startRowId = Rows.Count - 1;
			}
			if(endRowId >= Rows.Count) {
				endRowId = Rows.Count - 1;
			}
			// A reversed range is handled by calling again with the indexes swapped.
			if(startRowId > endRowId) {
				SelectRows(endRowId, startRowId);
				return;
			}
			GlyphCollection row1 = rows[startRowId];
			GlyphCollection row2 = rows[endRowId];

			// A single empty row selects nothing.
			if(row1 == row2 && row1.Count == 0) {
				ResetSelection();
				return;
			}

			// Empty rows at either end are skipped inward. With rows 2..5 where rows 2 and 5 are
			// empty, the selection runs from the first glyph of row 3 to the last glyph of row 4.
			while(row1.Count == 0) {
				startRowId++;
				if(startRowId < rows.Count) {
					row1 = rows[startRowId];
				}
				else {
					row1 = null;
					break;
				}
			}
			while(row2.Count == 0) {
				endRowId--;
				if(endRowId >= 0) {
					row2 = rows[endRowId];
				}
				else {
					row2 = null;
					break;
				}
			}

			// If a walk ran off the rows, no non-empty row was found and the selection is cleared.
			if(row1 != null && row2 != null) {
				this.SetSelection(row1[0], row2[row2.Count - 1]);
			}
			else {
				ResetSelection();
			}
		}

		/// <summary>
		/// Client area without the toolbar margin on the left, so drops over the toolbars fall
		/// outside it. The margin width is used unscaled here.
		/// </summary>
		public Rectangle DragDropClientRectangle {
			get {
				Rectangle rect = base.ClientRectangle;
				rect.X += this.AutoScrollMargin.Width;
				rect.Width -= this.AutoScrollMargin.Width;
				return rect;
			}
		}

		#region Designer variables
		#region Public
		#region Properties

		/// <summary>
		/// Designer variables. Use it as hashtable.
		/// </summary>
		[Browsable(false)]
		public DesignerVariableCollection DesignerVariables {
			get {
				// The change handler is attached once, when the collection is first created.
				if(designerVariables == null) {
					designerVariables = new DesignerVariableCollection();
					designerVariables.DesignerVariableChanged += 
						new DesignerVariableChangedHandler(designerVariables_DesignerVariableChanged);
				}
				return designerVariables;
			}
		}

		/// <summary>
		/// Nastavuje stav editoru. Lze pouze cist. True pro stav pouze pro cteni, false pro stav odemceno.
		/// </summary>
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool IsReadOnly {
			get {
				// The stored object is cast straight to bool, so the key must already hold a
				// value; ResetDesignerVariables sets it in the constructor. The same holds for the
				// other Behavior flags read this way.
				return (bool)DesignerVariables["Behavior.IsReadOnly"];
			}
			set {
				this.DesignerVariables["Behavior.IsReadOnly"] = value;
			}
		}
		//----------------------------------
		/// <summary>
		/// Mod v kterem se v editoru zobrazuji pouze glypy.
		/// A nejsou povoleny zadne akce s mysi, klavesnici.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool IsViewerMode{
			get {
				return (bool)DesignerVariables["Behavior.IsViewerMode"];
			}
			set {
				DesignerVariables["Behavior.IsViewerMode"] = value;
			}
		}
		//----------------------------------
		/// <summary>
		/// Zda je editor dostupny pro komunikaci s uzivatelem prostrednictvim kontextoveho menu.
		/// </summary>
		/// <seealso cref="IsViewerMode"/>
		/// <seealso cref="IsReadOnly"/>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool AllowContextMenu{
			get {
				return (bool)DesignerVariables["Behavior.AllowContextMenu"];
			}
			set {
				DesignerVariables["Behavior.AllowContextMenu"] = value;
			}
		}
		//----------------------------------
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool AllowContextMenuWhileReadOnly {
			get {
				return (bool)DesignerVariables["Behavior.AllowContextMenuWhileReadOnly"];
			}
			set {
				DesignerVariables["Behavior.AllowContextMenuWhileReadOnly"] = value;
			}
		}

		/// <summary>
		/// Maximalni pocet glypu v editoru. Pokud je menší nebo rovno nule je tvurnce libovolny.
		/// </summary>
		[DefaultValue(-1)]
		public int MaxGlyphCount {
			get {
				return maxGlyphCount;
			}
			set {
				maxGlyphCount = value;
			}
		}
		
		/// <summary>
		/// Vypne/zapne modifikaci barev v radcich zaskrtnutymi glypy s prikazem "//".
		/// Highlightning barev se pak nechava na danem glypu.
		/// </summary>
		/// <seealso cref="MELMEREN.Baltie4.Editor.Glyphs.Data.CommentHighlightJobDriver"/>
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool CommentHighlighting {
			get {
				return commentHighlighting;
			}
			set {
				// Only a real change does anything. Switching off shuts down and drops the driver.
				// Switching on creates it through the lazy getter, whose result is discarded
				// because creating the driver is the point.
				if(commentHighlighting != value) {
					commentHighlighting = value;
					if(value == false) {
						if(commentHighlightJobDriverThreadCreated == true) {
							if(commentHighlightJobDriver != null) {
								commentHighlightJobDriver.Shutdown();
							}
							commentHighlightJobDriver = null;
						}
						commentHighlightJobDriverThreadCreated = false;
					}
					else {
						// Create instance
						CommentHighlightJobDriver chJobDriver = this.CommentHighlightJobDriverInstance;
					}
				}
			}
		}

		/// <summary>
		/// Vypne/zapne zobrazeni zavorek (If veta).
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ParenthesisesColoring {
			get {
				// Without a driver, parentheses are reported as uncolored.
				if(commentHighlightJobDriver == null) {
					return false;
				}
				else {
					return commentHighlightJobDriver.ParenthesisesColoring;
				}
			}
			set {
				// Create instance
				if(value == true) {
					// Turning coloring on creates the driver if comment highlighting allows it.
					// Turning it off never creates one.
					CommentHighlightJobDriver chJobDriver = this.CommentHighlightJobDriverInstance;
				}

				if(commentHighlightJobDriver != null) {
					commentHighlightJobDriver.ParenthesisesColoring = value;
				}
			}
		}

		private CommentHighlightJobDriver CommentHighlightJobDriverInstance {
			get {
				// Creates the driver only when highlighting is on and none exists yet. With
				// highlighting off this returns null, which callers check before calling Restart.
				if(this.commentHighlightJobDriverThreadCreated == false && commentHighlighting) {
					this.commentHighlightJobDriver = new CommentHighlightJobDriver(this);
					this.commentHighlightJobDriverThreadCreated = true;
				}

				return this.commentHighlightJobDriver;
			}
		}
		
		#endregion
		#endregion
		#endregion

		/// <summary>
		/// Set zoom value.
		/// </summary>
		/// <param name="zoom">New zoom coefficient</param>
		public void SetZoom(float zoom) {
			// Zooms around the middle of the client area.
			SetZoom(zoom, new Point(this.ClientSize.Width/2, this.ClientSize.Height/2));
		}

		/// <summary>
		/// Converts logical rectangle coordinates to viewport.
		/// </summary>
        /// <param name="rectangle">Logical rectangle.</param>
		/// <returns>Rectangle in viewport.</returns>
        public System.Drawing.Rectangle LogicalToViewport(System.Drawing.Rectangle rectangle) {
			// The location is mapped as a point. The size is scaled and rounded up so the viewport
			// rectangle covers every partly touched pixel: a height of 29 at zoom 0.5 gives 15.
			return new System.Drawing.Rectangle(LogicalToViewport(rectangle.Location), new Size((int)Math.Ceiling(rectangle.Width*zoom), (int)Math.Ceiling(rectangle.Height*zoom)));
		}

		/// <summary>
		/// Converts logical coordinates to viewport.
		/// </summary>
		/// <param name="point">Coordinates in logical mode</param>
		/// <returns>Point in viewport.</returns>
		public Point LogicalToViewport(Point point) {
			// Scales by zoom, adds the content origin, then truncates. With zoom 2, the origin at
			// x 28 (a 14-wide margin scaled, no scroll) and logical x 40, the result is 108.
			point.X = (int)(point.X * zoom + this.AutoScrollMarginPosition.X);
			point.Y = (int)(point.Y * zoom + this.AutoScrollMarginPosition.Y);
			return point;
		}

		/// <summary>
		/// Converts viewport coordinates to logical.
		/// </summary>
		/// <param name="point">Coordinates in viewport</param>
		/// <returns>Point in logical coordinates.</returns>
		public Point ViewportToLogical(Point point) {
			// Inverse of LogicalToViewport, truncating toward zero: viewport x 108 with origin 28
			// and zoom 2 gives 40 again. Points left of the origin, such as over the toolbar
			// margin, give negative values.
			point.X = (int)((point.X - this.AutoScrollMarginPosition.X)/zoom);
			point.Y = (int)((point.Y - this.AutoScrollMarginPosition.Y)/zoom);
			return point;
		}

		/// <summary>
		/// Converts viewport rectangle coordinates to logical.
		/// </summary>
		/// <param name="rectangle">Rectangle in viewport coords</param>
		/// <returns>Rectangle in logical coords.</returns>
		public Rectangle ViewportToLogical(Rectangle rectangle) {
			// Unlike the opposite conversion, the size here is truncated rather than rounded up.
			return new Rectangle(ViewportToLogical(rectangle.Location), new Size((int)(rectangle.Width/zoom), (int)(rectangle.Height/zoom)));
		}

		/// <summary>
		/// Set zoom value.
		/// </summary>
		/// <param name="zoom">New zoom coefficient</param>
		/// <param name="centerPoint">Center point of scaling</param>
		public void SetZoom(float zoom, Point centerPoint) {
			// Out-of-range values are clamped rather than rejected.
			if(zoom < BaltieEditorControl.ZoomMin) {
				zoom = BaltieEditorControl.ZoomMin;
			}
			if(zoom > BaltieEditorControl.ZoomMax) {
				zoom = BaltieEditorControl.ZoomMax;
			}
			// The logical point under centerPoint is found at the old zoom and mapped back at the
			// new zoom. The scroll position is then set so that point sits in the middle of the
			// client area. Example: with no scroll or margin, a change from zoom 1 to 2 and a
			// 400x300 client, center (200,150) maps to (400,300), and scrolling to (200,150) shows
			// it at the center.
			Point point = this.ViewportToLogical(centerPoint);
			this.zoom = zoom;
			point = this.LogicalToViewport(point);
			point.X -= this.ClientWidth/2;
			point.Y -= this.ClientHeight/2;
			// OnZoomChanged remeasures first, which resizes the scroll range, so the new scroll
			// position is not limited by the range of the old zoom.
			OnZoomChanged();
			this.AutoScrollPosition = point;
			this.CalcLongestLine();
			this.Invalidate(true);
		}

        /// <summary>
        /// This event is raised when zoom changes.
        /// </summary>
        public event EventHandler ZoomChanged;

        /// <summary>
		/// Protected method raising ZoomChanged.
		/// </summary>
		protected virtual void OnZoomChanged() {
			// Remeasuring happens before the event so handlers see sizes for the new zoom.
			this.RemeasureContent();
			if(ZoomChanged != null) {
				ZoomChanged(this, EventArgs.Empty);
			}
		}

        /// <summary>
        /// Gets or sets the zoom factor applied to contents of editor.
        /// </summary>
		[DefaultValue(1f)]
		[Category("Apperance")]
		public float Zoom {
			get {
				return zoom;
			}
			set {
				this.SetZoom(value);
			}
		}

        /// <summary>
        /// Zoom in with default center.
        /// </summary>
        public void ZoomIn() {
			// Uses the middle of the whole control, border included, and multiplies the zoom by
			// 1.2. Two steps from 1 give 1.44.
			ZoomIn(new Point(this.Width/2, this.Height/2));
		}

        /// <summary>
        /// Zooms in with specified center point.
        /// </summary>
		/// <param name="centerPoint">Zoom center point.</param>
		public void ZoomIn(Point centerPoint) {
			this.SetZoom(this.Zoom * 1.2f, centerPoint);
		}
		//----------------------------------

		/// <summary>
		/// Zoom to fit rectangle.
		/// </summary>
		/// <param name="rectangle">Rectangle to fit in the viewport in logical coords.</param>
		public void ZoomIn(Rectangle rectangle) {
			// Scales the zoom by the ratio of the control's longer side to the rectangle's
			// matching side: a landscape 800x600 control and a rectangle 200 wide turn zoom 1 into
			// 4. A zero-sized side gives an infinite ratio for a non-zero control size, which the
			// clamp turns into ZoomMax.
			float value = this.Zoom*_step(rectangle);
			if(value < BaltieEditorControl.ZoomMin) {
				value = BaltieEditorControl.ZoomMin;
			}
			if(value > BaltieEditorControl.ZoomMax) {
				value = BaltieEditorControl.ZoomMax;
			}
			// The rectangle's middle is passed as the zoom center.
			this.SetZoom(value, new Point(rectangle.X + rectangle.Width/2, rectangle.Y + rectangle.Height/2));
		}

		//----------------------------------
		public void ZoomOut() {
			// Divides the zoom by 1.2 around the middle of the control.
			ZoomOut(new Point(this.Width/2, this.Height/2));
		}

		//----------------------------------
		public void ZoomOut(Point centerPoint) {
			this.SetZoom(this.Zoom/1.2f, centerPoint);
		}

		//----------------------------------
		/// <summary>
		/// Computes step of zoom in and out.
		/// </summary>
		/// <param name="rectangle"></param>
		/// <returns></returns>
		private float _step(Rectangle rectangle) {
			// Uses width when the control is wider than tall, otherwise height. It returns control
			// size over rectangle size as a float, so a zero rectangle side yields infinity rather
			// than an exception.
			bool landscape = this.Width > this.Height;
			int r = landscape ? rectangle.Width : rectangle.Height;
			int w = landscape ? this.Width : this.Height;
			return (float)w/r;
		}

		/// <summary>
		/// Zoom to fit rectangle.
		/// </summary>
		/// <param name="rectangle">Logical rectangle</param>
		public void ZoomOut(Rectangle rectangle) {
			// Inverse of ZoomIn(Rectangle): zoom 4 with a step of 4 returns to 1. An infinite step
			// gives 0, which the clamp raises to ZoomMin.
			float value = this.Zoom/_step(rectangle);
			if(value < BaltieEditorControl.ZoomMin) {
				value = BaltieEditorControl.ZoomMin;
			}
			if(value > BaltieEditorControl.ZoomMax) {
				value = BaltieEditorControl.ZoomMax;
			}
			this.SetZoom(value, new Point(rectangle.X + rectangle.Width/2, rectangle.Y + rectangle.Height/2));
		}

		/// <summary>
		/// Gets undo/redo engine.
		/// </summary>
		public IUndoRedoEngine UndoRedoEngine {
			get {
				return this.undoRedoEngine;
			}
		}
		//----------------------------------
		/// <summary>
		/// Událost vyvolaná, jestliže se změní aktivní ikonka.
		/// </summary>
		public event EventHandler ActiveGlyphChanged {
			add {
				OnActiveGlyphChanged += value;
			}
			remove {
				OnActiveGlyphChanged -= value;
			}
		}

		public event EventHandler EndUpdateFired {
			add {
				OnEndUpdateFired += value;
			}
			remove {
				OnEndUpdateFired -= value;
			}
		}
		#region Cursor row,column
		/// <summary>
		/// Zjisti kurzor na sloupci.
		/// </summary>
		public int CursorColumn {
			get {
				return cursorColumn;
			}
		}
		/// <summary>
		/// Zjisti aktualni radek, kde je kurzor.
		/// </summary>
		public int CursorLine {
			get {
				return cursorLine;
			}
		}
		#endregion
		#region ActiveGlyph

		/// <summary>
		/// Aktivní ikonka, pro kterou právě probíhá interakce uživatele.
		/// </summary>
		[DefaultValue(null)][Browsable(false)]
		public Glyph ActiveGlyph {
			get {
				return activeGlyph;
			}
			set {
				// Nothing happens when the same glyph is assigned again.
				if(activeGlyph != value) {
					if(activeGlyph != null) {
						activeGlyph.FireLeave(EventArgs.Empty);
					}
					// A glyph owned by another editor, or by none, is stored as null. The old
					// glyph has already received Leave, and the change event still fires.
					if(value != null && value.Editor != this) {
						value = null;
					}
					activeGlyph = value;
					if(OnActiveGlyphChanged != null) {
						OnActiveGlyphChanged(this, EventArgs.Empty);
					}
					if(value != null) {
						// The selection survives only if the new active glyph lies inside it.
						// Enter is raised after that check.
						ValidateSelectedGlyph(value);
						activeGlyph.FireEnter(EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Zkontroluje selection. Pokud neprochazi skrze zadany glyph, pak vymaze selection.
		/// </summary>
		public void ValidateSelectedGlyph(Glyph glyph) {
			// Throws on null. The selection is kept only when the glyph is flagged selected and is
			// also found between selectionStart and selectionEnd; otherwise it is cleared.
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			bool valid = false;
			if(glyph != null && glyph.IsSelected) {
				Glyph[] selectedGlyphs = this.GetSelectedGlyphs();
				if(selectedGlyphs != null) {
					foreach(Glyph src in selectedGlyphs) {
						if(src == glyph) {
							valid = true;
						}
					}
				}
			}
			if(!valid) {
				this.SetSelection(null, null);
			}
		}



		#endregion

		#region Manage selection

		/// <summary>
		/// Enumeration callback that appends each glyph to the FastArray passed in data.
		/// </summary>
		private void EnumGetGlyphCollection(Glyph currentGlyph, int row, int col, ref object data) {
			((FastArray<Glyph>)data).Add(currentGlyph);
		}

		/// <summary>
		/// Counts glyphs by unboxing, incrementing and reboxing the int in data. The ref parameter
		/// carries the new box back to the caller.
		/// </summary>
		private void EnumGetSelectionLength(Glyph currentGlyph, int row, int col, ref object data) {
			int i = (int)data;
			i++;
			data = i;
		}

		public Glyph[] GetSelectedGlyphs() {
			// Returns null, not an empty array, when there is no selection.
			if(selectionStart == null || selectionEnd == null) {
				return null;
			}
			// Glyphs come back in reading order, from the earlier end to the later.
			object data = new FastArray<Glyph>();
			this.EnumerateGlyphs(selectionStart, selectionEnd, ref data, new EnumGlyphCallback(EnumGetGlyphCollection));
			return ((FastArray<Glyph>)data).ToArray();
		}

		/// <summary>
		/// Returns all glyphs of the editor.
		/// </summary>
		public Glyph[] GetGlyphs() {
            // Collects every glyph in GlyphEnumerator order.
            FastArray<Glyph> glyphs = new FastArray<Glyph>();

			GlyphEnumerator enumerator = new GlyphEnumerator(this);
			foreach(Glyph glyph in enumerator) {
				glyphs.Add(glyph);
			}

			return glyphs.ToArray();
		}


		/// <summary>
		/// Return selected rows with glyphs in sbc.
		/// </summary>
		[Browsable(false)]
		public GlyphCollection[] SelectedRows {
			get {
				FastArray<GlyphCollection> rows = new FastArray<GlyphCollection>();
				// Starts from a value no row index matches, then adds a row each time the row
				// index changes. Because selected glyphs arrive in reading order, each row appears
				// once.
				int r = -2;
				foreach(Glyph g in this.GetSelectedGlyphs()) {
					if(r != g.GlyphCollection.Row) {
						r = g.GlyphCollection.Row;
						rows.Add(g.GlyphCollection);
					}
				}
				return rows.ToArray();
			}
		}

		/// <summary>
		/// Gets or sets selection length.
		/// </summary>
		[DefaultValue(0)]
		[Browsable(false)]
		public int SelectionLength {
			get {
				// Counts by enumerating the selection. The result is zero when either end is
				// missing.
				if(selectionStart == null || selectionEnd == null) {
					return 0;
				}

				object i = 0;
				this.EnumerateGlyphs(selectionStart, selectionEnd, ref i, new EnumGlyphCallback(EnumGetSelectionLength));
				return (int)i;
			}
			set {
				// Zero clears both ends.
				if(value == 0) {
					this.SetEndGlyph(null);
					this.SetStartGlyph(null);
					return;
				}

				// Without a start glyph, the selection begins at the first glyph of row 0. If that
				// row is empty, nothing is selected.
				if(selectionStart == null) {
					if(Rows.Count > 0 && Rows[0].Count > 0) {
						this.SetStartGlyph(Rows[0][0]);
					}
					else {
						return;
					}
				}

				// Walks value - 1 glyphs forward from the start, moving to index 0 of the next row
				// when a row ends, and stops at the last row. Position.Y is read as the row index.
				// Example: start at index 1 of a 3-glyph row 0, a 2-glyph row 1, value 4. The walk
				// visits row0[2], row1[0] and row1[1], so the end is row1[1].
				value--;
				PointF pt = selectionStart.Position;
				Glyph last = selectionStart;
				int index = last.Index;
				int count = last.GlyphCollection.Count;
				int rowIndex = (int)pt.Y;
				while(value != 0) {
					value--;
					index++;
					if(count <= index) {
						index = 0;
						rowIndex++;
						if(rowIndex >= this.Rows.Count) {
							break;
						}
						count = this.Rows[rowIndex].Count;
					}
					last = this.Rows[rowIndex][index];
				}
				this.SetEndGlyph(last);
			}
		}
		#endregion

		#region Selection
		private void ValidateSelection(Glyph currentGlyph, ValidateSelectionArgs e) {
			// Once a glyph has set the Terminate property, later glyphs are not asked again.
			if(e.Properties["Terminate"] != null) {
				return;//zbytecne znovu validovat
			}
			currentGlyph.ValidateSelection(e);
		}

		//----------------------------------
		private void EnumSetHightlight(Glyph currentGlyph, int row, int col, ref object data) {
			currentGlyph.IsSelected = (bool)data;
		}

		//----------------------------------
		private void HightlightSelection(Glyph oldStart, Glyph newStart, Glyph oldEnd, Glyph newEnd) {
			// With AutoHighlight off, selection changes made here do not touch IsSelected flags.
			if(!AutoHighlight) {
				return;
			}
			// When both ends move, the old range is cleared and the last block flags the whole new
			// range.
			if(oldStart != newStart && oldStart != null && newEnd != oldEnd && oldEnd != null) {
				this.ResetSelection();
				oldStart = null;
				oldEnd = null;
			}
			// Only the strip between the old and new start changes. It is flagged when the new
			// start is earlier (the range grows) and unflagged when it is later (the range
			// shrinks). The new start lies in that strip, so it is flagged again afterwards.
			if(oldStart != newStart && oldStart != null) {
				// An old end already removed from the editor is skipped.
				if(oldStart.Editor != null) {
					object data = BaltieEditorControl.FirstGlyph(oldStart, newStart) == newStart;
					EnumerateGlyphs(oldStart, newStart, ref data, new EnumGlyphCallback(EnumSetHightlight));
				}
				newStart.IsSelected = true;
			}
			// Same for the end, with the test reversed: the strip is flagged when the old end
			// comes first, meaning the end moved later.
			if(oldEnd != newEnd && oldEnd != null) {
				if(oldEnd.Editor != null) {
					object data = BaltieEditorControl.FirstGlyph(oldEnd, newEnd) == oldEnd;
					EnumerateGlyphs(oldEnd, newEnd, ref data, new EnumGlyphCallback(EnumSetHightlight));
				}
				newEnd.IsSelected = true;
			}
			// With no previous value on either end, the whole new range is flagged.
			if(oldEnd == null || oldStart == null) {
				object data = true;
				EnumerateGlyphs(newStart, newEnd, ref data, new EnumGlyphCallback(EnumSetHightlight));
			}
		}

		/// <summary>
		/// Redraw controller.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public IRedrawController RedrawController {
			// Direct outside updates, cached during BeginUpdate and fake during
			// BeginMassiveUpdate. The Invalidate methods send their rectangles here.
			get {
				return this.redrawController;
			}
		}

		/// <summary>
		/// Gets or sets selection start glyph.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Glyph SelectionStart {
			get {
				return this.selectionStart;
			}
			set {
				// Throws on null. The new glyph is passed as the end when there is no end or the
				// end is earlier, otherwise as the start. SetSelection orders the pair in either
				// case.
				if(value == null) {
					throw new ArgumentNullException("value");
				}
				if(this.selectionStart != value) {
					if(this.selectionEnd == null || BaltieEditorControl.FirstGlyph(this.selectionEnd, value) == this.selectionEnd) {
						this.SetEndGlyph(value);
					}
					else {
						this.SetStartGlyph(value);
					}
				}
			}
		}
		
		/// <summary>
		/// Neni vyuzivano.
		/// </summary>
		[DefaultValue(true)]
		public bool Selectable {
			get {
				return GetStyle(ControlStyles.Selectable);
			}
			set {
				SetStyle(ControlStyles.Selectable, true);
			}
		}


		/// <summary>
		/// Gets or sets selection end.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		public Glyph SelectionEnd {
			get {
				return selectionEnd;
			}
			set {
				// Throws on null. The glyph replaces the end when the start is earlier or missing,
				// and the start otherwise. SetSelection orders the pair.
				if(value == null) {
					throw new ArgumentNullException("value");
				}
				if(this.selectionEnd != value) {
					if(this.selectionStart == null || BaltieEditorControl.FirstGlyph(this.selectionStart, value) == this.selectionStart) {
						this.SetEndGlyph(value);
					}
					else {
						this.SetStartGlyph(value);
					}
				}
			}
		}

		/// <summary>
		/// Forgets both ends without touching IsSelected flags, unlike ResetSelection.
		/// </summary>
		public void InternalResetSelection() {
			selectionEnd = null;
			selectionStart = null;
		}

		/// <summary>
		/// Reset selection.
		/// </summary>
		public void ResetSelection() {
			SetSelection(null, null);
		}

		/// <summary>
		/// Set selection.
		/// </summary>
		/// <param name="glyphs">Glyph array to set as selection.</param>
		/// <param name="validate">If the selection is validated.</param>
		public void SetSelection(Glyph[] glyphs, bool validate) {
			// Only the first and last array elements are used. A null or empty array clears the
			// selection.
			if(glyphs == null || glyphs.Length == 0) {
				SetSelection(null, null, validate);
			}
			else {
				SetSelection(glyphs[0], glyphs[glyphs.Length - 1], validate);
			}
		}

		public void SetSelection(Glyph[] glyphs) {
			SetSelection(glyphs, true);
		}

		/// <summary>
		/// Set selection.
		/// </summary>
		/// <param name="start">Start seleceted glyph.</param>
		/// <param name="end">End selected glyph.</param>
		public void SetSelection(Glyph start, Glyph end) {
			SetSelection(start, end, true);
		}

		/// <summary>
		/// Set selection.
		/// </summary>
		/// <param name="start">Start selected glyph.</param>
		/// <param name="end">End selected glyph.</param>
		/// <param name="validate">If the selection is validated.</param>
		public void SetSelection(Glyph start, Glyph end, bool validate) {
			object data;
			// With a missing end, the current range is unflagged and the arguments are stored as
			// they are, so one end may stay set while the other is null.
			if(start == null || end == null) {
				data = false;
				EnumerateGlyphs(SelectionStart, selectionEnd, ref data, new EnumGlyphCallback(EnumSetHightlight));
				selectionStart = start;
				selectionEnd = end;
				return;
			}
			// Glyphs outside a row, or in different editors, leave the selection unchanged.
			if(start.GlyphCollection == null || end.GlyphCollection == null || end.Editor != start.Editor) { //nepovoleny selection
				return;
			}
			Glyph first = BaltieEditorControl.FirstGlyph(start, end);
			Glyph last = first == start ? end : start;

			// A selection may not cross a row region boundary. When start is the earlier glyph,
			// the end moves back to the last glyph of the last row in start's region. Otherwise
			// the beginning moves forward to the first glyph of the first row of start's region.
			// Example: start in a region covering rows 2-4 and end in row 7 gives a selection that
			// ends at the last glyph of row 4.
			if(first.GlyphCollection.RowRegion != last.GlyphCollection.RowRegion) { //prekreslovani
				if(first == start) {
					int index = first.Row;
					GlyphCollection newLast = first.GlyphCollection;
					for(; index < rows.Count; index++) {
						if(rows[index].RowRegion != first.GlyphCollection.RowRegion) {
							break;
						}
						newLast = rows[index];
					}
					last = newLast[newLast.Count - 1];
				}
				else {
					int index = start.Row;
					GlyphCollection newFirst = start.GlyphCollection;
					for(; index >= 0; index--) {
						if(rows[index].RowRegion != start.GlyphCollection.RowRegion) {
							break;
						}
						newFirst = rows[index];
					}
					first = newFirst[0];
				}
			}
			//automaticke vybrani na konce na zadnych podezrelych znaczkach a oprava
			if(validate && rows.HasGlyphs) {
				// Validation lets the glyphs in the range widen it, for example to take in a whole
				// block.
				ValidateSelectionArgs args  = new ValidateSelectionArgs(first, last);
				EnumerateValidateSelection(first, last, args);

				first = args.FirstGlyph;
				last = args.LastGlyph;
			}
			// Highlighting runs before the fields change because it needs the old ends to find
			// what changed.
			this.HightlightSelection(selectionStart, first, selectionEnd, last);
			selectionStart = first;
			selectionEnd = last;
		}


		/// <summary>
		/// Validates selection between the glyphs.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="args"></param>
		private void EnumerateValidateSelection(Glyph from, Glyph to, ValidateSelectionArgs args) {
			// Nothing happens for missing or detached glyphs.
			if(from == null || to == null || from.GlyphCollection == null || to.GlyphCollection == null) {
				return;
			}
			Glyph first = BaltieEditorControl.FirstGlyph(from, to);
			Glyph last = first == from ? to : from;
			Glyph current = first;
			// Starts one before the first glyph because the loop increments before use. A
			// one-glyph range therefore still validates that glyph.
			int currentIndex = first.Index - 1;
			int currentRow = first.Row;
			int lastIndex = last.Index;
			int lastRow = last.Row;

			//automaticke vybrani na konce na zadnych podezrelych znaczkach a oprava
			object data = DesignerVariables["Behavior.CatchWholeBlock"];
			// A missing CatchWholeBlock entry counts as true. When it is false, the last glyph
			// simply follows the walk, so the range stays as given.
			bool catchWholeBlock = data == null || (bool)data;
			do {
				currentIndex++;
				// At a row's end the walk moves to index 0 of the next row. It stops once the rows
				// run out.
				if(current.GlyphCollection.Count <= currentIndex) {
					currentIndex = 0;
					currentRow++;
					if(rows.Count <= currentRow) {
						return;
					}
				}
				if(rows[currentRow].Count > 0) {
					current = rows[currentRow][currentIndex];
					if(catchWholeBlock) {
						ValidateSelection(current, args);
					}
					else {
						args.LastGlyph = current;
					} 
					// When a glyph pushed LastGlyph past the current position, the walk jumps
					// there and skips the glyphs in between.
					if(args.LastGlyph != current) {
						int i = args.LastGlyph.Index;
						int r = args.LastGlyph.Row;
						if((r > currentRow || (r == currentRow && i > currentIndex))) {
							current = args.LastGlyph;
							currentRow = r;
							currentIndex = i;
						}
					}
				}
			} while(lastRow > currentRow || (lastRow == currentRow && currentIndex < lastIndex));
		}
		#endregion

		/// <summary>
		/// Vytvori snapshot.
		/// </summary>
		/// <returns></returns>
		public Snapshot CreateSnapshot() {
			// Builds the snapshot from all glyphs in enumerator order.
			return Snapshot.FromGlyphs(new GlyphEnumerator(this));
		}


		#region Scrolling

		/// <summary>
		/// Scroll to specifed line.
		/// </summary>
		/// <param name="line">0-based line number</param>
		public void EnsureVisible(int line) {
			EnsureVisible(line, 0);
		}

		/// <summary>
		/// Scroll to specified line and column.
		/// </summary>
		/// <param name="line">0-based line number</param>
		/// <param name="column">0-based column number. All columns have same width</param>
		public void EnsureVisible(int line, int column) {
			// Defaults to a target five columns wide and one row high.
			EnsureVisible(line, column, 5, 1);
		}

		/// <summary>
		/// Scrolls control so desired position is visible. All paramenters are in logical coords.
		/// </summary>
		/// <param name="line">Line number</param>
		/// <param name="column">Column number</param>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		public void EnsureVisible(int line, int column, int width, int height) {
			// Width and height arrive in grid cells and are converted to pixels at the current
			// zoom.
			width = (int)Math.Ceiling(width * this.EditorGridWidth*this.zoom);
			height = (int)Math.Ceiling(height * this.EditorGridHeight*this.zoom);
			Point p;
			Point off = this.AutoScrollMarginPosition;
			// Starts from the current position, so an axis that needs no scrolling keeps it.
			p = new Point(-off.X, -this.AutoScrollMarginPosition.Y);

			line = (int)Math.Floor(line * this.EditorGridHeight * this.zoom);
			column = (int)Math.Floor(column * this.EditorGridWidth *this.zoom);

			// Left of the view: scroll so the column sits at the left edge. Right of the view:
			// scroll so its right side meets the client's right edge.
			if(column + AutoScrollMarginPosition.X < 0) {
				p.X = column;
			}
			else if(column + width + AutoScrollMarginPosition.X - this.ClientSize.Width > 0) {
				p.X = column + width - this.ClientSize.Width;
			}

			// Same vertically: rows above the view go to the top edge, and rows below end at the
			// bottom edge.
			if(line + AutoScrollMarginPosition.Y < 0) {
				p.Y = line;
			}
			else if(line + this.EditorGridHeight + AutoScrollMarginPosition.Y - this.ClientSize.Height > 0) {
				p.Y = line + (int)(this.EditorGridHeight * this.zoom) - this.ClientSize.Height;
			}
			if(this.AutoScrollMarginPosition != p) {
				// Row snapping is disabled around the assignment so the position is applied
				// exactly.
				this.checkScrollPosition = false;
				this.AutoScrollMarginPosition = p;
				this.checkScrollPosition = true;
			}
		}

		/// <summary>
		/// Does nothing without an active glyph.
		/// </summary>
		public void EnsureVisible() {
			if(activeGlyph != null) {
				this.EnsureVisible(activeGlyph);
			}
		}

		/// <summary>
		/// With onFirstRow, scrolls so the glyph's row is at the top and keeps the horizontal
		/// position. Otherwise it just makes the glyph visible.
		/// </summary>
		public void EnsureVisible(Glyph glyph, bool onFirstRow) {
			if(onFirstRow) {
				Point p;
				Point off = this.AutoScrollMarginPosition;
				p = new Point(-off.X, -this.AutoScrollMarginPosition.Y);
				p.Y = (int)Math.Floor(glyph.Row * this.EditorGridHeight * this.zoom);
				if(this.AutoScrollMarginPosition != p) {
					this.checkScrollPosition = false;
					this.AutoScrollMarginPosition = p;
					this.checkScrollPosition = true;
				}
			}
			else {
				this.EnsureVisible(glyph);
			}
		}

		public void EnsureVisible(Glyph glyph) {
			// Throws for a glyph that belongs to another editor or to none.
			if(glyph.Editor != this) {
				throw new ArgumentOutOfRangeException("glyph", glyph, string.Empty);
			}
			Point pt = glyph.Bounds.Location;
			this.EnsureVisible(pt.Y/this.EditorGridHeight, pt.X/this.EditorGridWidth, (int)Math.Ceiling(glyph.Width), this.EditorGridHeight);
		}

		#endregion

		/// <summary>
		/// Replaces the end and keeps the start. SetSelection reorders the pair if needed.
		/// </summary>
		private void SetEndGlyph(Glyph glyph) {
			SetSelection(selectionStart, glyph);
		}

		private void SetStartGlyph(Glyph glyph) {
			SetSelection(glyph, selectionEnd);
		}

		internal void ShowBallonToolTip(Glyph glyph, string message) {
			// Throws on null. The glyph is scrolled into view.
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			this.EnsureVisible(glyph);
		}

		/// <summary>
		/// Designer variable for enabling/disabling highlighting.
		/// </summary>
		public bool AutoHighlight {
			// Read by HightlightSelection. The note on IsReadOnly about the stored value applies
			// here too.
			get {
				return (bool)DesignerVariables["Behavior.AutoHighlight"];
			}
			set {
				DesignerVariables["Behavior.AutoHighlight"] = value;
			}
		}

		//----------------------------------
		/// <summary>
		/// Událost vyvolaná přidáním ikonky.
		/// </summary>
		public event GlyphEventHandler GlyphAdded {
			add {
				OnGlyphAdded += value;
			}
			remove {
				OnGlyphAdded -= value;
			}
		}
		//----------------------------------
		/// <summary>
		/// Událost vyvolaná při smazání ikonky.
		/// </summary>
		public event GlyphEventHandler GlyphRemoved {
			add {
				OnGlyphRemoved += value;
			}
			remove {
				OnGlyphRemoved -= value;
			}
		}

		#region Margin logic
		/// <summary>
		/// Gets or sets fake margin height.
		/// </summary>
		[DefaultValue(9)]
		[Category("Appearance")]
		public int FakeMarginHeight {
			get {
				return fakeMarginHeight;
			}
			set {
				// Outside an update, the scroll maximum is adjusted right away. During one, only
				// the field changes, and the next SetAutoScrollMaximum picks it up.
				if(value != fakeMarginHeight) {
					if(!IsUpdating) {
						this.AutoScrollMaximum = new Size(this.AutoScrollMaximum.Width - this.fakeMarginWidth + value, this.AutoScrollMaximum.Height - this.fakeMarginHeight + value);
					}
					this.fakeMarginHeight = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets fake margin width.
		/// </summary>
		[DefaultValue(9)]
		[Category("Appearance")]
		public int FakeMarginWidth {
			get {
				return fakeMarginWidth;
			}
			set {
				if(value != fakeMarginWidth) {
					if(!IsUpdating) {
						this.AutoScrollMaximum = new Size(AutoScrollMaximum.Width - this.fakeMarginWidth + value, AutoScrollMaximum.Height - this.fakeMarginHeight + value);
					}
					this.fakeMarginWidth = value;
				}
			}
		}

		/// <summary>
		/// Outside an update, the maximum is the content size plus the fake margins, the toolbar
		/// margin and FakeRow spare rows. Example: content 400x290, fake margins 9, toolbar margin
		/// 14x0 and FakeRow 3 give 423x386. During an update the content size is stored and
		/// EndUpdate applies it.
		/// </summary>
		protected void SetAutoScrollMaximum(int width, int height) {
			if(!IsUpdating) {
				this.UpdateAutoScrollPage();
				AutoScrollMaximum = new Size(width + fakeMarginWidth + this.AutoScrollMargin.Width, height + fakeMarginHeight + this.AutoScrollMargin.Height + this.FakeRow * this.EditorGridHeight); 
			}
			else {
				setAutoScrollMinSizeAfterEndUpdate = true;
				newScrollMinSize = new Size(width, height);
			}
		}
		#endregion

		/// <summary>
		/// Zjisti, zda-li se provadi BeginUpdate/EndUpdate
		/// </summary>
		public bool IsUpdating {
			get {
				// True while any BeginUpdate or BeginMassiveUpdate is unmatched.
				return !(updateCount == 0);
			}
		}

		/// <summary>
		/// Gets rows. Unsafe, directly operate on Row collection. ;-)
        /// </summary>
		[Browsable(false)]
		public RowCollection Rows {
			// Returns the live collection. LoadCode replaces it with a new one, so a held
			// reference goes stale after a reload.
			get {
				return rows;
			}
		}


		public void EnumerateGlyphs(Glyph from, Glyph to, ref object data, EnumGlyphCallback function) {
			// Calls function for each glyph from the earlier of the two to the later in reading
			// order, passing the row and index. Nothing is called if either glyph is missing or
			// detached.
			if(from == null || to == null || from.GlyphCollection == null || to.GlyphCollection == null) {
				return;
			}
			Glyph first = BaltieEditorControl.FirstGlyph(from, to);
			Glyph last = first == from ? to : from;
			Glyph current = first;
			int iCurrent = first.Index;
			int rCurrent = first.GlyphCollection.Row;

			function(current, rCurrent, iCurrent, ref data);
						
			while(current != last) {
				iCurrent ++;
				// Past the end of the current glyph's row, the walk moves to the next row. It
				// returns when the rows run out.
				if(current.GlyphCollection.Count <= iCurrent) {
					iCurrent = 0;
					rCurrent ++;
					if(rCurrent < 0) {
						break;
					}
					if(rows.Count <= rCurrent) {
						return;
					}
				}

				// Indices that do not exist in the current row are skipped, so empty rows are
				// passed over until the index wraps again.
				if(rCurrent >= 0 && rCurrent < rows.Count && rows[rCurrent].Count > iCurrent && iCurrent >= 0) {
					current = rows[rCurrent][iCurrent];
					function(current,rCurrent, iCurrent,  ref data);
				}
			}
		}

		#region Static graphics
		/// <summary>
		/// Draws sourceCursor onto a copy of background, optionally crossed out, and turns the
		/// result into a cursor whose hotspot is hotSpot. Throws for a negative hotspot or a null
		/// background; background itself is left unchanged.
		/// </summary>
		internal static Cursor CreateCursor(Cursor sourceCursor, Bitmap background, bool cancel, Color cancelPenColor, Point hotSpot) {
			Size size;
			int x, y;
			Cursor cursor;
			if(hotSpot.X < 0 || hotSpot.Y < 0) {
				throw new ArgumentOutOfRangeException("hotSpot", hotSpot, string.Empty);
			}

			if(background == null) {
				throw new ArgumentNullException("background");
			}

			using(Bitmap tempBitmap = (Bitmap)background.Clone()) {
				size = XCursorUtility.GetCursorHotspot(sourceCursor) ;
				// The halves cancel because the copy has the background's size. That leaves x =
				// hotSpot.X minus the width returned by GetCursorHotspot, and y likewise minus its
				// height and 2 more. With hotSpot (20,15) and (1,1) returned, the source cursor is
				// drawn at (19,12).
				x = tempBitmap.Width/2 - size.Width - (background.Width/2 - hotSpot.X);
				y = tempBitmap.Height/2 - size.Height - 2 - (background.Height/2 - hotSpot.Y);
				using(Graphics komboGraphics = Graphics.FromImage(tempBitmap)) {
					komboGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					// The cancel cross is two diagonals over the full width, limited in height to
					// one default grid row.
					if(cancel && !cancelPenColor.IsEmpty) {
						using(Pen pen = new Pen(cancelPenColor, 2F)) {
							komboGraphics.DrawLine(pen, -1, -1, background.Width - 1, Math.Min(background.Height, BaltieEditorControl.DefaultEditorGridHeight) - 1);
							komboGraphics.DrawLine(pen, -1, Math.Min(background.Height, BaltieEditorControl.DefaultEditorGridHeight) - 1, background.Width - 1, -1);
						}
					}
					sourceCursor.Draw(komboGraphics, new Rectangle(x, y, sourceCursor.Size.Width, sourceCursor.Size.Height));
				}
				cursor = XCursorUtility.CreateCursorFromBitmap(tempBitmap, (uint)hotSpot.X, (uint)hotSpot.Y);
			}

			return cursor;
		}
		#endregion

		#region Update
		/// <summary>
		/// After calling begin update editor will draw redrawController will be used.
		/// </summary>
		public void BeginMassiveUpdate() {
			// Window redraw is switched off only on the switch to the fake controller, and only
			// when a handle exists. Later nested calls just count.
			lock(updateSync) {
				if(!this.IsDisposed && this.IsHandleCreated && !object.ReferenceEquals(this.fakeRedrawController, this.redrawController)) {
					MELMEREN.Win32.Utilities.SetRedraw(this, false);
				}
				// The fake controller replaces a cached one even inside BeginUpdate. EndUpdate
				// then repaints the whole control instead of a collected rectangle.
				this.redrawController = fakeRedrawController;
				updateCount++;
			}
		}
		/// <summary>
		/// After calling BeginUpdate(), any invalidation of glyphs/lines is 
		/// cached until EndUpdate is called.
		/// </summary>
		public void BeginUpdate() {
			lock(updateSync) {
				// Only the outermost call switches to the cached controller. Nested calls keep
				// whatever is active, including the fake one.
				if(updateCount == 0) {
					this.redrawController = cachedRedrawController;
				}
				updateCount++;
			}
		}

		/// <summary>
		/// Remeasures the glyph, or postpones remeasuring until EndUpdate when updating.
		/// </summary>
		internal void RemeasureGlyph(Glyph glyph) {
			// Outside an update, the glyph is measured with a fresh Graphics. A changed width
			// resizes the scroll range, and the row is repainted from the glyph onward because the
			// following glyphs shift.
			if(!IsUpdating) {
				using(Graphics g = this.CreateGraphics()) {
					glyph.NeedRemeasure = false;
					double d = glyph.MeasureGlyph(g);
					if(glyph.Width != d) {
						glyph.SetWidth(d);
						this.CalcLongestLine();
					}
					InvalidateLineToEnd(glyph);
				}
			}
			else {
				// During an update the glyph is only flagged, and EndUpdate remeasures flagged
				// glyphs.
				if(!glyph.NeedRemeasure) {
					glyph.NeedRemeasure = true;
				}
				remeasureAfterEndUpdate = true;
			}
		}


		/// <summary>
		/// Invalidate editor area from visible area of specified row to the end.
		/// </summary>
		/// <param name="value">Row to paint</param>
		public void InvalidateLinesFromRow(GlyphCollection value) {
			if(value == null) {
				throw new ArgumentNullException("value");
			}
			// Skipped when the current controller reports IsNull.
			if(RedrawController.IsNull) {
				return;
			}
			this.InvalidateLinesFromRow(value.Row);
		}

		/// <summary>
		/// Invalidate editor area from visible area of specified row to the end.
		/// </summary>
		/// <param name="row">Index of row to paint</param>
		public void InvalidateLinesFromRow(int row) {
			if(row < 0) {
				throw new ArgumentOutOfRangeException("row", row, string.Empty);
			}
			if(RedrawController.IsNull) {
				return;
			}
			// Repaints from one pixel above the row to the bottom of the control, at full width.
			// Row 3 starts at logical y 86.
			int y = row * this.EditorGridHeight;
			Rectangle rect = new Rectangle(0, y - 1, 0,0) ;
			rect = LogicalToViewport(rect);
			rect.X = 0;
			rect.Width = Width;
			rect.Height = Height - rect.Y;
			RedrawController.UnionBounds(rect);			
		}
		//----------------------------------
		/// <summary>
		/// Invalidate editor area from visible area of the glyph to the end.
		/// </summary>
		/// <param name="glyph">Glyph</param>
		public void InvalidateLineToEnd(Glyph glyph) {
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			if(RedrawController.IsNull) {
				return;
			}
			Point pt = glyph.Bounds.Location;
			// Covers the glyph from 3 units to its left and a pixel above and below, out to the
			// right edge of the control, since a change in width moves everything after it.
			Rectangle rect = new Rectangle(pt.X - 3, pt.Y - 1, 0, this.EditorGridHeight + 2);
			rect = LogicalToViewport(rect);
			rect.Width = Width - rect.X;
			RedrawController.UnionBounds(rect);
		}

		public void InvalidateLines(int from, int to) {
			// Throws when from is after to. Each row goes through InvalidateLine, which throws for
			// rows outside the collection.
			if(from > to) {
				throw new ArgumentOutOfRangeException("from", from, string.Empty);
			}
			if(!RedrawController.IsNull) {
				while(from <= to) {
					InvalidateLine(from);
					from++;
				}
			}
		}

		public event BuildingContextMenuEventHandler BuildingContextMenu {
			add {
				buildingContextMenuHandler += value;
			}
			remove {
				buildingContextMenuHandler -= value;
			}
		}

		/// <summary>
		/// Lets handlers add items for the glyphs the menu is built for.
		/// </summary>
		protected internal virtual void OnBuildingContextMenu(Glyph[] glyphs, System.Windows.Forms.ContextMenu contextMenu) {
			if(buildingContextMenuHandler != null) {
				buildingContextMenuHandler(this, new BuildingContextMenuEventArgs(glyphs, contextMenu));
			}
		}

		/// <summary>
		/// Comment selected glyphs
		/// </summary>
		public void CommentSelection(Glyph[] glyphs) {
			// Throws on null. The first and last elements give the row range.
			if(glyphs == null) {
				throw new ArgumentNullException("glyphs");
			}
			this.CommentSelection(glyphs[0], glyphs[glyphs.Length - 1]);
		}

		/// <summary>
		/// Brush of the background color.
		/// </summary>
		public Brush BackBrush {
			get {
				// Created on the first read after construction or after a BackColor change.
				if(backBrush == null) {
					backBrush = new SolidBrush(BackColor);
				}
				return backBrush;
			}
		}

		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			if(backBrush != null) {
				backBrush.Dispose();
			}
			backBrush = null;
			// A massive update with the remeasure flag set makes the outermost EndUpdate remeasure
			// every glyph and repaint the whole control. The Font, ForeColor and style handlers
			// below use the same pattern.
			BeginMassiveUpdate();
			this.remeasureAfterEndUpdate = true;
			this.EndUpdate();
		}

		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			BeginMassiveUpdate();
			this.remeasureAfterEndUpdate = true;
			this.EndUpdate();
		}

		protected override void OnForeColorChanged(EventArgs e) {
			base.OnForeColorChanged(e);
			BeginMassiveUpdate();
			this.remeasureAfterEndUpdate = true;
			this.EndUpdate();
		}

		protected override void OnStyleChanged(EventArgs e) {
			base.OnStyleChanged(e);
			BeginMassiveUpdate();
			this.remeasureAfterEndUpdate = true;
			this.EndUpdate();
		}

		/// <summary>
		/// Flags every glyph for remeasuring and lets each react, inside one massive update, so the
		/// work happens once at EndUpdate. Designer variable changes come here too.
		/// </summary>
		private void FireSystemSettingsChanged(EventArgs e) {
			BeginMassiveUpdate();
			for(int i = 0; i < rows.Count; i++) {
				for(int j = 0; j < rows[i].Count; j++) {
					rows[i][j].NeedRemeasure = true;
					rows[i][j].OnSystemColorsChanged(e);
				}
			}
			EndUpdate();
		}

		protected override void OnSystemColorsChanged(EventArgs e) {
			base.OnSystemColorsChanged(e);
			this.FireSystemSettingsChanged(e);
		}

		/// <summary>
		/// Mark lines as commented. Use selection as input.
		/// </summary>
		/// <seealso cref="SelectionStart"/>
		public void CommentSelection() {
			this.CommentSelection(SelectionStart, SelectionEnd);
		}

		/// <summary>
		/// Mark lines as commented
		/// </summary>
		public void CommentSelection(Glyph start, Glyph end) {
			// Runs inside an update and one undo operation. The finally block closes both even
			// when an insert throws.
			BeginUpdate();
			undoRedoEngine.BeginUndoRedoOperation();
			try {
				if(start != null && end != null) {
					// The selection is cleared first so highlight state is not left on glyphs that
					// move.
					this.SetSelection(null, null);
					GlyphCollection row1 = start.GlyphCollection;
					GlyphCollection row2 = end.GlyphCollection;
					for(int i = row1.Row, maxrow = row2.Row; i <= maxrow; i++) {
						// A new comment glyph is created for each row, since one glyph lives in
						// one row.
						Glyph comment = GlyphFactory.CreateInstance(new MELMEREN.Baltie4.IconCode.LineCommentCommand());
						GlyphCollection glyphs = rows[i];
						if(glyphs.CanInsertGlyph(comment, 0)) {
							int pos = 0;
							// Skips leading glyphs that refuse to have the comment placed before
							// them.
							for(; pos < glyphs.Count && !glyphs[pos].CanInsertBefore(comment); pos++) {
							}
							// If every glyph refused and the row ends with an EndOfLineGlyph, no
							// comment is inserted, keeping the end of line last.
							if(!(glyphs.Count == pos && glyphs.Count > 0 && glyphs[glyphs.Count - 1] is EndOfLineGlyph)) {
								glyphs.Insert(pos, comment);
							}
						}
					}
					// Reselects the whole rows, from the first glyph of the first row to the last
					// glyph of the last row.
					this.SetSelection(row1[0], row2[row2.Count - 1]);
				}
			}
			finally {
				undoRedoEngine.EndUndoRedoOperation();
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Uncomment specified glyphs.
		/// </summary>
		public void UncommentSelection(Glyph[] glyphs) {
			if(glyphs == null) {
				throw new ArgumentNullException("glyphs");
			}
			this.UncommentSelection(glyphs[0], glyphs[glyphs.Length - 1]);
		}

		public void UncommentSelection() {
			this.UncommentSelection(SelectionStart, SelectionEnd);
		}

		public void UncommentSelection(Glyph start, Glyph end) {
			// Removes a leading LineCommentCommand glyph from each row in the range.
			BeginUpdate();
			if(start != null && end != null) {
				this.SetSelection(null, null);
				GlyphCollection row1 = start.GlyphCollection;
				GlyphCollection row2 = end.GlyphCollection;
				for(int i = row1.Row, maxrow = row2.Row; i <= maxrow; i++) {
					if(rows[i][0].IconCommand is MELMEREN.Baltie4.IconCode.LineCommentCommand) {
						rows[i].RemoveAt(0);
					}
				}
				// If removing the comment emptied the last row, the selection ends at the row
				// above. When that row is also the first row, the selection stays cleared.
				if(row2.Count > 0) {
					this.SetSelection(row1[0], row2[row2.Count - 1]);
				}
				else {
					// The last line is empty (except comment)
					if(row1 != row2) {
						row2 = this.rows[row2.Row - 1];
						this.SetSelection(row1[0], row2[row2.Count - 1]);
					}
				}
			}
			EndUpdate();
		}

		/// <summary>
		/// Invalidates the specified row.
		/// </summary>
		/// <param name="row">Row index.</param>
		public void InvalidateLine(int row) {
			// Throws for rows outside the collection. The rectangle covers the row plus a pixel
			// above and below, from the content's left edge to the control's right edge.
			if(row < 0 || row >= rows.Count) {
				throw new ArgumentOutOfRangeException("row", row, string.Empty);
			}
			if(RedrawController.IsNull) {
				return;
			}
			Rectangle rect = new Rectangle(0, row * this.EditorGridHeight - 1, 0, this.EditorGridHeight + 2);
			rect = LogicalToViewport(rect);
			rect.Width = Width - rect.X;
			RedrawController.UnionBounds(rect);
		}
		//----------------------------------
		/// <summary>
		/// Invalidates the specified logical rectangle.
		/// </summary>
		/// <param name="rectangle">Logical rectangle.</param>
		public void InvalidateGlyph(Rectangle rectangle) {
			// Maps a logical rectangle to the viewport and adds it to the current controller.
			if(RedrawController.IsNull) {
				return;
			}
			rectangle = LogicalToViewport(rectangle);
			RedrawController.UnionBounds(rectangle);
		}


		/// <summary>
		/// Ends update started by BeginUpdate or BeginMassiveUpdate.
		/// </summary>
		public void EndUpdate() {
			lock(updateSync) {
				// An unmatched call never takes the count below zero, but with the count at zero
				// it still runs the flush below.
				if(updateCount > 0) {
					updateCount--;
				}
				if(updateCount == 0) {
					// EndUpdateFired is raised before the deferred work.
					if(OnEndUpdateFired != null) {
						OnEndUpdateFired(this, EventArgs.Empty);
					}
					// A massive update remeasures every glyph, a normal one only flagged glyphs.
					// The controller is still the cached one at this point, so line invalidations
					// from a partial remeasure are collected and flushed below. Any pending scroll
					// size is dropped because remeasuring sets the size itself.
					if(remeasureAfterEndUpdate) {
						this.remeasureAfterEndUpdate = false;
						if(object.ReferenceEquals(redrawController, fakeRedrawController)) {
							RemeasureContent(true);
						}
						else {
							RemeasureContent(false);
						}
						setAutoScrollMinSizeAfterEndUpdate = false;
					}

					// Restarts comment highlighting once for all changes made during the update.
					if(calcCommentSections) {
						calcCommentSections = false;
                        if(CommentHighlightJobDriverInstance != null) {
							CommentHighlightJobDriverInstance.Restart();
						}
					}

					// Applies a scroll size requested during the update. SetAutoScrollMaximum now
					// runs immediately because the count is zero.
					if(setAutoScrollMinSizeAfterEndUpdate) {
						this.SetAutoScrollMaximum(newScrollMinSize.Width, newScrollMinSize.Height);
						setAutoScrollMinSizeAfterEndUpdate = false;
					}
					// After a massive update, window redraw is switched back on and the whole
					// control is repainted. Otherwise the collected rectangle is invalidated.
					if(object.ReferenceEquals(redrawController, fakeRedrawController)) {
                        if(this.IsHandleCreated && !this.IsDisposed) {
                        MELMEREN.Win32.Utilities.SetRedraw(this, true);
						this.Invalidate();
                        }
					}
					else {
                        RedrawController.Invalidate();
					}
					// Back to direct invalidation until the next update.
					redrawController = directRedrawController;
				}
			}
		}
		#endregion


		
		#region Find & Remeasure
		//----------------------------------
		private void RemeasureContent() {
			this.RemeasureContent(false);
		}
		//----------------------------------
		private void RemeasureContent(bool entire) {
			// During an update this only sets the flag for EndUpdate. Measuring needs a handle, so
			// before the handle exists nothing happens, and OnCreateControl calls this again.
			if(IsUpdating) {
				remeasureAfterEndUpdate = true;
				return;
			}
			if(IsHandleCreated && !IsDisposed) {
				using(Graphics g = this.CreateGraphics()) {
					int current = 0;
					int rCount = 0;
					int maxWidth = 0;
					foreach(GlyphCollection row in rows) {
						current = 0;
						foreach(Glyph glyph in row) {
							// In a partial pass, only flagged glyphs are measured and their rows
							// repainted from them onward. The entire pass skips the per-row
							// repaint because the whole control is repainted.
							if(entire || glyph.NeedRemeasure) {
								glyph.NeedRemeasure = false;
								glyph.SetWidth(glyph.MeasureGlyph(g));
								if(!entire) {
									InvalidateLineToEnd(glyph);
								}
							}
							// Row width is the sum of GridWidth. The widest row and the row count
							// set the scroll maximum. Example: rows 120 and 200 wide, 2 rows and
							// zoom 1.5 give 300 by 87.
							current += glyph.GridWidth;
						}
						if(maxWidth < current) {
							maxWidth = current;
						}
						rCount ++;
					}
					SetAutoScrollMaximum((int)Math.Ceiling(maxWidth * this.zoom), (int)Math.Ceiling(rCount * this.EditorGridHeight * this.zoom));
				}
			}
		}
		/// <summary>
		/// Najde posledni ikonku z posledniho radku.
		/// </summary>
		/// <returns></returns>
		public Glyph FindLastGlyph() {
			// Scans from the bottom for the last non-empty row. Returns null when the editor has
			// no glyphs.
			for(int i = rows.Count - 1; i >= 0; i --) {
				GlyphCollection collection = rows[i];
				if(collection.Count > 0) {
					return collection[collection.Count - 1];
				}
			}
			return null;
		}

		/// <summary>
		/// Vraci nasledujici neprazdnou ikonku oproti zadane. Pokud takovou neexistuje, vraci null.
		/// </summary>
		/// <param name="glyph"></param>
		/// <returns></returns>
		public Glyph FindNextGlyph(Glyph glyph) {
			// Throws on a null glyph or one without an editor. Walks forward in the glyph's
			// editor, skipping empty rows. For the last glyph of row 2 with row 3 empty, the
			// result is the first glyph of row 4. Returns null after the last glyph.
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			if(glyph.Editor == null) {
				throw new ArgumentNullException("glyph.Editor");
			}
			GlyphCollection glyphs = glyph.GlyphCollection;
			BaltieEditorControl editor = glyph.Editor;
			int rowIndex = glyph.Row;
			int index = glyph.Index + 1;
			while(glyphs != null) {
				if(glyphs.Count > index) {
					return glyphs[index];
				}
				else if((++rowIndex) < editor.rows.Count) {
					glyphs = editor.rows[rowIndex];
					index = 0;
				}
				else {
					return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Najde, ktera ikonace se nachazi vice nahore a vlevo od druhe zadane.
		/// </summary>
		/// <param name="a">Prvni ikonace</param>
		/// <param name="b">Druha ikonace</param>
		/// <returns>Ta, ktera se nachazi vice vlevo nahore.</returns>
		public static Glyph FirstGlyph(Glyph a, Glyph b) {
			// A null argument returns the other one. Glyphs of different editors throw.
			if(a == null) {
				return b;
			}
			if(b == null) {
				return a;
			}
			if(a.Editor != b.Editor) {
				throw new ArgumentException("a");
			}
			Point p1, p2;
			p1 = a.Bounds.Location;
			p2 = b.Bounds.Location;
			// Compares bounds locations, upper first and then left first. On equal locations, b is
			// returned.
			if(p1.Y < p2.Y) {
				return a;
			}
			else if(p1.Y > p2.Y) {
				return b;
			}
			else if(p1.X < p2.X) {
				return a;
			}
			return b;
		}

		/// <summary>
		/// Computes the longest line and updates the scroll area.
		/// </summary>
		protected void CalcLongestLine() {
			// Row widths are in grid columns, so the widest row times EditorGridWidth and zoom
			// gives the scroll width: 7.5 columns at zoom 1 gives 300.
			double max = 0;
			foreach(GlyphCollection collection in rows) {
				if(max < collection.Width) {
					max = collection.Width;
				}
			}
			SetAutoScrollMaximum((int)Math.Ceiling(max * this.EditorGridWidth*this.zoom), (int)Math.Ceiling(1F * zoom * rows.Count * this.EditorGridHeight));
        }

		#endregion
		#region Paint
		/// <summary>
		/// bool --> parametr glyphu InActive (pokud je true pak povaznik)
		/// </summary>
		/// <param name="glyph">Ikonka k nastaveni</param>
		/// <param name="value">Zda ma byt ikonka InActive</param>
		public static void SetInActiveGlyph(Glyph glyph, bool value) {
			// The temporary flag marks originals during a move drag. DragDropFinished and
			// CreateGlyphsClone clear it.
			glyph.IsTemporary = value;
		}

		//----------------------------------
		#endregion
		#region Find && Replace
		/// <summary>
		/// Gets or sets find and replace strategy
		/// </summary>
		public IFindAndReplaceStrategy FindAndReplaceStrategy {
			get {
				return findAndReplaceStrategy;
			}
			set {
				findAndReplaceStrategy = value;
			}
		}
		#endregion
		#region Context menu logic
		/// <summary>
		/// Gets and sets context menu strategy.
		/// </summary>
		public IContextMenuStrategy ContextMenuStrategy {
			get {
				return contextMenuStrategy;
			}
			set {
				contextMenuStrategy = value;
			}
		}
		#endregion
		
		/// <summary>
		/// Clipboard engine.
		/// </summary>
		public ClipboardEngine ClipboardEngine {
			get {
				return clipboardEngine;
			}
		}


		/// <summary>
		/// For left mouse button only !!! (Right mouse button does not work correctly)
		/// </summary>
		/// <param name="mouseLocation"></param>
		/// <returns></returns>
		public Point InsertAt(Point mouseLocation) {
			// Uses the defaults: new rows may be added, with indentation.
			return this.InsertAt(mouseLocation, true, true);
		}

		/// <summary>
		/// Converts a logical point into an insertion position, returned as (glyph index, row).
		/// Shifting x left by half a column makes a point in a glyph's right half insert after it.
		/// With 40-wide glyphs, x 55 becomes 35 and gives index 1, while x 70 gives index 2.
		/// </summary>
		public Point InsertAt(Point mouseLocation, bool allowNewRows, bool writeIndentIfRequired) {
			mouseLocation.X -= this.EditorGridWidth/2;
			int row = mouseLocation.Y/this.EditorGridHeight;
			if(row < 0) {
				row = 0;
			}

			//SET NEW ROW
			bool newRow = false;
			// Below the last row: without allowNewRows, the result is (0, Rows.Count) and nothing
			// is added. Otherwise a row is appended there.
			if(row >= Rows.Count) {
				row = Rows.Count;
				if(!allowNewRows) {
					return new Point(0, row);
				}

				this.AddNewRow(row, writeIndentIfRequired, true);
				newRow = writeIndentIfRequired;
			}

			//SET NEW GLYPH IN NEW ROW OR BETWEEN GLYPHS
			int glyphIndex = 0;
			int glyphLocation = 0;
			if(mouseLocation.X >= glyphLocation) {
				foreach(Glyph currentGlyph in Rows[row]) {
					// Counts glyphs until the running right edge passes x, so the index is the
					// position after the glyph that contains the shifted x. A negative shifted x
					// gives 0.
					glyphLocation = glyphLocation + currentGlyph.GridWidth;
					glyphIndex++;

					//Test if location is in actual glyph and move to cursor
					if(mouseLocation.X < glyphLocation) {
						break;
					}
				}
			}

			// Corection
			if(glyphIndex > 0 && glyphIndex >= Rows[row].Count && (Rows[row][Rows[row].Count-1].State & DrawGlyphState.EndOfLine) != 0) {
				// An index past the end of a row that ends with an end-of-line glyph is moved
				// back, so insertion stays before it.
				glyphIndex--;
			}


			// Unindent glyphs at new row if necessary
			if(newRow && row > 0) {
				// On a new indented row, the indent the strategy asks for after the previous row
				// is capped at the insertion index.
				GlyphCollection prevRow = Rows[row-1];
				int indentRequired = GlyphCollection.IndentStrategyManager.DefaultIndentStrategy.GetNewLineIndent(prevRow, prevRow.Count);
				Rows[row].Indent = indentRequired > glyphIndex ? glyphIndex : indentRequired;
			}

			return new Point(glyphIndex, row);
		}

		public GlyphCollection AddNewRow() {
			return this.AddNewRow(true);
		}

		/// <summary>
		/// Appends a row at the end.
		/// </summary>
		public GlyphCollection AddNewRow(bool writeIndent) {
			return this.AddNewRow(rows.Count, writeIndent, true);
		}

		public GlyphCollection AddNewRow(int insertAtRow) {
			return this.AddNewRow(insertAtRow, true, true);
		}

		public void CaptureMouse(AbstractToolbar toolbar) {
			if(toolbar == null) {
				throw new ArgumentNullException("toolbar");
			}
			capturedToolbar = toolbar;
		}

		/// <summary>
		/// Clears the capture whichever toolbar is passed, as long as it is not null.
		/// </summary>
		public void ReleaseCaptureMouse(AbstractToolbar toolbar) {
			if(toolbar == null) {
				throw new ArgumentNullException("toolbar");
			}
			capturedToolbar = null;
		}

		/// <summary>
		/// Inserts a new row.
		/// </summary>
		/// <param name="insertAtRow">Index of the new row.</param>
		/// <param name="writeIndent">If the indent of the new row is set.</param>
		/// <param name="writeEndOfLineOnCurrentLineIfNeccessery">If the new row gets an end of line glyph.</param>
		public GlyphCollection AddNewRow(int insertAtRow, bool writeIndent, bool writeEndOfLineOnCurrentLineIfNeccessery) {
			// The row before the insert point gets an end-of-line glyph if it has none anywhere in
			// it.
			if(insertAtRow > 0 && rows.Count > 0) {
				GlyphCollection glyphCollection = rows[insertAtRow - 1];

				// The previous line always gets an end of line glyph
				int counter = glyphCollection.Count;
				bool endOfLine = false;
				for(int i = counter - 1; i >= 0; i--) {
					if(glyphCollection[i] is EndOfLineGlyph) {
						endOfLine = true;
						break;
					}
				}

				if(!endOfLine) {
					glyphCollection.Add(GlyphFactory.CreateInstance(new MELMEREN.Baltie4.IconCode.EndOfLineCommand()));
				}
			}

			GlyphCollection newGlyphs = new GlyphCollection();
			rows.Insert(insertAtRow, newGlyphs);
			// A row inserted between others gets its own end-of-line glyph when asked; a row
			// appended at the end does not. Example: inserting at index 2 of 5 rows gives row 1 an
			// end of line if it lacked one, and gives the new row 2 another because row 3 follows.
			if(insertAtRow > 0) {
				if(writeIndent == true) {
					GlyphCollection oldGlyphCollection = rows[insertAtRow - 1];
					rows[insertAtRow].Indent = GlyphCollection.IndentStrategyManager.DefaultIndentStrategy.GetNewLineIndent(oldGlyphCollection, oldGlyphCollection.Count);
				}
				if(insertAtRow + 1 < rows.Count) {
					if(writeEndOfLineOnCurrentLineIfNeccessery == true) {
						newGlyphs.Add(GlyphFactory.CreateInstance(new MELMEREN.Baltie4.IconCode.EndOfLineCommand()));
					}
				}
			}
			return newGlyphs;
		}

		/// <summary>
		/// Gets code provider.
		/// </summary>
		public IGlyphCodeProvider CodeProvider {
			get {
				return codeProvider;
			}
		}

		/// <summary>
		/// Reseting whole editor.
		/// </summary>
		public void LoadCode() {
			// Loads the empty provider, which clears the editor.
			this.LoadCode(null);
		}

		/// <summary>
		/// Loads glyph code from the provider.
		/// </summary>
		/// <param name="provider">Code provider.</param>
		public void LoadCode(IGlyphCodeProvider provider) {
			// A null provider means the empty one. Assigning the current provider again does
			// nothing.
			if(provider == null) {
				provider = NullGlyphCodeProvider.Instance;
			}
			if(codeProvider != provider) {
				BeginMassiveUpdate();
				try {
					// ENDING editing if is editing
					if(this.EditingGlyph != null) {
						// Editing ends, and hover, active glyph and selection are cleared, before
						// the rows are replaced.
						this.EditingGlyph.EndEdit(true);
					}
					this.HoverGlyph = null;
					this.ActiveGlyph = null;
					this.ResetSelection();


					try {
						// Row change handlers are copied from the old collection and detached.
						// They are attached to the new collection in a finally block, so they
						// survive a failed load.
						CollectionChangedEventHandler insertedRows = rows.CloneInserted();
						CollectionChangedEventHandler removedRows = rows.CloneRemoved();
						rows.DisposeEvents();

						if(codeProvider != null) {
							// RESETING BEFORE CreateGlyphCode
							codeProvider.DisposeGlyphCode();
						}

						// The provider fills a fresh row collection and records command-to-glyph
						// pairs in commandToGlyph through the loader info.
						codeProvider = provider;
						rows = new RowCollection(this);
						try {
							if(codeProvider != null) {
								codeProvider.CreateGlyphCode(new BaltieEditorCodeLoaderInfo(this, rows, commandToGlyph));
							}
						}
						finally {
							rows.AddClonedEvents(insertedRows, removedRows);
						}
						OnCodeProviderChanged(EventArgs.Empty);
					}
					finally {
                        // Comment highlighting restarts even when loading throws.
                        if(CommentHighlightJobDriverInstance != null) {
							CommentHighlightJobDriverInstance.Restart();
						}
					}
				}
				finally {
					// The massive update makes EndUpdate remeasure everything and repaint once.
					EndUpdate();
				}
			}
		}

		protected override void OnCreateControl() {
			base.OnCreateControl();
			// The first measuring pass happens here because RemeasureContent needs a window
			// handle.
			this.RemeasureContent();
		}
		#region FakeRow logic
		/// <summary>
		/// Gets or sets count of lines added to fake region while selecting items.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(3)]
		public int FakeRow {
			get {
				// Returns 0 while the designer variables collection does not exist yet, so an
				// early read does not create it. ResetDesignerVariables sets the default of 3.
				if(designerVariables == null) { 
					return 0; 
				}
				return (int)DesignerVariables["Behavior.FakeRow"];
			}
			set {
				// Writes only when the value changes, since each write remeasures all glyphs.
				lock(this) {
					if(FakeRow != value) {
						DesignerVariables["Behavior.FakeRow"] = value;
					}
				}
			}
		}
		#endregion

		[Category("Behavior")]
		public bool AutoIndent {
			get {
				return (bool)DesignerVariables["Behavior.AutoIndent"];
			}
			set {
				DesignerVariables["Behavior.AutoIndent"] = value;
			}
		}



		//----------------------------------

		#region Focus
		/// <summary>
		/// Event invoked when editor gets focus.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnEnter(EventArgs e) {
			base.OnEnter(e);
		}

		//----------------------------------
		/// <summary>
		/// Event invoked when editor loses focus.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLeave(EventArgs e) {
			// The active glyph gets Leave when focus goes, but it remains the active glyph.
			if(this.ActiveGlyph != null) {
				ActiveGlyph.FireLeave(e);
			}
			base.OnLeave(e);
		}
		#endregion

		/// <summary>
		/// Selects all glyphs.
		/// </summary>
		public void SelectAll() {
			this.ProcessCommand(EditorCommand.SelectAll);
		}

		/// <summary>
		/// Clears the selection.
		/// </summary>
		public void Deselect() {
			this.ProcessCommand(EditorCommand.Deselect);
		}

		/// <summary>
		/// Commands for editor control.
		/// </summary>
		public enum EditorCommand{
			Copy, 
			Cut, 
			Paste, 
			Delele, 
			SelectAll, 
			Deselect, 
			IndentLeft, 
			IndentRight, 
			GoToLine, 
			Find, 
			Replace
		}

		#region Command support
		/// <summary>
		/// Process command on designer.
		/// </summary>
		/// <param name="cmd">Command</param>
		public void ProcessCommand(EditorCommand cmd) {
			switch(cmd) {
				case EditorCommand.Copy:
					{
						// Copy does not copy here: it reports through
						// IDemoUnavailableFunctionNotifierService that the function is
						// unavailable. Cut does the same.
						IDemoUnavailableFunctionNotifierService s = (IDemoUnavailableFunctionNotifierService)XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
						s.ReportUnavailableFunction();
					}
					break;
				case EditorCommand.GoToLine:
					using(GoToLineForm gotoForm = new GoToLineForm()) {
						// Line numbers in the dialog are 1-based. The starting value comes from
						// the active glyph, else the hover glyph, and the chosen line is converted
						// back to a 0-based row.
						gotoForm.MaximumLineNumber = (uint)(rows.Count + 1);
						if(activeGlyph != null) {
							gotoForm.CurrentLineNumber = (uint)(activeGlyph.Row + 1);
						}
						else if(hoverGlyph != null) {
							gotoForm.CurrentLineNumber = (uint)(hoverGlyph.Row + 1);
						}
						if(gotoForm.ShowDialog(this) == DialogResult.OK) {
							this.EnsureVisible((int)gotoForm.CurrentLineNumber - 1);
						}
					}
					break;
				case EditorCommand.Find:
				case EditorCommand.Replace:
					{
						// Only an explicit false blocks Find and Replace. A missing entry allows
						// them.
						if(DesignerVariables["Behavior.AllowFindAndReplace"] != null && ((bool)DesignerVariables["Behavior.AllowFindAndReplace"]) == false) {
							return;
						}
						if(this.FindAndReplaceStrategy != null) {
							switch(cmd) {
								case EditorCommand.Find:
									FindAndReplaceStrategy.Find();
									break;
								case EditorCommand.Replace:
									FindAndReplaceStrategy.Replace();
									break;
							}
						}
					}
					break;
				case EditorCommand.Paste:
					clipboardEngine.Paste();
					break;
				case EditorCommand.Cut:
					{
						IDemoUnavailableFunctionNotifierService s = (IDemoUnavailableFunctionNotifierService)XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
						s.ReportUnavailableFunction();
					}
					break;
				case EditorCommand.Deselect:
					this.SetSelection(null, null);
					// Deselect also ends a Shift-drag selection.
					if(this.mouseMoveState == MouseMoveState.Selection) {
						this.mouseMoveState = MouseMoveState.None;
					}
					break;
				case EditorCommand.SelectAll:
					// SelectAll with no glyphs leaves the selection as it is.
					if(rows.HasGlyphs) {
						this.SetSelection(rows.GetFirstGlyph(), rows.GetLastGlyph());
					}
					break;
				case EditorCommand.Delele:
					clipboardEngine.Delete();
					break;
				case EditorCommand.IndentLeft:
					// The indent commands shift the selected rows, or the active glyph's row, by
					// one step.
					this.IncreaseIndentForSelection(-1);
					break;
				case EditorCommand.IndentRight:
					this.IncreaseIndentForSelection(1);
					break;
			}
		}
		#endregion
		#region Key down logic

		/// <summary>
		/// Overrides IsInputKey method from control.
		/// </summary>
		/// <param name="keyData">Keys</param>
		/// <returns></returns>
		protected override bool IsInputKey(Keys keyData) {
			// Navigation keys are claimed as input so they reach OnKeyDown instead of moving
			// focus.
			switch(keyData) {
				case Keys.Up:
					return true;
				case Keys.Down:
					return true;
				case Keys.Home:
					return true;
				case Keys.End:
					return true;
				case Keys.Left:
					return true;
				case Keys.Right:
					return true;
				case Keys.PageDown:
					return true;
				case Keys.PageUp:
					return true;
			}
			// The Tab test is a bitwise AND, so Tab with modifiers such as Shift also returns
			// AcceptTabKey.
			if((keyData & Keys.Tab) != 0) {
				return acceptTabKey;
			}
			return base.IsInputKey (keyData);
		}

		/// <summary>
		/// When false, Tab is not claimed as an input key.
		/// </summary>
		bool acceptTabKey = true;
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool AcceptTabKey {
			get {
				return acceptTabKey;
			}
			set {
				acceptTabKey = value;
			}
		}


		/// <summary>
		/// Increase indent for selected rows by 'by' spaces.
		/// </summary>
		/// <param name="by"></param>
		public void IncreaseIndentForSelection(int by) {
			int index = 0;
			int si, ei;
			GlyphCollection[] rows;
			Glyph start = null;
			Glyph end = null;
			GlyphCollection first, last;
			// The rows come from the selection, or from the active glyph's row when nothing is
			// selected. With neither, nothing happens.
			if(SelectionStart != null) {
				start = this.SelectionStart;
				end = this.SelectionEnd;
				si = start.Index;
				ei = end.Index;
				rows = this.SelectedRows;
			}
			else if(ActiveGlyph != null) {
				start = this.ActiveGlyph;
				end = this.ActiveGlyph;
				si = start.Index;
				ei = si;
				rows = new GlyphCollection[] { this.rows[this.ActiveGlyph.Row] };
			}
			else {
				return;
			}
			if(rows.Length == 0) {
				return;
			}
			first = rows[0];
			last = rows[rows.Length -1];
			// Everything runs inside one update and one undo operation, both closed in finally.
			BeginUpdate();
			int bac = by;
			int newSelectionStartIndex = by;
			try {
				undoRedoEngine.BeginUndoRedoOperation();
				foreach(GlyphCollection row in rows) {
					int add = by;
					// The step is limited so the row keeps at least one glyph: a 2-glyph row asked
					// for -3 changes by -1.
					if(row.Count + by < 1) {
						add = 1 - row.Count;
					}
					int indent = row.Indent;
					// bac records how far glyphs shift back. When a row's indent would go
					// negative, it becomes minus that row's indent.
					if(indent + add < 0) {
						bac = -indent;
					}
					row.Indent += add;
					// On the first row, a selection starting inside the indent moves its start to
					// the glyph now at the old index. The first row's shift is kept for rebuilding
					// the start.
					if(index == 0) {
						if(by > 0 && si <= indent) {
							start = row[0].GlyphCollection[si];
						}
						newSelectionStartIndex = bac;
					}
					// On later rows, the first add glyphs are flagged selected so the highlight
					// covers the widened row start.
					if(add > 0 && index != 0) {
						for(int i = 0; i < add; i++) {
							row[i].IsSelected = true;
						}
					}
					index++;
				}
			}
			finally {
				// After an outdent, the start is the first glyph at or after index si + shift that
				// is not an indent glyph, searched up to si. The end is the glyph at ei + bac in
				// the last row, clamped to the row. Example: end at index 5 of a row indented by
				// 2, with by -1: the end becomes last[4], the same glyph one position left.
				if(by < 0) {
					for(int i = 0; i <= si && i < first.Count; i++) {
						start = first[i];
						if(si + newSelectionStartIndex <= i && (start.State&MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphState.Indent) != MELMEREN.Baltie4.Editor.Glyphs.Data.DrawGlyphState.Indent) {
							break;
						}
					}
					if(ei + bac < 0) {
						end = rows[rows.Length - 1][0];
					}
					else if(ei + bac < last.Count) {
						end = last[ei + bac];
					}
					else {
						end = last[last.Count - 1];
					}
				}
				// Ends removed by the change fall back to the first glyph of the first or last
				// row.
				if(start.Editor == null) {
					start = first[0];
				}
				if(end.Editor == null) {
					end = last[0];
				}
				this.SetSelection(start, end);
				undoRedoEngine.EndUndoRedoOperation();
				this.EndUpdate();
			}			
		}

		/// <summary>
		/// Event invoked when key is down.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e) {
			if(!e.Handled) {
				// F1 and F6 work even in viewer or read-only mode. F1 opens help for the hover
				// glyph's command keyword, or general help when nothing is hovered.
				if(e.KeyCode == Keys.F1) {
					e.Handled = true;
					if(this.HoverGlyph != null) {
						ApplicationManager.ShowHelp(this.HoverGlyph.IconCommand.HelpKeyword);
					}
					else {
						ApplicationManager.ShowHelp();
					}
				}
				if(e.KeyCode == Keys.F6) {
					if(this.HoverGlyph != null) {
						// F6 searches examples for the hover glyph's command.
						new SearchExamplesEngine(this.ClipboardEngine).SearchFor(this.HoverGlyph.IconCommand, this);
						e.Handled = true;
					}
				}
			}
			// In viewer or read-only mode nothing further runs, including base key handling.
			if(IsViewerMode || IsReadOnly) {
				return;
			}

			if(!e.Handled) {
                switch(e.KeyCode) {
					case Keys.PageDown:
						e.Handled = true;
						// Navigation keys scroll the view rather than move a caret. Page keys move
						// by the client height, arrows by two rows or columns at the current zoom,
						// Home to the left edge, and End past the widest row.
						AutoScrollMarginPosition = new Point(-AutoScrollMarginPosition.X, -AutoScrollMarginPosition.Y + ClientSize.Height);
						break;
					case Keys.PageUp:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(-AutoScrollMarginPosition.X, -AutoScrollMarginPosition.Y - ClientSize.Height);
						break;
					case Keys.Home:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(0, -AutoScrollMarginPosition.Y);
						break;
					case Keys.End:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(AutoScrollMaximum.Width + 1, -AutoScrollMarginPosition.Y);
						break;
					case Keys.Up:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(-AutoScrollMarginPosition.X, -AutoScrollMarginPosition.Y - (int)(2 * EditorGridHeight * Zoom));
						break;
					case Keys.Down:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(-AutoScrollMarginPosition.X, -AutoScrollMarginPosition.Y + (int)(2 * EditorGridHeight * Zoom));
						break;
					case Keys.Left:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(-AutoScrollMarginPosition.X - (int)(2 * EditorGridWidth * Zoom), -AutoScrollMarginPosition.Y);
						break;
					case Keys.Right:
						e.Handled = true;
						AutoScrollMarginPosition = new Point(-AutoScrollMarginPosition.X + (int)(2 * EditorGridWidth * Zoom), -AutoScrollMarginPosition.Y);
						break;
				}
			}

			//Escape - Deselect Selection
			if(e.KeyCode == Keys.Escape && this.mouseMoveState == MouseMoveState.Selection) {
				// Escape ends a Shift-drag selection.
				ProcessCommand(EditorCommand.Deselect);
				e.Handled = true;
			}

			//TAB
			if(e.KeyCode == Keys.Tab && e.Shift) {
				// From Tab to Delete the shortcuts form one else-if chain, so at most one of them
				// runs per key.
				ProcessCommand(EditorCommand.IndentLeft);
				e.Handled = true;
			}
			else if(e.KeyCode == Keys.Tab) {
				ProcessCommand(EditorCommand.IndentRight);
				e.Handled = true;
			}

			else if(e.KeyCode == Keys.Add && e.Control) {
				this.ZoomIn();
				e.Handled = true;
			}

			else if(e.KeyCode == Keys.Subtract && e.Control) {
				this.ZoomOut();
				e.Handled = true;
			}

			//DESELECT CTRL+D
			else if(e.KeyCode == Keys.D && e.Control) {
				this.ProcessCommand(EditorCommand.Deselect);				
				e.Handled = true;
			}
			//GOTO CTRL+G
			else if(e.KeyCode == Keys.G && e.Control) {
				e.Handled = true;
				ProcessCommand(EditorCommand.GoToLine);
			}
			//REPLACE CTRL+H
			else if(e.KeyCode == Keys.H && e.Control) {
				e.Handled = true;
				ProcessCommand(EditorCommand.Replace);
			}
			//FIND CTRL+F
			else if(e.KeyCode == Keys.F && e.Control) {
				e.Handled = true;
				ProcessCommand(EditorCommand.Find);
			}
			//COPY
			else if(e.KeyCode == Keys.C && e.Control) {
				e.Handled = true;
				ProcessCommand(EditorCommand.Copy);
			}
			//CUT
			else if(e.KeyCode == Keys.X && e.Control) {
				e.Handled = true;
				ProcessCommand(EditorCommand.Cut);
			}
			//PASTE
			else if(e.KeyCode == Keys.V && e.Control) {
				e.Handled = true;
				ProcessCommand(EditorCommand.Paste);
			}
			else if(e.KeyCode == Keys.Delete) {
				e.Handled = true;
				ProcessCommand(EditorCommand.Delele);
			}

			// Keys are passed on even after a shortcut handled them: to the editing glyph's UI
			// editor, else to the hover glyph (F2 makes it active first), else to the active
			// glyph. With none of these, Escape clears the selection.
			if((this.EditingGlyph != null) && (this.EditingGlyph.CurrentUIGlyphEditor != null)) {
				this.EditingGlyph.CurrentUIGlyphEditor.OnKeyDown(e);
			}
			else if(HoverGlyph != null) {
				if(e.KeyCode == Keys.F2) {
					//Select current glyph
					this.ActiveGlyph = HoverGlyph;
				}
				HoverGlyph.FireKeyDown(e);
			}
			// CTRL + BACK + LEFT MOUSE BUTTON
			else if(ActiveGlyph != null) {
				// LButton (1), MButton (4) and Back (8) add up to 13, the value of Keys.Enter, so
				// this matches Ctrl+Enter. A browsing-enabled TextGlyph then starts editing before
				// it receives the key.
				if(e.KeyData == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Control) && ActiveGlyph is TextGlyph && ((TextGlyph)ActiveGlyph).BrowsingEnabled) {
						ActiveGlyph.BeginEdit();
						ActiveGlyph.FireKeyDown(e);
				}
				else {
					ActiveGlyph.FireKeyDown(e);
				}
			}
			else if(e.KeyCode == Keys.Escape) {
				this.ResetSelection();
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}
		#endregion
		#region Key up logic
		/// <summary>
		/// Event invoked when key goes up.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyUp(KeyEventArgs e) {
			// In viewer or read-only mode key-up goes nowhere, not even to base handling.
			if(IsViewerMode || IsReadOnly) {
				return;
			}
			if(ActiveGlyph != null) {
				ActiveGlyph.FireKeyUp(e);
			}
			base.OnKeyUp(e);
		}
		#endregion


		#region Mouse  logic

		/// <summary>
		/// Find glyph at specified place.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public Glyph HitTest(int x, int y) {
			// Coordinates are logical, as for HitTest(Point).
			return HitTest(new Point(x, y));
		}

		/// <summary>
		/// Find glyph on specified point.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="allowVirtual">If virtual EOL glyph will be returned.</param>
		/// <param name="isVirtual">Flag, if returned glyph is virtual.</param>
		/// <returns>Glyph at specified point.</returns>
		public Glyph HitTest(Point point, bool allowVirtual, out bool isVirtual) {
			isVirtual = false;

			// The row comes from logical y, rounded down, so a negative y gives a row below 0 and
			// no hit.
			int rowIndex = (int)Math.Floor((double)point.Y/EditorGridHeight);

			if(rowIndex >= 0 && rows.Count > rowIndex) {
				GlyphCollection collection = rows[rowIndex];
				int currentWidth = 0;

				foreach(Glyph glyph in collection) {
					// Each glyph covers [left, left + GridWidth). With widths 40 and 80, x 100
					// hits the second glyph.
					if(currentWidth <= point.X && point.X < (currentWidth + glyph.GridWidth)) {
						return glyph;
					}
					currentWidth += glyph.GridWidth;
				}

				// Past the last glyph, a virtual end-of-line glyph may be hit, but only on the
				// last row of its region and only in the cell right after the last glyph.
				if(allowVirtual && collection.RowRegion != null) {
					if(rowIndex + 1 >= rows.Count || collection.RowRegion != rows[rowIndex + 1].RowRegion) {
						Glyph glyph = collection.RowRegion.GetVirtualEndOfLineGlyph(collection, out isVirtual);
						if(glyph != null && isVirtual) {
							if(currentWidth <= point.X && point.X < (currentWidth + glyph.GridWidth)) {
								return glyph;
							}
						}
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Find glyph on specified point.
		/// This method invokes HitTest(Point, bool, out bool) method.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <returns>Glyph at specified point.</returns>
		public Glyph HitTest(Point point) {
			bool isVirtual;
			return HitTest(point, false, out isVirtual);
		}

		/// <summary>
		/// Forces to CommentHighlight job.
		/// </summary>
		/// <seealso cref="MELMEREN.Baltie4.Editor.Glyphs.Data.CommentHighlightJobDriver"/>
		internal void ForceCalcCommentSections() {
			// Restarts comment highlighting now, or marks it for EndUpdate during an update.
			if(!IsUpdating) {
				if(this.CommentHighlightJobDriverInstance != null) {
					this.CommentHighlightJobDriverInstance.Restart();
				}
			}
			else {
				calcCommentSections = true;
			}
		}

		internal void NotifyGlyphAdded(Glyph glyph) {
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			// The scroll size is recomputed now, or after the update.
			if(IsUpdating) {
				remeasureAfterEndUpdate = true;
			}
			else {
				CalcLongestLine();
			}
			ForceCalcCommentSections();
			// Reapplying the selection revalidates it and updates the flags for the shifted
			// glyphs.
			if(this.SelectionStart != null) {
				SetSelection(SelectionStart, SelectionEnd);
			}
			if(OnGlyphAdded != null) {
				OnGlyphAdded(this, new GlyphEventArgs(glyph));
			}
		}

		internal void NotifyGlyphRemoved(Glyph glyph) {
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			// A removed glyph must not stay as the drag-selection anchor, a selection member, or
			// the editing, hover or active glyph.
			if(selectionStarting == glyph) {
				selectionStarting = null;
			}
			if(glyph.IsSelected) {
				this.ResetSelection();
			}
			if(IsUpdating) {
				remeasureAfterEndUpdate = true;
			}
			else {
				CalcLongestLine();
			}
			if(glyph.IsEditing) {
				glyph.EndEdit(true);
			}
			if(HoverGlyph == glyph) {
				HoverGlyph = null;
			}
			if(ActiveGlyph == glyph) {
				ActiveGlyph = null;
			}
			if(OnGlyphRemoved != null) {
				OnGlyphRemoved(this, new GlyphEventArgs(glyph));
			}
			ForceCalcCommentSections();
		}


		/// <summary>
		/// Gets or sets if cursor ai allowed to draw arrow with com symbol.
		/// </summary>
		public bool CursorArrowCom {
			get {
				return cursorArrowCom;
			}
			set {
				cursorArrowCom = value;
			}
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Static constructor for addding settings page.
		/// </summary>
		static BaltieEditorControl() {
			#region Edit options
			// Runs once per type and registers the settings page and the font and color entries.
			// The fonts and colors service is used without a null check, so it must be registered
			// before the class is first used.
			SettingsPageControl settingsPageControl = new SettingsPageControl(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.PropertyFolderName"));
			settingsPageControl.SettingsPageCollection.Add(typeof(BaltieEditorControlSettingsPage));
			SettingsPageGroups.EnvironmentSettingsPageGroup.Add(settingsPageControl);
			#endregion

			#region Fonts and colors
			IFontsAndColorsService service = (IFontsAndColorsService)XServiceManager.Services[typeof(IFontsAndColorsService)];
			const string SectionName = "BaltieEditorControl";
			service.AddCategory(SectionName, GetString("FontsAndColorsFolderName"));
			service.AddFontAndColor(SectionName, "General", GetString("FontsAndColors.General"));
			service.AddFontAndColor(SectionName, "Glyph", GetString("FontsAndColors.Glyph"));
			service.AddFontAndColor(SectionName, "CommentedGlyph", GetString("FontsAndColors.CommentedGlyph"));
			service.AddFontAndColor(SectionName, "StringLiteral", GetString("FontsAndColors.StringLiteral"));
			service.AddFontAndColor(SectionName, "FloatLiteral", GetString("FontsAndColors.FloatLiteral"));
			service.AddFontAndColor(SectionName, "IntegerLiteral", GetString("FontsAndColors.IntegerLiteral"));
			#endregion
		}


        /// <summary>
        /// String from Baltie resource.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		static string GetString(string value) {
			// Prefixes the key with this class's resource namespace.
			return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl." + value);
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public BaltieEditorControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// All painting goes through OnPaint into a double buffer.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			// Initialize border
			base.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.FixedSingle;
			this.IsMouseWheelEnhancedScrollingEnabled = true;

			// Row insert and remove handlers keep the scroll range in step with the rows.
			rows = new RowCollection(this);
			rows.Removed += new CollectionChangedEventHandler(RowsRemoved);
			rows.Inserted += new CollectionChangedEventHandler(RowsAdded);

			// The update methods swap between the three redraw controllers. Direct is used outside
			// updates.
			cachedRedrawController = new CachedRedrawController(this);
			directRedrawController = new DirectRedrawController(this);
			fakeRedrawController = FakeRedrawController.Instance;
			this.redrawController = directRedrawController;

			contextMenuStrategy = new ContextMenuStrategy(this);

			findAndReplaceStrategy = defaultFindAndReplaceStrategy = new FindAndReplaceStrategy(this);

			toolbars = new FastArray<AbstractToolbar>();
			// Line numbers come before the toggle strip, which is the left-to-right order OnLayout
			// uses.
			toolbars.Add(lineNumberToolbar = new LineNumberToolbar(this));
			toolbars.Add(toggleToolbar = new ToggleToolbar(this));

			ddEngine = new MELMEREN.Windows.Forms.DragDropEngine(this);

			dragDropEngine = new DragDropClassEngine(this);

			messageFilter = new BaltieEditorControlMessageFilter(this);

			clipboardEngine = new ClipboardEngine(this);
			undoRedoEngine = new UndoRedoEngine(this, null);

			toolTip = new MELMEREN.Windows.Forms.ToolTip(this.components);
			ballonToolTip = new MELMEREN.Windows.Forms.ToolTip(this.components, ToolTipType.BallonToolTip);
			ballonToolTip.AutomaticDelay = 0;
			ballonToolTip.TrackingActivated = true;

			// One-shot 750 ms hover timer, restarted on each hover move. A System.Timers.Timer
			// without a synchronizing object raises Elapsed on a thread-pool thread, and
			// timer_Elapsed switches to the UI thread with Invoke.
			timer.Interval = 750;
			timer.AutoReset = false;
			timer.Enabled = false;
			timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
			// Runs last so that property getters which cast designer variables find values.
			this.ResetDesignerVariables();
		}

        /// <summary>
        /// Gets or sets CommandManager.
        /// </summary>
        /// <remarks>Retrieved from UndoRedoEngine.</remarks>
        public MELMEREN.IDE.CommandManager CommandManager {
            get {
                return this.undoRedoEngine.CommandManager;
            }
            set {
                this.undoRedoEngine.CommandManager = value;
            }
        }
		#endregion
		protected override void OnParentChanged(EventArgs e) {
			base.OnParentChanged (e);
			// The message filter runs only while the control has a parent.
			if(this.Parent != null) {
				this.messageFilter.Running = true;
			}
			if(this.Parent == null) {
				this.messageFilter.Running = false;
			}
		}

		internal DragDropClassEngine DragDropClassEngine {
			get {
				return dragDropEngine;
			}
		}

		#region GlyphInfo
		/// <summary>
		/// Gets DrawGlyphState from supplied data.
		/// </summary>
		/// <param name="glyph"></param>
		/// <param name="prev"></param>
		/// <param name="next"></param>
		/// <returns></returns>
		public static DrawGlyphState GetDrawGlyphState(Glyph glyph, Glyph prev, Glyph next) {
			// Throws on a null glyph. Decides where a glyph draws rounded ends. A side is rounded
			// at a row edge, or when neither the glyph nor its neighbor is AlwaysJoin and either
			// the back colors differ or the command does not join on that side.
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}

			DrawGlyphState state = DrawGlyphState.Default;

			#region Find out if ignore
			bool ignore = glyph.AlwaysJoin;
			bool backColorChanged = prev == null || prev.BackColor != glyph.BackColor;
			//Next strategy
			bool onBackColorChanged = (next == null || next.BackColor != glyph.BackColor);

			bool leftIgnore = prev == null || (!ignore && !prev.AlwaysJoin && (backColorChanged || !glyph.IconCommand.LeftJoined));
			bool rightIgnore = next == null || (!ignore && !next.AlwaysJoin && (onBackColorChanged || !glyph.IconCommand.RightJoined));
			#endregion
		

			if(leftIgnore) {
				state |= DrawGlyphState.DrawLeftRound;
				// When the back color is the same on that side, the rounded end also gets a
				// background fill.
				if(!backColorChanged) {
					state |= DrawGlyphState.DrawLeftRoundBackground;
				}
			}
			if(rightIgnore) {
				state |= DrawGlyphState.DrawRightRound;
				if(!onBackColorChanged) {
					state |= DrawGlyphState.DrawRightRoundBackground;
				}
			}

			return state; 
		}

		/// <summary>
		/// Returns DrawGlyphState from supplied data.
		/// </summary>
		/// <param name="glyph"></param>
		/// <param name="col"></param>
		/// <param name="glyphs"></param>
		/// <returns></returns>
		public static DrawGlyphState GetDrawGlyphState(Glyph glyph, int col, GlyphCollection glyphs) {
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			if(glyphs == null) {
				throw new ArgumentNullException("glyphs");
			}
			// Neighbors are taken by column, and are null at the row ends.
			return GetDrawGlyphState(glyph, col==0?null:glyphs[col - 1], col + 1>=glyphs.Count?null:glyphs[col + 1]);
		}
		#endregion

		#region Painting
		/// <summary>
		/// Overriding OnPaint from System.Windows.Forms.Control.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;

			// High-quality settings are used only when zoomed.
			if(this.zoom != 1.0F) {
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			}

			#region paint infomation
			int x = 0;
			int y = 0;

			Point offset = AutoScrollMarginPosition;
			int dx = offset.X;
			int dy = offset.Y;

			//counting
			int width, height;

			int rx = 0;

			// Despite their names, width and height hold the logical x of the clip's left and
			// right edges. A clip of 100..300 with origin 20 and zoom 2 gives 40 and 140.
			width = (int)Math.Floor((e.ClipRectangle.Left - dx)/zoom);
			height = (int)Math.Ceiling((e.ClipRectangle.Right - dx)/zoom);
			
			// Only rows touching the clip are drawn. The range is clamped to existing rows.
			int firstRow = (int)Math.Floor((e.ClipRectangle.Top - dy)/zoom/EditorGridHeight);
			if(firstRow < 0) {
				firstRow = 0;
			}
			int lastRow = (int)Math.Ceiling((e.ClipRectangle.Bottom - dy)/zoom/EditorGridHeight);
			y = firstRow*EditorGridHeight;
			if(lastRow >= rows.Count) {
				lastRow = rows.Count - 1;
			}
			// The transform scales by zoom and shifts by the content origin, so glyphs draw in
			// logical units.
			System.Drawing.Drawing2D.Matrix origMatrix = new System.Drawing.Drawing2D.Matrix(zoom, 0.0F, 0.0F, zoom, dx, dy);
			g.Transform = origMatrix;
			DrawGlyphEventArgs dge = new DrawGlyphEventArgs();
			dge.CachedTransformMatrix = origMatrix;

			// A precise transform means zoom above 1.05.
			bool isPreciseTransform = dge.CachedTransformMatrix.Elements[0] > 1.05F;
			if(firstRow < rows.Count) {
				for(int row = firstRow; row <= lastRow; row++) {
					#region Code
					GlyphCollection glyphs = rows[row];
					x = 0;
					int rowCount = glyphs.Count;
					Glyph[] glyphArray = glyphs.ToArray();
					Glyph currentGlyph = null;
					Glyph prevGlyph = null;
					Glyph nextGlyph = null;
					if(rowCount > 0) {
						nextGlyph = glyphArray[0];
					}
					#endregion
					System.Drawing.Drawing2D.CompositingMode oldMode = g.CompositingMode;
					
					// First pass: backgrounds of bordered, non-transparent glyphs, drawn with
					// SourceCopy, which overwrites pixels instead of blending. All backgrounds in
					// a row are done before any glyph, so no glyph's drawing is covered by a
					// neighbor's background.
					g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					for(int i = 0; i < rowCount; i ++) {
						#region Prepare args a dalsi
						prevGlyph = currentGlyph;
						currentGlyph = nextGlyph;
						if(i + 1 < rowCount) {
							nextGlyph = glyphArray[i + 1];
						}
						else {
							nextGlyph = null;
						}

						DrawGlyphState drawGlyphState = BaltieEditorControl.GetDrawGlyphState(currentGlyph, prevGlyph, nextGlyph);

						rx = currentGlyph.GridWidth;
						#endregion
						//FIRST DRAW BACKGROUND
						if((drawGlyphState&DrawGlyphState.Border) != 0 && currentGlyph.BackColor != Color.Transparent && x + rx >= width) {
							try {
								currentGlyph.FastRenderGlyphBackground(g, isPreciseTransform, currentGlyph.BackColor, drawGlyphState, new Rectangle(x, y, rx, EditorGridHeight));
							}
							catch(Exception ex) {
								// A failing glyph is painted red and the exception is passed to
								// Application.OnThreadException, so the rest of the paint
								// continues.
								g.FillRectangle(Brushes.Red, dge.Bounds);
								Application.OnThreadException(ex);
							}
						}
						x += rx;
						// Stops once x passes the clip's right edge.
						if(x > height) {
							break;
						}
					}
					g.CompositingMode = oldMode;

					x = 0;
					//SECOND DRAW GLYPH
					currentGlyph = null;
					prevGlyph = null;
					nextGlyph = null;
					if(rowCount > 0) {
						nextGlyph = glyphArray[0];
					}
					for(int i = 0; i < rowCount; i ++) {
						#region Prepare args a dalsi
						prevGlyph = currentGlyph;
						currentGlyph = nextGlyph;
						if(i + 1 < rowCount) {
							nextGlyph = glyphArray[i + 1];
						}
						else {
							nextGlyph = null;
						}

						DrawGlyphState drawGlyphState = BaltieEditorControl.GetDrawGlyphState(currentGlyph, prevGlyph, nextGlyph);

						if((drawGlyphState&DrawGlyphState.Border) != 0 && currentGlyph.BackColor != Color.Transparent) {
							// Second pass: glyphs whose background the first pass drew are told to
							// skip it.
							drawGlyphState |= DrawGlyphState.SkipRenderingBackground;
						}

						rx = currentGlyph.GridWidth;
						#endregion
						//FINALLY BLIT DRAW
						if(x + rx >= width) {
							try {
								dge.UpdateArgs(g, currentGlyph.ForeColor, currentGlyph.ForeBrush, currentGlyph.BackColor, currentGlyph.BackBrush, new Rectangle(x, y, rx, EditorGridHeight), this.Font, (currentGlyph.State | drawGlyphState), row, i);
								currentGlyph.FirePaint(dge);
							}
							catch(Exception ex) {
								g.FillRectangle(Brushes.Red, dge.Bounds);
								Application.OnThreadException(ex);
							}
						}
						x += rx;
						if(x > height) {
							break;
						}
					}

					// VIRTUAL EOL GLYPH
					if(row + 1 >= rows.Count || glyphs.RowRegion != rows[row + 1].RowRegion) {
						// After the last row of a region, the region may supply a virtual
						// end-of-line glyph. It is drawn right after the row's last glyph, with
						// column -1.
						if(glyphs.RowRegion != null) {
							bool isVirtual;
							Glyph glyph = glyphs.RowRegion.GetVirtualEndOfLineGlyph(glyphs, out isVirtual);
							if(isVirtual) {
								x = 0;
								for(int i = 0; i < glyphs.Count; i++) {
									x += glyphs[i].GridWidth;
								}
								dge.UpdateArgs(g, glyph.ForeColor, glyph.ForeBrush, glyph.BackColor, glyph.BackBrush, new Rectangle(x, y, glyph.GridWidth, EditorGridHeight), this.Font, glyph.State, row, -1);
								glyph.FirePaint(dge);
							}
						}
					}


					y += EditorGridHeight;
				}
			}
			#endregion
			// Toolbars paint after the transform is reset, in viewport coordinates and on top of
			// the glyphs.
			g.ResetTransform();


			for(int j = 0; j < toolbars.Count; j++) {
				if(toolbars[j].Visible) {
					toolbars[j].OnPaint(e);
				}
			}
		}
		#endregion

		#region dispose logic
		//----------------------------------
		/// <summary>
		/// Uvolni systemove zdroje
		/// </summary>
		/// <param name="disposing">True pokud jsou managed i unmanged systemove zdroje uvolnovany; false pokud jen unmanaged.</param>
		protected override void Dispose(bool disposing) {
			// Only the default find-and-replace strategy is disposed, not one assigned later.
			if(disposing) {
				if (components != null) {
					components.Dispose();
				}
				if(this.commentHighlightJobDriver != null) {
					this.commentHighlightJobDriver.Dispose();
					this.commentHighlightJobDriver = null;
				}
				if(defaultFindAndReplaceStrategy != null) {
					defaultFindAndReplaceStrategy.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region MouseUp event
		//----------------------------------

		bool hadSelection;
		/// <summary>
		/// Event invoked at mouse up.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e) {
			// HadSelection is reset at each mouse-up.
			hadSelection = false;
			if(IsViewerMode || IsReadOnly) {
				base.OnMouseUp(e);
				// In viewer or read-only mode only the context menu may run, and only when
				// AllowContextMenuWhileReadOnly is set.
				if(this.AllowContextMenuWhileReadOnly) {
					this.StartContextMenu(e);
				}
				return;
			}

			// A captured toolbar, or a toolbar in the margin, takes the mouse-up, and the glyphs
			// get nothing.
			if(capturedToolbar != null) {
				capturedToolbar.OnMouseUp(e);
				return;
			}
			else if(e.X < this.AutoScrollMargin.Width) {
				if(e.X < this.AutoScrollMargin.Width) {
					AbstractToolbar toolbar = HitTestToolbar(e.X, e.Y);
					if(toolbar != null) {
						toolbar.OnMouseUp(e);
					}
				}
				return;
			}
			base.OnMouseUp(e);
			// The active glyph gets the mouse-up in logical coordinates.
			if(ActiveGlyph != null) {
				Point pt = new Point(e.X, e.Y);
				pt = ViewportToLogical(pt);
				ActiveGlyph.FireMouseUp(new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
			}

			// Releasing the button ends a Shift-drag selection.
			if(this.mouseMoveState == MouseMoveState.Selection) {
				this.mouseMoveState = MouseMoveState.None;
			}

			//kontextove menu
			if(AllowContextMenu) {
				this.StartContextMenu(e);
			}
		}

		private void StartContextMenu(MouseEventArgs e) {
			// Only a single right click inside the control opens a menu, and not after a drag that
			// ended with any effect other than none.
			if((!this.suppressContextMenu) && contextMenuStrategy != null && e.Clicks == 1 && e.Button == MouseButtons.Right && e.X >= 0 && e.Y >= 0 && e.X < Width && e.Y < Height) {

				Glyph[] glyphs = this.GetSelectedGlyphs();
				Point pt = new Point(e.X, e.Y);
				pt = ViewportToLogical(pt);
				Glyph hittest = this.HitTest(pt);

				// Clicking outside the selection narrows the menu to the clicked glyph, or to the
				// active glyph when the click hits none. With neither, the selection (possibly
				// null) is passed.
				if(glyphs == null || Array.IndexOf(glyphs, hittest) == -1) {

					if(hittest == null) {
						hittest = this.ActiveGlyph;
					}
					if(hittest != null) {
						glyphs = new Glyph[] { hittest};
					}
				}
				
				contextMenuStrategy.ShowContextMenu(e, glyphs);
			}
		}
		#endregion
		#region MouseMove logic & HoverCursor
		/// <summary>
		/// Overried mouse move event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			PerformMouseMove(e);
		}

		//----------------------------------
		private Cursor HoverCursor {
			get {
				// With no hover glyph, in an editable editor and outside drag selection: the arrow
				// with the ArrowCom symbol when it is allowed, nothing is being edited and nothing
				// is selected, else the plain arrow. Over a glyph, its own cursor. Otherwise
				// HandHold.
				if(hoverGlyph == null && !IsViewerMode && !IsReadOnly && this.mouseMoveState != MouseMoveState.Selection) {

					if(cursorArrowCom == true && editingGlyph == null && this.SelectionLength == 0) {
						return BaltieCursors.ArrowCom;	//sipka a ozubene kolečko
					}
					else {
						return BaltieCursors.Arrow;
					}
				}
				else if(hoverGlyph != null) {
					return hoverGlyph.Cursor;
				}
				else {
					return BaltieCursors.HandHold;
				}
			}
		}
		#endregion
		#region MouseMove
		[DefaultValue(null)]
		[Browsable(false)]
		public Glyph HoverGlyph {
			get {
				return hoverGlyph;
			}
			set {
				// The tooltip subscription follows the hover glyph: the old one is unsubscribed
				// and the new one subscribed. The tooltip text is reset before the new glyph's
				// text is shown.
				if(value != hoverGlyph) {
					if(hoverGlyph != null && hoverGlyph.IconCommand != null) {
						hoverGlyph.ToolTipChanged -= new EventHandler(HoverGlyphToolTipChanged);
					}
					hoverGlyph = value;
					OnHoverGlyphChanged(EventArgs.Empty);
					if(hoverGlyph != null) {
						hoverGlyph.ToolTipChanged += new EventHandler(HoverGlyphToolTipChanged);
					}
					if(value == null) {
						toolTip.SetToolTip(this, string.Empty);
					}
					else {
						toolTip.SetToolTip(this, string.Empty);
						HoverGlyphToolTipChanged(this, null);
					}
				}
				// The cursor is refreshed even when the hover glyph did not change.
				if(IsViewerMode || IsReadOnly) {
					Cursor = Cursors.Default;
				}
				else {
					Cursor = HoverCursor;						
				}
			}
		}

		private enum MouseMoveState {
			Selection = 1, 
			None = 0
		}

		private MouseMoveState mouseMoveState = MouseMoveState.None;
		/// <summary>
		/// Anchor of a Shift-drag selection. It is set in OnMouseDown and cleared if that glyph is
		/// removed.
		/// </summary>
		private Glyph selectionStarting = null;
		/// <summary>
		/// Set by DragDropFinished for any result other than none, so the following mouse-up opens
		/// no menu. Cleared at each mouse-down.
		/// </summary>
		private bool suppressContextMenu = false;
		private void PerformMouseMove(MouseEventArgs e) {

			Point pt = new Point(e.X, e.Y);
			// Over the margin, the toolbar under the mouse gets the move and nothing is hovered.
			if(e.X < this.AutoScrollMargin.Width) {
				AbstractToolbar t = HitTestToolbar(e.X, e.Y);
				if(t != null) {
					t.OnMouseMove(e);
				}
				this.HoverGlyph = null;
				return;
			}
			if(capturedToolbar != null) {
				capturedToolbar.OnMouseMove(e);
				this.HoverGlyph = null;
				return;
			}

			pt = ViewportToLogical(pt);
            // The cursor cell comes from logical coordinates, so it follows zoom and scroll.
            this.cursorColumn = pt.X/this.EditorGridWidth;
			this.cursorLine = pt.Y/this.EditorGridHeight;

			bool isVirtual;
			Glyph hitTest = this.HitTest(pt, true, out isVirtual);
			// In viewer or read-only mode the glyph is only hovered and told about the move, and
			// the cursor stays the default.
			if(IsViewerMode || IsReadOnly) {
				this.HoverGlyph = hitTest;
				if(hitTest != null && !isVirtual) {
					hitTest.FireMouseMove(new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
				}
				Cursor = Cursors.Default;
				return;
			}
			switch(mouseMoveState) {
				case MouseMoveState.Selection:
					// During a Shift-drag, virtual glyphs are ignored and the selection runs from
					// the anchor to the glyph under the mouse.
					if(isVirtual) {
						hitTest = null;
					}
					this.HoverGlyph = null;
					GlyphCollection collection = null;
					// Over empty space, the nearest non-empty row at or above the mouse is used:
					// its first glyph when it lies above the anchor's row, otherwise its last.
					if(hitTest == null && selectionStarting != null && selectionStarting.GlyphCollection != null) {
						collection = FindLastestValidRow(pt);
						if(collection != null) {
							if(selectionStarting.Row > collection.Row) {
								hitTest = collection[0];
							}
							else {
								hitTest = collection[collection.Count - 1];
							}
						}
					}
					if(selectionStarting == null || selectionStarting.GlyphCollection == null) {
						selectionStarting = hitTest;
					}
					if(hitTest != null) {
						SetSelection(selectionStarting, hitTest);
					}
					break;
				default:
					// Each hover move restarts the timer with the viewport position, so a glyph
					// becomes active only after the mouse rests on it.
					timer.Stop();
					timerPt = new Point(e.X, e.Y);
					timer.Start();
					this.HoverGlyph = hitTest;
					if(hitTest != null && !isVirtual) {
						hitTest.FireMouseMove(new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
					}
					break;
			}
		}

		System.Timers.Timer timer = new System.Timers.Timer();
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			// Acts only while no glyph is active. Invoke runs the change on the UI thread and
			// waits for it.
			if(this.ActiveGlyph == null) {
				this.Invoke(new MethodInvoker(TimerElapsedImpl));
			}
		}

		private void TimerElapsedImpl() {
			Point local = this.timerPt;
			local = this.ViewportToLogical(local);
			// Activates the glyph under the last hover position, or sets null if there is none.
			this.ActiveGlyph = this.HitTest(local);
		}

		/// <summary>
		/// Najde nejlepsi(nejnizsi) a nejvice vlevo platny radek.
		/// </summary>
		/// <param name="pt">Souradnice mysi</param>
		/// <returns></returns>
		public GlyphCollection FindLastestValidRow(Point pt) {
			// Starts at the row under y and moves up to the first non-empty row; y 200 starts at
			// row 6. Rows below the last row are passed over.
			for(int i = pt.Y/EditorGridHeight; i >= 0; i--) {
				if(rows.Count > i && rows[i].Count > 0) {
					return rows[i];
				}
			}
			return null;
		}

		private void DragDropFinished(DragDropFinishedArgs e) {

			if(e == null || e.DataObject == null) {
				return;
			}

			SpecialDragDropEffects effects = e.Effects;
			// A right click that did not move ends the drag as ContextMenu: nothing was done, and
			// the mouse-up opens the menu.
			if(effects == SpecialDragDropEffects.ContextMenu) {
				effects = SpecialDragDropEffects.None;
			}
			if(effects != SpecialDragDropEffects.None) {
				this.suppressContextMenu = true;
			}

			// Only the editor's own data format is handled.
			if(e.DataObject.GetDataPresent(BaltieEditorControl.DataFormatName)) {
				//Try get format object
				GlyphExchange exchange = GlyphExchange.FromDataObject(e.DataObject);
				if(exchange == null) {
					return;
				}

				#region Validate
				// A missing or partly null clone array turns the result into Error.
				if(exchange.NewGlyphs == null) {
					effects = SpecialDragDropEffects.Error;
				}
				else {
					for(int i = 0; i < exchange.NewGlyphs.Length; i++) {
						if(exchange.NewGlyphs[i] == null) {
							effects = SpecialDragDropEffects.Error;
							break;
						}
					}
				}

				Glyph[] oldGlyphs = exchange.OldGlyphs;
				if(oldGlyphs != null) {
					for(int i = 0; i < oldGlyphs.Length; i++) {
						// A Copy result needs every original to report CanRemove, and a Move
						// result needs CanMove, checked against the original effect. The first
						// failure sets Error and shows that glyph's reason in a balloon.
						if(e.Effects == SpecialDragDropEffects.Copy) {
							if(oldGlyphs[i] == null || !oldGlyphs[i].CanRemove) {
								effects = SpecialDragDropEffects.Error;
								if(oldGlyphs[i] != null) {
									ShowBallonToolTip(oldGlyphs[i], oldGlyphs[i].ReasonMessageCannotRemove);
								}
								break;
							}
						}
						else if(e.Effects == SpecialDragDropEffects.Move) {
							if(oldGlyphs[i] == null || !oldGlyphs[i].CanMove) {
								effects = SpecialDragDropEffects.Error;
								if(oldGlyphs[i] != null) {
									ShowBallonToolTip(oldGlyphs[i], oldGlyphs[i].ReasonMessageCannotMove);
								}
								break;
							}
						}
					}
				}
				#endregion

				// The drag is over, so the engine's forced update ends.
				dragDropEngine.ForceBeginUpdate = false;
				// Focus goes to the editor that holds the dropped clones, or stays here.
				if(dataToDrag != null && dataToDrag.Length > 0 && dataToDrag[0] != null && dataToDrag[0].Editor != null) {
					dataToDrag[0].Editor.Focus();
				}
				else {
					this.Focus();
				}
				// notIgnore is true when the result changes code.
				bool notIgnore = effects != SpecialDragDropEffects.Error && effects != SpecialDragDropEffects.None && effects != SpecialDragDropEffects.Ignore;
				try {
					//Start update
					this.BeginUpdate();
					// This editor and, when different, the target editor are both in an update, so
					// changes to either are drawn once.
					if(dataToDrag != null && dataToDrag.Length > 0 && dataToDrag[0] != null && dataToDrag[0].Editor != this && dataToDrag[0].Editor != null) {
						dataToDrag[0].Editor.BeginUpdate();
					}

					// Select and Move clear the selection in this editor.
					if(effects == SpecialDragDropEffects.Select || effects == SpecialDragDropEffects.Move) {
						this.ResetSelection();
					}

					// Select restores the originals: unflagged and no longer temporary.
					if(effects == SpecialDragDropEffects.Select) {
						if(dataLocal != null) {
							foreach(Glyph instance in dataLocal) {
								if(instance != null) {
									instance.IsSelected = false;
									BaltieEditorControl.SetInActiveGlyph(instance, false);
								}
							}
						}
					}
					else {
						// Move or Copy outside copy state removes the originals. Move passes
						// validate false; its originals were checked with CanMove above.
						if((effects == SpecialDragDropEffects.Move || effects == SpecialDragDropEffects.Copy) && !exchange.InCopyState) {
							this.RemoveGlyphs(dataLocal, effects != SpecialDragDropEffects.Move);
						}
						// Delete, or a drop outside any editor, removes the glyphs.
						else if(effects != SpecialDragDropEffects.Remove || !this.RemoveGlyphs(dataLocal)) {
							if(dataLocal != null) {
								foreach(Glyph instance in dataLocal) {
									if(instance != null) {
										BaltieEditorControl.SetInActiveGlyph(instance, false);
									}
								}
							}
						}
					}
					// After a Select or Move of more than one glyph, the dropped clones are
					// selected in their editor.
					if(effects == SpecialDragDropEffects.Select || effects == SpecialDragDropEffects.Move) {
						if(dataToDrag != null && dataToDrag.Length > 1) {
							dataToDrag[0].Editor.SetSelection(dataToDrag[0], dataToDrag[dataToDrag.Length - 1]);
						}
					}
					

					//Check valid rowEndOfLine.
					if(notIgnore && dataToDrag != null && dataToDrag.Length > 0 && dataToDrag[dataToDrag.Length - 1] != null && dataToDrag[dataToDrag.Length - 1].Editor != null) {
						// Runs CheckValidRowEndOfLine on the row of the last dropped glyph. This
						// removes empty rows and joins the next row when this one no longer ends
						// in an end of line.
						dataToDrag[dataToDrag.Length - 1].Editor.CheckValidRowEndOfLine(dataToDrag[dataToDrag.Length - 1].Row);
					}
				
				}
				finally {
					// Active glyph after the drop: the first clone when code changed, else the
					// first original if it is still in this editor, else none.
					if(notIgnore && dataToDrag != null && dataToDrag.Length > 0 && dataToDrag[0].Editor != null) {
						dataToDrag[0].Editor.ActiveGlyph = dataToDrag[0];
					}
					else if(!notIgnore && dataLocal != null && dataLocal.Length > 0 && dataLocal[0].Editor == this) {
						this.ActiveGlyph = dataLocal[0];
					}
					else {
						this.ActiveGlyph = null;
					}
					// Each clone is told the final effect.
					if(notIgnore && dataToDrag != null) {
						AfterDragDropEventArgs args = new AfterDragDropEventArgs(dataToDrag, effects);
						foreach(Glyph glyph in dataToDrag) {
							if(glyph != null) {
								glyph.AfterDragDrop(args);
							}
						}
					}
					// Closes the updates opened above, this editor first.
					this.ForceCalcCommentSections();
					this.EndUpdate();

					if(dataToDrag != null && dataToDrag.Length > 0 && dataToDrag[0] != null && dataToDrag[0].Editor != this && dataToDrag[0].Editor != null) {
						dataToDrag[0].Editor.ForceCalcCommentSections();
						dataToDrag[0].Editor.EndUpdate();
					}
				}

				//Pokud je to drgging.
				undoRedoEngine.EndUndoRedoOperation();
				// The undo operation ended just before this is the one OnMouseDown opened before
				// the drag. The EndUpdate that follows never takes the counter below zero, so at
				// zero it only repeats the flush.
				this.ForceCalcCommentSections();
				this.EndUpdate();
			}
		}

		private void DragDropFinishedSetupActiveGlyphs(bool notIgnore, Glyph[] dataToDrag, SpecialDragDropEffects effects) {
		}
		#endregion
	
		#region Mouse wheel
		protected override void OnMouseWheel(MouseEventArgs e) {
			// While a form editor is open on the editing glyph, it takes the wheel. Otherwise the
			// view scrolls and hover is refreshed, because other content is now under the pointer.
			if(this.EditingGlyph != null && this.EditingGlyph.CurrentUIGlyphEditor is UIFormEditor) {
				this.EditingGlyph.CurrentUIGlyphEditor.OnMouseWheel(e);
			}
			else {
				base.OnMouseWheel (e);
				PerformMouseMove(e);
			}
		}
		#endregion
		#region OnMouseLeave
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave (e);
			// Stopping the timer keeps a glyph from becoming active after the mouse has left.
			this.timer.Stop();
			this.HoverGlyph = null;
		}
		#endregion

		/// <summary>
		/// True if was selection or active glyph.
		/// </summary>
		public bool HadSelection {
			// True between a mouse-down that found a selection or an editing glyph and the next
			// mouse-up.
			get {
				return hadSelection;
			}
		}
		ToggleToolbar toggleToolbar;

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowToggleToolbar {
			// Setting Visible on the toolbar recalculates the margin and layout.
			get {
				return this.toggleToolbar.Visible;
			}
			set {
				this.toggleToolbar.Visible = value;
			}
		}

		/// <summary>
		/// Calcs toolbar positions.
		/// </summary>
		internal void CalcToolbarPosition() {
			// The margin width is the sum of the visible toolbar sizes, for example the
			// line-number toolbar's size plus 14 when the toggle strip is shown. The scroll range,
			// layout and paint are then refreshed.
			int width = 0;
			for(int i = 0; i < toolbars.Count; i++) {
				AbstractToolbar t = toolbars[i];
				if(t.Visible) {
					width += t.Size;
				}
			}
			this.AutoScrollMargin = new Size(width, 0);
			this.CalcLongestLine();
			this.OnLayout(new LayoutEventArgs(this, "AutoScrollMargin"));
			this.Invalidate();
		}

		/// <summary>
		/// Gets or sets autoscroll margin position.
		/// </summary>
		[Browsable(false)]
		public Point AutoScrollMarginPosition {
			// Viewport position of the content origin: the scroll position plus the toolbar margin
			// scaled by zoom and rounded up. AutoScrollPosition (-100,-58), a 14x0 margin and zoom
			// 1.5 give (-79,-58).
			get {
				return AutoScrollPosition + new Size((int)Math.Ceiling(AutoScrollMargin.Width*zoom), (int)Math.Ceiling(AutoScrollMargin.Height*zoom));
			}
			set {
				// The setter removes the same scaled margin before assigning.
				AutoScrollPosition = value - new Size((int)Math.Ceiling(AutoScrollMargin.Width*zoom), (int)Math.Ceiling(AutoScrollMargin.Height*zoom));
			}
		}

		/// <summary>
		/// Returns number of pixels scrolled when VScroll property value is changed by +/-1.
		/// </summary>
		protected override int ScrollStepVert {
			// One scroll step is one row at the current zoom: 29 at zoom 1.5 gives 44.
			get {
				return (int)Math.Ceiling(EditorGridHeight*zoom);
			}
		}

		/// <summary>
		/// Gets the client rectangle of autoscroll area. Takes in mind AutoScrollMargin.
		/// </summary>
		protected internal override Rectangle AutoScrollClientRectangle {
			// Leaves out the scaled toolbar margin on the left.
			get {
				Rectangle rect = base.AutoScrollClientRectangle;
				Size size = AutoScrollMargin;
				rect.X = (int)Math.Ceiling(size.Width*zoom);
				rect.Width -= (int)Math.Ceiling(AutoScrollMargin.Width*zoom);
				return rect;
			}
		}

		/// <summary>
		/// Gets or sets autoscroll position.
		/// </summary>
		public Point AutoScrollPosition {
			get {
				return base.AutoScrollPosition;
			}
			set {
				base.AutoScrollPosition = value;
			}
		}

		/// <summary>
		/// Overrided invalidation after scroll.
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		protected override void OnUserScroll(int deltaX, int deltaY) {
			// Also scrolls the toolbar strip vertically by the same amount, so line numbers and
			// toggles follow the rows.
			base.OnUserScroll(deltaX, deltaY);
			base.ScrollWindow(new Rectangle(0, 0, (int)Math.Floor(base.AutoScrollMargin.Width*this.Zoom), this.ClientHeight), 0, deltaY);
		}

		#region Layout methods
		/// <summary>
		/// Recalcs toolbar positions.
		/// </summary>
		/// <param name="levent"></param>
		protected override void OnLayout(LayoutEventArgs levent) {
			base.OnLayout(levent);
			
			// Visible toolbars are placed left to right from x 0 in list order, each at full
			// client height. The null check covers layouts raised during construction, before the
			// toolbar list exists.
			if(toolbars != null) {
				Size size = ClientSize;
				int left = 0;
				foreach(AbstractToolbar toolbar in toolbars) {
					if(toolbar.Visible) {
						int width = toolbar.Size;
						toolbar.SetBounds(new Rectangle(left, 0, width, size.Height));
						left += width;
					}
				}
			}
		}

		#endregion

		#region Mouse down logic
		/// <summary>
		/// Event invoked at mouse down.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e) {
			// Each press re-enables the context menu for the following mouse-up.
			suppressContextMenu = false;
			if(IsViewerMode || IsReadOnly) {
				base.OnMouseDown(e);
				return;
			}

			// Presses over the margin go to the toolbar there.
			if(e.X < this.AutoScrollMargin.Width) {
				AbstractToolbar toolbar = HitTestToolbar(e.X, e.Y);
				if(toolbar != null) {
					toolbar.OnMouseDown(e);
				}
				return;
			}

			base.OnMouseDown(e);
			// Recorded before this click changes anything.
			hadSelection = this.selectionStart != null || this.EditingGlyph != null;

			// Takes focus so key handling reaches the editor. Drag data from a previous press is
			// dropped.
			this.Focus();
			dataLocal = null;
			dataToDrag = null;
			Point pt = new Point(e.X, e.Y);
			pt = ViewportToLogical(pt);
			Glyph hitTest = this.HitTest(pt);

			// The clicked glyph becomes active, or none when the click hits empty space.
			ActiveGlyph = hitTest;
			if(ActiveGlyph != null) {
				ActiveGlyph.FireMouseDown(new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta));
			}
			// A click outside the selection clears it. A click on a selected glyph keeps it so it
			// can be dragged.
			if(hitTest == null || !hitTest.IsSelected) {
				if(this.SelectionLength > 0) {
					this.SetSelection(null, null);
				}
			}

			// Selection and dragging start only on single clicks. Other clicks reach the glyph
			// only through FireMouseDown.
			if(e.Clicks == 1) { //single click
				// A click outside the editing glyph's client part ends editing.
				if(this.EditingGlyph != null && this.EditingGlyph.HitTest(pt) != HitTestInfo.Client) {
					this.EditingGlyph.EndEdit(true);
				}
				// Only hits on a glyph's caption start selecting or dragging.
				if(hitTest != null && hitTest.Editor == this && (hitTest.HitTest(pt)&HitTestInfo.Caption) == HitTestInfo.Caption) {
					// Shift with the left button starts a drag selection anchored at the glyph.
					if((Control.ModifierKeys & Keys.Shift) != 0 && e.Button == MouseButtons.Left) {
						this.mouseMoveState = MouseMoveState.Selection;
						selectionStarting = hitTest;
						SetSelection(selectionStarting, selectionStarting);
					}
					else if(e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) {
						mouseMoveState = MouseMoveState.None;
						if(hitTest.IsSelected) {
							dataLocal = GetSelectedGlyphs();
						}
						else {
							ValidateSelectionArgs args = new ValidateSelectionArgs(hitTest, hitTest);
							EnumerateValidateSelection(hitTest, hitTest, args);
							object array = new FastArray<Glyph>();
							EnumerateGlyphs(args.FirstGlyph, args.LastGlyph, ref array, new EnumGlyphCallback(EnumGetGlyphCollection));
							dataLocal = ((FastArray<Glyph>)array).ToArray();
							if(dataLocal.Length > 1) {
								SetSelection(dataLocal[0], dataLocal[dataLocal.Length - 1]);
							}
						}
						if(dataLocal != null && dataLocal.Length > 0) {
							dataToDrag = CreateGlyphsClone(ref dataLocal);

							if(dataLocal != null && dataLocal.Length != 0) {
								if(e.Button != MouseButtons.Right && (Control.ModifierKeys&Keys.Control) != Keys.Control) {
									foreach(Glyph glyph in dataLocal) {
										BaltieEditorControl.SetInActiveGlyph(glyph, true);
									}
								}

								GlyphExchange exchange = null;
								dragDropEngine.ForceBeginUpdate = true;
								exchange = new GlyphExchange(dataToDrag, dataLocal, e.Button == MouseButtons.Right, false, MELMEREN.Baltie4.Editor.ClipboardEngine.CheckFlags(dataLocal));
								exchange.CopyActionChanged +=new EventHandler(exchange_CopyActionChanged);

								DragDropEffects effects = DragDropEffects.None;
								if(e.Button == MouseButtons.Left) {
									effects = DragDropEffects.All;
								}
								else if(e.Button == MouseButtons.Right) {
									effects = DragDropEffects.Copy;
								}
								else {
									throw new ApplicationException();
								}

								undoRedoEngine.BeginUndoRedoOperation();
								IDataObject data = exchange.GetDataObject();
								if(!DragDropEngine.DoDragDrop(data, effects, new DragDropFinishedCallback(DragDropFinished))) {
									DragDropFinished(new DragDropFinishedArgs(data, SpecialDragDropEffects.Error));
								}
							}
						}
					}
				}
			}
		}
		#endregion


		

		#region Toolbars logic
		
		private AbstractToolbar HitTestToolbar(int x, int y) {
			for(int i = 0; i < toolbars.Count; i++) {
				AbstractToolbar bar = toolbars[i];
				if(bar.Visible) {
					Rectangle rect = bar.Bounds;
					if(rect.X <= x && rect.Top <= y && rect.Right > x && rect.Bottom > y) {
						return bar;
					}
				}
			}
			return null;
		}
		#endregion

		#region Events & Properties from collections
		/// <summary>
		/// Find out glyph from command.
		/// </summary>
		/// <param name="iconCommand">IconCommand that represents glyph</param>
		/// <returns>Glyph</returns>
		public Glyph CommandToGlyph(MELMEREN.Baltie4.IconCode.IconCommand iconCommand) {
			if(iconCommand == null) {
				throw new ArgumentNullException("iconCommand");
			}
			return (Glyph)commandToGlyph[iconCommand];
		}
		#endregion

		/// <summary>
		/// Creates new deep copy of glyphs.
		/// </summary>
		/// <param name="glyphs">Array of glyphs</param>
		/// <returns>Array of clones.</returns>
		/// <seealso cref="MELMEREN.Baltie4.Editor.Glyphs.Glyph.CreateDragDropClone()"/>
		public static Glyph[] CreateGlyphsClone(Glyph[] glyphs) {
			return CreateGlyphsClone(ref glyphs);
		}

		/// <summary>
		/// Creates new deep copy of glyphs.
		/// </summary>
		/// <param name="glyphs">Array of glyphs</param>
		/// <returns>Array of clones.</returns>
		/// <seealso cref="MELMEREN.Baltie4.Editor.Glyphs.Glyph.CreateDragDropClone()"/>
		public static Glyph[] CreateGlyphsClone(ref Glyph[] glyphs) {
			if(glyphs == null) {
				return null;
			}
			FastArray<Glyph> cloned = new FastArray<Glyph>(glyphs.Length);
			FastArray<Glyph> newGlyphs = new FastArray<Glyph>(glyphs.Length);
			for(int i = 0; i < glyphs.Length; i++) {
				Glyph[] dragClones = glyphs[i].CreateDragDropClone();
				if(dragClones != null) {
					for(int j = 0; j < dragClones.Length; j++) {
						cloned.Add(dragClones[j]);
						newGlyphs.Add(glyphs[i]);
						BaltieEditorControl.SetInActiveGlyph(dragClones[j], false);
					}
				}
			}
			glyphs = newGlyphs.ToArray();
			return cloned.ToArray();
		}
		
		/// <summary>
		/// Removes all glyphs via the code provider.
		/// </summary>
		public void RemoveAllGlyphs() {
			codeProvider.RemoveAllGlyphs();
		}

		/// <summary>
		/// Remove glyphs.
		/// </summary>
		/// <param name="glyphs"></param>
		internal bool RemoveGlyphs(Glyph[] glyphs) {
			return this.RemoveGlyphs(glyphs, true);
		}

		/// <summary>
		/// Remove glyphs.
		/// </summary>
		/// <param name="glyphs"></param>
		/// <param name="validate"></param>
		internal bool RemoveGlyphs(Glyph[] glyphs, bool validate) {
			if(glyphs == null || glyphs.Length == 0) {
				return false;
			}
			if(validate) {
				foreach(Glyph glyph in glyphs) {
					if(!glyph.CanRemove) {
						return false;
					}
				}
			}
			this.BeginUpdate();
			undoRedoEngine.BeginUndoRedoOperation("");
			try {
				int row = glyphs[0].Row;
				foreach(Glyph glyph in glyphs) {
					glyph.Remove();
					glyph.Dispose();
				}
				if(glyphs.Length == 1 && glyphs[0] is EndOfLineGlyph && rows.Count > row + 1 
					&& rows[row].RowRegion == rows[row + 1].RowRegion && rows[row].Count != 0) {
					rows[row + 1].Indent = 0;
				}
				int rowCount = this.rows.Count;
				CheckValidRowEndOfLine(row);
				if(this.rows.Count != rowCount) {
					this.InvalidateLinesFromRow(row);
				}
				else {
					this.InvalidateLineToEnd(glyphs[0]);
				}
				return true;
			}
			finally {
				undoRedoEngine.EndUndoRedoOperation();
				this.EndUpdate();
			}
		}


		#region Helpers
		/// <summary>
		/// Check rows glyphs count on row of glyph.
		/// </summary>
		/// <param name="glyph">Glyph</param>
		/// <returns>True if rows has been joined</returns>
		public bool CheckValidRowEndOfLine(Glyph glyph) {
			if(glyph == null) {
				throw new ArgumentNullException("glyph");
			}
			if(glyph.Editor != this) {
				throw new ArgumentException("glyph");
			}
			return CheckValidRowEndOfLine(glyph.Row);
		}

		/// <summary>
		/// Vraci kvalitni ikonku v okoli zadaneho glypu.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="row"></param>
		/// <returns></returns>
		public Glyph FindNearestGlyph(int row, int index) {
			if(row < 0) {
				row = 0;
			}
			if(index < 0) {
				index = 0;
			}
			while(row < rows.Count) {
				if(rows[row].Count > index) {
					return rows[row][index];
				}
				index = 0;
				row++;
			}
			return this.FindLastGlyph();
		}

		/// <summary>
		/// Vraci kvalitni ikonku v okoli zadanych souradnic (sloupec, radek).
		/// </summary>
		/// <param name="coordinates"></param>
		/// <returns></returns>
		public Glyph FindNearestGlyph(Point coordinates) {
			return FindNearestGlyph(coordinates.Y, coordinates.X);
		}

		/// <summary>
		/// Check rows glyphs count from specified row.
		/// </summary>
		/// <param name="row">Glyph's row index</param>
		/// <returns>True if rows has been joined</returns>
		public bool CheckValidRowEndOfLine(int row) {
			int searchCount = 1;
			int index = row;
			while(index < rows.Count) {
				if(rows[index].Count == 0) {
					rows.RemoveAt(index);
				}
				else {
					if(searchCount < 0) {
						break;
					}
					searchCount --;
					index ++;
				}
			}
			if(row + 1 < rows.Count) {
				if(rows[row].Count == 0 || (rows[row][rows[row].Count - 1].State&DrawGlyphState.EndOfLine) == 0) {
					int i = 0;
					while(i < rows[row + 1].Count) {
						Glyph glyph = rows[row + 1][i];
						glyph.GlyphCollection.Remove(glyph);
						rows[row].Add(glyph);
					}
					rows.RemoveAt(row + 1);
					return true;
				}
			}
			return false;
		}
		#endregion

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			try {
				this.AllowDrop = true;
			}
            catch(System.Threading.ThreadAbortException) {
                throw;
            }
            catch(System.Threading.ThreadInterruptedException) {
                throw;
                }
			catch(XThreadAbortException) {
				throw;
			}
			catch(Exception exception) {
				ErrorReportingLogger.ReportNonfatalException(exception);                
			}
			this.BackColor = System.Drawing.Color.Black;
			this.Name = "BaltieEditorControl";
			this.Size = new System.Drawing.Size(408, 320);
		}

		#region Impl RowsChange loigc
		private void RowsRemoved(object sender, Glyphs.Data.CollectionChangeEventArgs e) {
			if(IsUpdating) {
				this.remeasureAfterEndUpdate = true;
				return;
			}
			this.CalcLongestLine();
		}

		private void RowsAdded(object sender, Glyphs.Data.CollectionChangeEventArgs e) {
			if(IsUpdating) {
				this.remeasureAfterEndUpdate = true;
				return; 
			}
			SetAutoScrollMaximum(AutoScrollMaximum.Width + 1, (int)Math.Ceiling(rows.Count*EditorGridHeight*zoom) + 1);
		}
		#endregion

		private void exchange_CopyActionChanged(object sender, EventArgs e) {
			GlyphExchange exchange = sender as GlyphExchange;
			if(exchange != null && exchange.OldGlyphs != null) {
				this.BeginUpdate();
				foreach(Glyph glyph in exchange.OldGlyphs) {
					BaltieEditorControl.SetInActiveGlyph(glyph, !exchange.InCopyState);
				}
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Gets drag drop handler that selects, removes, moves and copy glyphs.
		/// </summary>
		public SimpleDragDropController SimpleDragDropController {
			get {
				if(simpleDragDropController == null) {
					lock(this) {
						if(simpleDragDropController == null) {
							simpleDragDropController = new SimpleDragDropController(this);
						}
					}
				}
				return simpleDragDropController;
			}
		}

		/// <summary>
		/// Gets assigned drag drop engine.
		/// </summary>
		public MELMEREN.Windows.Forms.DragDropEngine DragDropEngine {
			get {
				return ddEngine;
			}
		}

	    #region Assigned methods on events
		void HoverGlyphToolTipChanged(object sender, EventArgs e) {
			if(hoverGlyph != null) {
				toolTip.SetToolTip(this, this.HoverGlyph.ToolTip);
			}
		}

		public void ResetDesignerVariables() {
			this.BeginMassiveUpdate();
			this.DesignerVariables["Behavior.AutoHighlight"] = true;
			this.DesignerVariables["Behavior.FakeRow"] = 3;
			this.DesignerVariables["Behavior.EditAfterEditing"] = true;
			this.DesignerVariables["Behavior.AutoIndent"] = true;
			this.DesignerVariables["Behavior.IsReadOnly"] = false;
			this.DesignerVariables["Behavior.IsViewerMode"] = false;
			this.DesignerVariables["Behavior.AllowContextMenu"] = true;
			this.DesignerVariables["Behavior.AllowContextMenuWhileReadOnly"] = false;
			this.EndUpdate();
		}

		/// <summary>
		/// Event invoked from HoverGlyph.
		/// </summary>
		/// <param name="e"></param>
		protected void OnHoverGlyphChanged(EventArgs e) {
			if(hoverGlyphChangedHandler != null) {
				hoverGlyphChangedHandler(this, e);
			}
		}

		public event EventHandler HoverGlyphChanged {
			add {
				hoverGlyphChangedHandler += value;
			}
			remove {
				hoverGlyphChangedHandler -= value;
			}
		}

		private void designerVariables_DesignerVariableChanged(object sender, DesignerVariableChangedEventArgs e) {
			this.FireSystemSettingsChanged(e);
		}
		private EventHandler codeProviderChangedHandler;
		/// <summary>
		/// Event invoked when CodeProvider changed.
		/// </summary>
		public event EventHandler CodeProviderChanged {
			add {
				codeProviderChangedHandler += value;
			}
			remove {
				codeProviderChangedHandler -= value;
			}
		}

		/// <summary>
		/// Overrides OnAutoScrollPosition.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnAutoScrollPositionChanged(AutoScrollEventArgs e) {
			if(checkScrollPosition) {
				if(e.NewValue.Y + AutoScrollPage.Height < AutoScrollMaximum.Height) {
					float over = e.NewValue.Y % (this.EditorGridHeight * this.zoom);
					if(over > this.EditorGridHeight*zoom/2) {
						over -= this.EditorGridHeight * zoom;
					}
					e.NewValue = new Point(e.NewValue.X, e.NewValue.Y - (int)over);
				}
			}
			base.OnAutoScrollPositionChanged(e);
		}
		/// <summary>
		/// Raises the CodeProviderChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCodeProviderChanged(EventArgs e) {
			if(codeProviderChangedHandler != null) {
				codeProviderChangedHandler(this, e);
			}
		}


		public bool HasGlyphs {
			get {
				return rows.Count > 0 && rows[0].Count > 0;
			}
		}
		#endregion

		BaltieEditorControlMessageFilter messageFilter;

		SimpleDragDropController simpleDragDropController;

		private MELMEREN.Windows.Forms.DragDropEngine ddEngine;

		private Glyph[] dataToDrag;
		private Glyph[] dataLocal;

		/// <summary>
		/// Code provider.
		/// </summary>
		IGlyphCodeProvider codeProvider = NullGlyphCodeProvider.Instance;

		private Hashtable commandToGlyph = new Hashtable();

		internal Glyph editingGlyph;

		RenderQuality renderQuality;
		LineNumberToolbar lineNumberToolbar;

		public virtual bool IsConjureControl {
			get {
				return false;
			}
		}

		public bool NavigateToHelp {
			get {
				return navigateToHelp;
			}
			set {
				navigateToHelp = value;
			}
		}

        /// <summary>
        /// Gets or sets the value indicating if the mouse wheel scrolling should be improved.
        /// </summary>
        [DefaultValue(true)]
        public override bool IsMouseWheelEnhancedScrollingEnabled {
            get {
                return base.IsMouseWheelEnhancedScrollingEnabled;
            }
            set {
                base.IsMouseWheelEnhancedScrollingEnabled = value;
            }
        }

		/// <summary>
		/// Gets the glyph being edited.
		/// </summary>
		public Glyph EditingGlyph {
			get {
				return editingGlyph;
			}
		}

		/// <summary>
		/// Gets or sets render quality.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(RenderQuality.Default)]
		public RenderQuality RenderQuality {
			get {
				return renderQuality;
			}
			set {
				if(renderQuality != value) {
					renderQuality = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets the toggle toolbar.
		/// </summary>
		public ToggleToolbar ToggleToolbar {
			get {
				return toggleToolbar;
			}
		}

		/// <summary>
		/// Gets the line number toolbar.
		/// </summary>
		public LineNumberToolbar LineNumberToolbar {
			get {
				return lineNumberToolbar;
			}
		}

		/// <summary>
		/// Returns all toolbars.
		/// </summary>
		public IEnumerable GetToolbars() {
			return toolbars;
		}

		/// <summary>
		/// Removes the toolbar.
		/// </summary>
		public void RemoveToolbar(AbstractToolbar toolbar) {
			if(toolbar == null) {
				throw new ArgumentNullException("toolbar");
			}
			if(!toolbars.Contains(toolbar)) {
				throw new ArgumentException("toolbar");
			}
			toolbars.Remove(toolbar);
			CalcToolbarPosition();
		}

		/// <summary>
		/// Inserts the toolbar at the specified index.
		/// </summary>
		public void InsertToolbar(int index, AbstractToolbar toolbar) {
			if(index < 0 || index > toolbars.Count) {
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			}
			if(toolbar == null) {
				throw new ArgumentNullException("toolbar");
			}
			if(toolbars.Contains(toolbar)) {
				throw new ArgumentException("toolbar");
			}
			toolbars.Insert(index, toolbar);
			CalcToolbarPosition();
		}

		/// <summary>
		/// Adds the toolbar.
		/// </summary>
		public void AddToolbar(AbstractToolbar toolbar) {
			if(toolbar == null) {
				throw new ArgumentNullException("toolbar");
			}
			if(toolbars.Contains(toolbar)) {
				throw new ArgumentException("toolbar");
			}
			toolbars.Add(toolbar);
			CalcToolbarPosition();
		}

		#region IDragDropControl
		bool IDragDropControl.Focus() {
			return this.Focus();
		}

		Size IDragDropControl.Size {
			get {
				return this.Size;
			}
		}

		Size IDragDropControl.AutoScrollPage {
			get {
				return base.AutoScrollPage;
			}
			set {
				base.AutoScrollPage = value;
			}
		}

		Size IDragDropControl.AutoScrollMaximum {
			get {
				return base.AutoScrollMaximum;
			}
			set {
				base.AutoScrollMaximum = value;
			}
		}
		#endregion
	}
}
