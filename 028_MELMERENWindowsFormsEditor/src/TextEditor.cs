using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.Windows.Forms.Editor
{
	/// <summary>
	/// The text editor control: shows a <see cref="TextEditor.Document"/> through a
	/// <see cref="DocumentRenderer"/>, with gutter bars on the left, and edits it through its
	/// <see cref="DocumentController"/>, driven by prioritized keyboard controllers and mouse hooks.
	/// </summary>
	public partial class TextEditor : Control, ITextEditorConnection
	{
		#region State
		/// <summary>
		/// Milliseconds between two blinks of the caret.
		/// </summary>
		private const int CaretBlinkTime = 500;

		private readonly DefaultTextCaret textCaret;
		private readonly DocumentController controller;
		private readonly GDIPlusDocumentRendererPainter painter;
		private readonly DocumentRenderer renderer;
		private readonly DefaultKeyboardController defaultKeyboardController;
		private readonly GutterBar.GutterBarCollection gutterBars;
		private readonly VScrollBar vScrollBar;
		private readonly HScrollBar hScrollBar;
		private readonly Timer caretTimer;

		/// <summary>
		/// The priorities of the editor's own keyboard controllers. A controller added above the
		/// editor's typing is asked before it (a list window taking the arrows), one added below
		/// after it, so that it sees the typed character in the document (the member list).
		/// </summary>
		private const int DefaultKeyboardControllerPriority = 0;
		private const int FindControllerPriority = -90;

		/// <summary>
		/// The keyboard controllers, ordered by descending priority: the first is asked first.
		/// </summary>
		private readonly List<KeyValuePair<int, IKeyboardController>> keyboardControllers = new List<KeyValuePair<int, IKeyboardController>>();
		private readonly List<KeyValuePair<int, IMouseHook>> mouseHooks = new List<KeyValuePair<int, IMouseHook>>();

		/// <summary>
		/// A surface used to measure the document when no paint is running.
		/// </summary>
		private readonly Bitmap measureBitmap = new Bitmap(1, 1);

		private DefaultFindController findController;
		private IHighlightingDecorator highlightingDecorator;
		private Document document;

		/// <summary>
		/// The display line shown at the top and the horizontal scroll in pixels.
		/// </summary>
		private int topLine;
		private int scrollX;
		private float maxLineWidth;

		private Color lineHighlightColor = Color.Transparent;
		private bool singleLine;
		private int gutterSeparatorSpace;
		private bool caretShown = true;
		private bool showCaret = true;
		private bool autoScroll;
		private bool autoHideScrollBars;
		private BorderStyle borderStyle = BorderStyle.None;
		private bool selecting;
		private GutterBar mouseGutterBar;
		#endregion

		#region ctor
		/// <summary>
		/// Creates an editor showing an empty document.
		/// </summary>
		public TextEditor()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
				ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			Cursor = Cursors.IBeam;
			Font = new Font(FontFamily.GenericMonospace, 10f);

			textCaret = new DefaultTextCaret();
			controller = new DocumentController(textCaret, this);
			controller.DocumentChanging += controller_DocumentChanging;
			controller.DocumentChanged += controller_DocumentChanged;
			controller.TextCursor.CoordinatesChanged += textCursor_CoordinatesChanged;
			controller.Selection.Changed += selection_Changed;

			painter = new GDIPlusDocumentRendererPainter(Font);
			renderer = new DocumentRenderer(painter);

			vScrollBar = new VScrollBar();
			vScrollBar.Dock = DockStyle.Right;
			vScrollBar.Cursor = Cursors.Default;
			vScrollBar.Scroll += vScrollBar_Scroll;
			hScrollBar = new HScrollBar();
			hScrollBar.Dock = DockStyle.Bottom;
			hScrollBar.Cursor = Cursors.Default;
			hScrollBar.Scroll += hScrollBar_Scroll;
			Controls.Add(vScrollBar);
			Controls.Add(hScrollBar);

			caretTimer = new Timer();
			caretTimer.Interval = CaretBlinkTime;
			caretTimer.Tick += caretTimer_Tick;

			// The collection checks that GutterBars is still null while it is created.
			gutterBars = new GutterBar.GutterBarCollection(this);

			defaultKeyboardController = new DefaultKeyboardController(controller, this);
			AddKeyboardController(defaultKeyboardController, DefaultKeyboardControllerPriority);
			findController = new DefaultFindController(this);
			AddKeyboardController(findController.KeyboardController, FindControllerPriority);

			Document = new Document();
		}

		/// <summary>
		/// Releases the controllers, the painter and the timers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				caretTimer.Dispose();
				Document = null;
				foreach (KeyValuePair<int, IKeyboardController> entry in keyboardControllers.ToArray())
					entry.Value.Dispose();
				keyboardControllers.Clear();
				foreach (KeyValuePair<int, IMouseHook> entry in mouseHooks.ToArray())
					entry.Value.Dispose();
				mouseHooks.Clear();
				controller.Dispose();
				painter.Dispose();
				measureBitmap.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the controller that edits the document of this editor.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DocumentController Controller
		{
			get { return controller; }
		}

		/// <summary>
		/// Gets or sets the shown document; null shows nothing.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document Document
		{
			get { return controller.Document; }
			set { controller.Document = value; }
		}

		/// <summary>
		/// Shows the document and edits it with the given undo/redo buffer controller (null lets
		/// the controller make its own).
		/// </summary>
		public void SetDocument(Document document, IUndoRedoBufferController undoRedoBuffer)
		{
			controller.SetDocument(document, undoRedoBuffer);
		}

		/// <summary>
		/// Gets or sets the decorator that colours the text; null shows it in the default colours.
		/// The decorator follows the text of the shown document.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IHighlightingDecorator HighlightingDecorator
		{
			get { return highlightingDecorator; }
			set
			{
				if (highlightingDecorator == value)
					return;
				if (highlightingDecorator != null)
				{
					highlightingDecorator.LinesChanged -= highlightingDecorator_LinesChanged;
					highlightingDecorator.Text = null;
				}
				highlightingDecorator = value;
				if (highlightingDecorator != null)
				{
					highlightingDecorator.Text = document != null ? document.Text : null;
					highlightingDecorator.LinesChanged += highlightingDecorator_LinesChanged;
				}
				InvalidateText();
			}
		}

		/// <summary>
		/// Gets or sets whether the document may be changed through this editor.
		/// </summary>
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get { return controller.ReadOnly; }
			set
			{
				controller.ReadOnly = value;
				UpdateUIState();
			}
		}

		/// <summary>
		/// Gets or sets whether Tab inserts a tab character rather than spaces.
		/// </summary>
		[DefaultValue(false)]
		public bool KeepTabs
		{
			get { return defaultKeyboardController.KeepTabs; }
			set { defaultKeyboardController.KeepTabs = value; }
		}

		/// <summary>
		/// Gets or sets whether the editor holds one line only: no new lines, no scroll bars, and
		/// Tab and Return are left to the form.
		/// </summary>
		[DefaultValue(false)]
		public bool SingleLine
		{
			get { return singleLine; }
			set
			{
				if (singleLine == value)
					return;
				singleLine = value;
				defaultKeyboardController.SingleLine = value;
				defaultKeyboardController.AcceptsReturn = !value;
				defaultKeyboardController.AcceptsTab = !value;
				controller.DisableNewLines = value;
				UpdateScrollBars();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the background colour of the line of the caret; <see cref="Color.Transparent"/>
		/// turns the highlight off.
		/// </summary>
		public Color LineHighlightColor
		{
			get { return lineHighlightColor; }
			set
			{
				lineHighlightColor = value;
				renderer.LineHighlightColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets the gutter bars shown left of the text.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GutterBar.GutterBarCollection GutterBars
		{
			get { return gutterBars; }
		}

		/// <summary>
		/// Gets or sets the space in pixels between the gutter bars and the text.
		/// </summary>
		[DefaultValue(0)]
		public int GutterSeparatorSpace
		{
			get { return gutterSeparatorSpace; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				gutterSeparatorSpace = value;
				HandleGutterWidthChanged();
			}
		}

		/// <summary>
		/// Gets or sets whether the caret is drawn while the editor has the focus.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowCaret
		{
			get { return showCaret; }
			set
			{
				showCaret = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets whether the view follows the caret wherever it is moved, also by code (as
		/// when text is appended with the caret).
		/// </summary>
		[DefaultValue(false)]
		public bool AutoScroll
		{
			get { return autoScroll; }
			set { autoScroll = value; }
		}

		/// <summary>
		/// Gets or sets whether a scroll bar is hidden while the whole text fits in its direction.
		/// </summary>
		[DefaultValue(false)]
		public bool AutoHideScrollBars
		{
			get { return autoHideScrollBars; }
			set
			{
				autoHideScrollBars = value;
				UpdateScrollBars();
			}
		}

		/// <summary>
		/// Gets or sets the border: the line styles give a single line, the others a sunken edge.
		/// </summary>
		[DefaultValue(BorderStyle.None)]
		public BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set
			{
				if (borderStyle == value)
					return;
				borderStyle = value;
				if (IsHandleCreated)
					RecreateHandle();
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				const int WS_BORDER = 0x00800000;
				const int WS_EX_CLIENTEDGE = 0x00000200;
				CreateParams createParams = base.CreateParams;
				switch (borderStyle)
				{
					case BorderStyle.None:
						break;
					case BorderStyle.FixedSingle:
					case BorderStyle.FixedDouble:
					case BorderStyle.Dotted:
					case BorderStyle.Dashed:
						createParams.Style |= WS_BORDER;
						break;
					default:
						createParams.ExStyle |= WS_EX_CLIENTEDGE;
						break;
				}
				return createParams;
			}
		}

		/// <summary>
		/// Gets or sets the font of the text.
		/// </summary>
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				if (painter != null)
				{
					painter.Font = value;
					UpdateScrollBars();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets the height of one text line in pixels.
		/// </summary>
		[Browsable(false)]
		public float LineHeight
		{
			get
			{
				using (Graphics graphics = Graphics.FromImage(measureBitmap))
				{
					painter.Acquire(graphics);
					try
					{
						return painter.LineHeight;
					}
					finally
					{
						painter.Release(graphics);
					}
				}
			}
		}

		/// <summary>
		/// Gets the area of the control in which the text is drawn.
		/// </summary>
		[Browsable(false)]
		public Rectangle TextArea
		{
			get
			{
				Rectangle client = ClientRectangle;
				int left = GutterWidth;
				int right = client.Width - (vScrollBar.Visible ? vScrollBar.Width : 0);
				int bottom = client.Height - (hScrollBar.Visible ? hScrollBar.Height : 0);
				return new Rectangle(left, 0, Math.Max(0, right - left), Math.Max(0, bottom));
			}
		}

		/// <summary>
		/// Gets the total width of the gutter bars and the separator space.
		/// </summary>
		private int GutterWidth
		{
			get
			{
				int width = 0;
				for (int i = 0; i < gutterBars.Count; i++)
					width += gutterBars[i].Width;
				return gutterBars.Count > 0 ? width + gutterSeparatorSpace : width;
			}
		}

		/// <summary>
		/// Gets the features the renderer draws the document with.
		/// </summary>
		private DocumentRenderFeatures RenderFeatures
		{
			get
			{
				return highlightingDecorator != null ? DocumentRenderFeatures.All
					: DocumentRenderFeatures.VisualEffects | DocumentRenderFeatures.Foldings;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Occurs before another document is set.
		/// </summary>
		public event EventHandler DocumentChanging;

		/// <summary>
		/// Occurs after another document was set.
		/// </summary>
		public event EventHandler DocumentChanged;

		/// <summary>
		/// Occurs when the shown part of the document moves: Line of the coordinates is the top
		/// display line, Character the horizontal scroll in space widths.
		/// </summary>
		public event TextEditorScrollChangeEventHandler ScrollChanged;

		/// <summary>
		/// Occurs when a key was refused because editing is disabled (e.g. a read-only document).
		/// </summary>
		public event TextEditorKeyDisabledEventHandler KeyDisabled;

		/// <summary>
		/// Occurs when the selection of the controller changed.
		/// </summary>
		public event TextEditorSelectionEventHandler SelectionChanged;

		/// <summary>
		/// Raises <see cref="DocumentChanging"/>.
		/// </summary>
		protected virtual void OnDocumentChanging(EventArgs e)
		{
			EventHandler handler = DocumentChanging;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises <see cref="DocumentChanged"/>.
		/// </summary>
		protected virtual void OnDocumentChanged(EventArgs e)
		{
			EventHandler handler = DocumentChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises <see cref="KeyDisabled"/>; without a handler clearing
		/// <see cref="TextEditorKeyDisabledEventArgs.DefaultNotification"/> the editor beeps.
		/// </summary>
		protected virtual void OnKeyDisabled(TextEditorKeyDisabledEventArgs e)
		{
			TextEditorKeyDisabledEventHandler handler = KeyDisabled;
			if (handler != null)
				handler(this, e);
			if (e.DefaultNotification)
				MELMEREN.XUtility.XApplicationUtility.Beep();
		}

		/// <summary>
		/// Raises <see cref="ScrollChanged"/>.
		/// </summary>
		protected virtual void OnScrollChanged(TextEditorScrollChangeEventArgs e)
		{
			TextEditorScrollChangeEventHandler handler = ScrollChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises <see cref="SelectionChanged"/>.
		/// </summary>
		protected virtual void OnSelectionChanged(TextEditorSelectionEventArgs e)
		{
			TextEditorSelectionEventHandler handler = SelectionChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion

		#region Keyboard controllers and mouse hooks
		/// <summary>
		/// Adds a keyboard controller. Controllers with a higher <paramref name="priority"/> are
		/// asked first; the editor's own typing has priority 0.
		/// </summary>
		public void AddKeyboardController(IKeyboardController keyboardController, int priority)
		{
			if (keyboardController == null)
				throw new ArgumentNullException("keyboardController");
			int index = 0;
			while (index < keyboardControllers.Count && keyboardControllers[index].Key >= priority)
				index++;
			keyboardControllers.Insert(index, new KeyValuePair<int, IKeyboardController>(priority, keyboardController));
		}

		/// <summary>
		/// Removes a keyboard controller added by <see cref="AddKeyboardController"/>.
		/// </summary>
		public void RemoveKeyboardController(IKeyboardController keyboardController)
		{
			keyboardControllers.RemoveAll(entry => entry.Value == keyboardController);
		}

		/// <summary>
		/// Adds a mouse hook. Hooks with a higher <paramref name="priority"/> are asked first, and
		/// all of them before the editor's own handling.
		/// </summary>
		public void AddMouseHook(IMouseHook mouseHook, int priority)
		{
			if (mouseHook == null)
				throw new ArgumentNullException("mouseHook");
			int index = 0;
			while (index < mouseHooks.Count && mouseHooks[index].Key >= priority)
				index++;
			mouseHooks.Insert(index, new KeyValuePair<int, IMouseHook>(priority, mouseHook));
		}

		/// <summary>
		/// Passes a key to the controllers in priority order. A controller that returns
		/// <see cref="KeyboardProcessResult.Dump"/> ends the chain; the later ones are told when an
		/// earlier one processed the key.
		/// </summary>
		/// <returns>true when a controller processed the key.</returns>
		private bool ProcessKeyboardControllers(Func<IKeyboardController, bool, KeyboardProcessResult> process)
		{
			bool processed = false;
			bool disabled = false;
			foreach (KeyValuePair<int, IKeyboardController> entry in keyboardControllers.ToArray())
			{
				KeyboardProcessResult result = process(entry.Value, processed);
				if (result == KeyboardProcessResult.Processed)
					processed = true;
				else if (result == KeyboardProcessResult.Disabled)
					disabled = true;
				else if (result == KeyboardProcessResult.Dump)
					return true;
			}
			if (disabled && !processed)
			{
				OnKeyDisabled(new TextEditorKeyDisabledEventArgs(true));
				return true;
			}
			return processed;
		}

		/// <summary>
		/// Claims for the editor every key a keyboard controller waits for, so that arrows, Tab
		/// and Return reach <see cref="OnKeyDown"/>.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			foreach (KeyValuePair<int, IKeyboardController> entry in keyboardControllers)
			{
				if (entry.Value.IsAwaited(this, keyData))
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Claims for the editor the characters a keyboard controller waits for.
		/// </summary>
		protected override bool IsInputChar(char charCode)
		{
			foreach (KeyValuePair<int, IKeyboardController> entry in keyboardControllers)
			{
				if (entry.Value.IsAwaited(this, charCode, ModifierKeys))
					return true;
			}
			return base.IsInputChar(charCode);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			Keys keyData = e.KeyData;
			// Every controller is asked, also about the keys it does not claim as input keys.
			if (ProcessKeyboardControllers((kc, done) => kc.ProcessDown(this, keyData, done)))
			{
				e.Handled = true;
				ScrollToCaret();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (e.Handled)
				return;
			Keys keyData = e.KeyData;
			if (ProcessKeyboardControllers((kc, done) => kc.ProcessUp(this, keyData, done)))
				e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled)
				return;
			char charCode = e.KeyChar;
			Keys modifiers = ModifierKeys;
			if (ProcessKeyboardControllers((kc, done) => kc.ProcessChar(this, charCode, modifiers, done)))
			{
				e.Handled = true;
				ScrollToCaret();
			}
		}
		#endregion

		#region Coordinates
		/// <summary>
		/// Returns the client point of the upper-left corner of the character at
		/// <paramref name="textCoords"/>.
		/// </summary>
		public Point CoordinatesToPoint(TextCoordinates textCoords)
		{
			PointF pt = CoordinatesToDocumentPoint(textCoords);
			Rectangle area = TextArea;
			return new Point((int)pt.X + area.Left - scrollX, (int)(pt.Y - topLine * LineHeight));
		}

		/// <summary>
		/// Returns the text coordinates of the character at the client point
		/// <paramref name="pt"/>; the point snaps to the nearer character boundary.
		/// </summary>
		public TextCoordinates PointToCoordinates(Point pt)
		{
			Document document = Document;
			if (document == null)
				return TextCoordinates.Zero;
			Rectangle area = TextArea;
			PointF docPt = new PointF(pt.X - area.Left + scrollX, pt.Y + topLine * LineHeight);
			if (docPt.Y < 0)
				docPt.Y = 0;
			if (docPt.X < 0)
				docPt.X = 0;
			using (Graphics graphics = Graphics.FromImage(measureBitmap))
			{
				return renderer.PointToCoordinates(graphics, document, highlightingDecorator,
					RenderFeatures, docPt, true);
			}
		}

		/// <summary>
		/// Returns the point of <paramref name="textCoords"/> in the document, (0, 0) being the
		/// first character.
		/// </summary>
		private PointF CoordinatesToDocumentPoint(TextCoordinates textCoords)
		{
			Document document = Document;
			if (document == null)
				return PointF.Empty;
			using (Graphics graphics = Graphics.FromImage(measureBitmap))
			{
				return renderer.CoordinatesToPoint(graphics, document, highlightingDecorator,
					RenderFeatures, textCoords);
			}
		}

		/// <summary>
		/// Returns the index of the text line at the client y-coordinate, -1 below the last line.
		/// </summary>
		private int LineIndexAt(int y)
		{
			Document document = Document;
			if (document == null)
				return -1;
			int displayLine = topLine + (int)(y / LineHeight);
			if (displayLine >= DisplayLineCount)
				return -1;
			return document.CoordinatesTranslator.ToText(new TextCoordinates(displayLine, 0)).TextCoordinates.Line;
		}

		/// <summary>
		/// Gets the count of lines shown, folded lines not counted.
		/// </summary>
		private int DisplayLineCount
		{
			get
			{
				Document document = Document;
				if (document == null)
					return 0;
				return document.FoldingManager.FoldedLineCount;
			}
		}
		#endregion

		#region ITextEditorConnection
		/// <summary>
		/// Gets the count of whole lines that fit the text area.
		/// </summary>
		public int PageLines
		{
			get { return Math.Max(1, (int)(TextArea.Height / LineHeight)); }
		}

		/// <summary>
		/// Gets whether folds are shown folded; this editor always shows them.
		/// </summary>
		public bool FoldsDisplaying
		{
			get { return true; }
		}

		/// <summary>
		/// Scrolls left (<paramref name="up"/>) or right by a space width, a page or to the end.
		/// </summary>
		public void ScrollHorizontal(bool up, TextEditorScrollUnit unit)
		{
			int step;
			switch (unit)
			{
				case TextEditorScrollUnit.Page:
					step = TextArea.Width;
					break;
				case TextEditorScrollUnit.Boundary:
					step = int.MaxValue / 2;
					break;
				default:
					step = (int)Math.Ceiling(SpaceWidth);
					break;
			}
			SetScroll(topLine, up ? scrollX - step : scrollX + step);
		}

		/// <summary>
		/// Scrolls up or down by a line, a page or to the end.
		/// </summary>
		public void ScrollVertical(bool up, TextEditorScrollUnit unit)
		{
			int step;
			switch (unit)
			{
				case TextEditorScrollUnit.Page:
					step = PageLines;
					break;
				case TextEditorScrollUnit.Boundary:
					step = int.MaxValue / 2;
					break;
				default:
					step = 1;
					break;
			}
			SetScroll(up ? topLine - step : topLine + step, scrollX);
		}

		/// <summary>
		/// Scrolls by <paramref name="lineOffset"/> lines, up when negative.
		/// </summary>
		public void ScrollOffset(int lineOffset)
		{
			SetScroll(topLine + lineOffset, scrollX);
		}

		/// <summary>
		/// Scrolls so that the caret is in the text area.
		/// </summary>
		public void ScrollToCaret()
		{
			Document document = Document;
			if (document == null)
				return;
			PointF pt = CoordinatesToDocumentPoint(controller.TextCursor.Coordinates);
			float lineHeight = LineHeight;
			int caretLine = (int)(pt.Y / lineHeight + 0.5f);
			int newTop = topLine;
			if (caretLine < newTop)
				newTop = caretLine;
			else if (caretLine >= newTop + PageLines)
				newTop = caretLine - PageLines + 1;

			Rectangle area = TextArea;
			int newScrollX = scrollX;
			int margin = (int)Math.Ceiling(SpaceWidth) * 4;
			if (pt.X < newScrollX)
				newScrollX = Math.Max(0, (int)pt.X - margin);
			else if (pt.X + 2 > newScrollX + area.Width)
				newScrollX = (int)pt.X + 2 - area.Width + margin;
			SetScroll(newTop, newScrollX);
		}

		/// <summary>
		/// Moves the shown part of the document, keeping it within the document.
		/// </summary>
		private void SetScroll(int newTopLine, int newScrollX)
		{
			int maxTop = Math.Max(0, DisplayLineCount - 1);
			newTopLine = Math.Max(0, Math.Min(newTopLine, maxTop));
			int maxX = Math.Max(0, (int)maxLineWidth);
			newScrollX = Math.Max(0, Math.Min(newScrollX, maxX));
			if (newTopLine == topLine && newScrollX == scrollX)
				return;

			float spaceWidth = SpaceWidth;
			TextCoordinates oldScroll = new TextCoordinates(topLine, (int)(scrollX / spaceWidth));
			topLine = newTopLine;
			scrollX = newScrollX;
			UpdateScrollBars();
			Invalidate();
			OnScrollChanged(new TextEditorScrollChangeEventArgs(oldScroll,
				new TextCoordinates(topLine, (int)(scrollX / spaceWidth))));
		}

		/// <summary>
		/// Gets the width of a space in pixels.
		/// </summary>
		private float SpaceWidth
		{
			get
			{
				using (Graphics graphics = Graphics.FromImage(measureBitmap))
				{
					painter.Acquire(graphics);
					try
					{
						return painter.SpaceWidth;
					}
					finally
					{
						painter.Release(graphics);
					}
				}
			}
		}
		#endregion

		#region Gutter bars
		/// <summary>
		/// Repaints the area of <paramref name="gutterBar"/>.
		/// </summary>
		public void InvalidateGutterBar(GutterBar gutterBar)
		{
			Rectangle bounds;
			if (GetGutterBarBounds(gutterBar, out bounds))
				Invalidate(bounds);
		}

		/// <summary>
		/// Lays the text out again after a gutter bar was added, removed or changed its width.
		/// </summary>
		public void HandleGutterWidthChanged()
		{
			UpdateScrollBars();
			Invalidate();
		}

		/// <summary>
		/// Returns the area of a gutter bar of this editor.
		/// </summary>
		private bool GetGutterBarBounds(GutterBar gutterBar, out Rectangle bounds)
		{
			int left = 0;
			int height = TextArea.Height;
			for (int i = 0; i < gutterBars.Count; i++)
			{
				GutterBar bar = gutterBars[i];
				if (bar == gutterBar)
				{
					bounds = new Rectangle(left, 0, bar.Width, height);
					return true;
				}
				left += bar.Width;
			}
			bounds = Rectangle.Empty;
			return false;
		}

		/// <summary>
		/// Returns the gutter bar under the client point, null if there is none.
		/// </summary>
		private GutterBar GutterBarAt(Point pt)
		{
			if (pt.Y < 0 || pt.Y >= TextArea.Height)
				return null;
			int left = 0;
			for (int i = 0; i < gutterBars.Count; i++)
			{
				GutterBar bar = gutterBars[i];
				if (pt.X >= left && pt.X < left + bar.Width)
					return bar;
				left += bar.Width;
			}
			return null;
		}
		#endregion

		#region Partial hooks
		/// <summary>
		/// Brings the state of the user interface commands up to date (TextEditor.UICommands.cs).
		/// </summary>
		partial void UpdateUIState();

		/// <summary>
		/// Shows the context menu at the client point (TextEditor.UICommands.cs).
		/// </summary>
		partial void ShowContextMenu(Point location);
		#endregion

		#region Painting
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics graphics = e.Graphics;
			Rectangle area = TextArea;
			float lineHeight = LineHeight;

			// gutter bars
			int left = 0;
			for (int i = 0; i < gutterBars.Count; i++)
			{
				GutterBar bar = gutterBars[i];
				Rectangle bounds = new Rectangle(left, 0, bar.Width, area.Height);
				if (bounds.IntersectsWith(e.ClipRectangle))
				{
					bar.PaintGutterBackground(graphics, bounds, e.ClipRectangle);
					bar.PaintGutter(graphics, bounds, e.ClipRectangle, topLine, lineHeight);
				}
				left += bar.Width;
			}

			// text
			Document document = Document;
			Rectangle clip = Rectangle.Intersect(e.ClipRectangle, area);
			using (Brush background = new SolidBrush(BackColor))
				graphics.FillRectangle(background, clip);
			if (document == null || clip.IsEmpty)
				return;

			renderer.DefaultColorConfiguration = new TextColorConfiguration(ForeColor, Color.Transparent);
			renderer.TabStop = document.TabStop;
			int highlightLine = lineHighlightColor != Color.Transparent && !singleLine
				? document.CoordinatesTranslator.ToFolded(controller.TextCursor.Coordinates, false).FoldedCoordinates.Line
				: -1;
			float lineWidth = 0;
			renderer.RenderDocument(graphics, document, highlightingDecorator, highlightLine,
				area.Width + scrollX,
				new PointF(area.Left - scrollX, -topLine * lineHeight), PointF.Empty, clip,
				RenderFeatures, ref lineWidth);
			if (lineWidth > maxLineWidth)
			{
				maxLineWidth = lineWidth;
				UpdateScrollBars();
			}

			// caret
			if (Focused && showCaret && caretShown)
			{
				Point caret = CoordinatesToPoint(controller.TextCursor.Coordinates);
				if (caret.X >= area.Left)
				{
					Region oldClip = graphics.Clip;
					graphics.SetClip(clip);
					using (Pen pen = new Pen(ForeColor, 2))
						graphics.DrawLine(pen, caret.X, caret.Y, caret.X, caret.Y + lineHeight - 1);
					graphics.Clip = oldClip;
				}
			}
		}

		/// <summary>
		/// Repaints the text, from any thread.
		/// </summary>
		private void InvalidateText()
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
			{
				if (IsHandleCreated)
					BeginInvoke(new MethodInvoker(InvalidateText));
				return;
			}
			UpdateScrollBars();
			UpdateUIState();
			Invalidate();
		}

		/// <summary>
		/// Sets the ranges of the scroll bars to the size of the document.
		/// </summary>
		private void UpdateScrollBars()
		{
			if (vScrollBar == null)
				return;
			vScrollBar.Visible = !singleLine && (!autoHideScrollBars || DisplayLineCount > PageLines);
			hScrollBar.Visible = !singleLine && (!autoHideScrollBars || maxLineWidth > TextArea.Width);
			Rectangle area = TextArea;

			int pageLines = PageLines;
			vScrollBar.Minimum = 0;
			vScrollBar.Maximum = Math.Max(0, DisplayLineCount - 1 + pageLines - 1);
			vScrollBar.LargeChange = pageLines;
			vScrollBar.SmallChange = 1;
			vScrollBar.Value = Math.Min(topLine, vScrollBar.Maximum);

			int width = Math.Max(1, area.Width);
			hScrollBar.Minimum = 0;
			hScrollBar.Maximum = Math.Max(0, (int)maxLineWidth + width - 1);
			hScrollBar.LargeChange = width;
			hScrollBar.SmallChange = Math.Max(1, (int)SpaceWidth);
			hScrollBar.Value = Math.Min(scrollX, hScrollBar.Maximum);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateScrollBars();
		}
		#endregion

		#region Focus and caret
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			caretShown = true;
			caretTimer.Start();
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			caretTimer.Stop();
			Invalidate();
		}

		private void caretTimer_Tick(object sender, EventArgs e)
		{
			caretShown = !caretShown;
			Invalidate(TextArea);
		}
		#endregion

		#region Mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			bool processed = false;
			foreach (KeyValuePair<int, IMouseHook> entry in mouseHooks.ToArray())
			{
				if (entry.Value.MouseDown(this, e, processed) == MouseHookProcessResult.Processed)
					processed = true;
			}
			if (processed || Document == null)
				return;

			if (e.X < TextArea.Left)
				return;
			if (e.Button == MouseButtons.Left)
			{
				TextCoordinates coords = PointToCoordinates(e.Location);
				if (e.Clicks == 2)
				{
					SelectWordAt(coords);
				}
				else
				{
					controller.ProcessMovement(coords, (ModifierKeys & Keys.Shift) != 0, true);
					selecting = true;
					Capture = true;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (selecting)
			{
				controller.ProcessMovement(PointToCoordinates(e.Location), true, true);
				ScrollToCaret();
				return;
			}

			GutterBar bar = GutterBarAt(e.Location);
			if (bar != mouseGutterBar)
			{
				if (mouseGutterBar != null)
					mouseGutterBar.ProcessMouseLeave(EventArgs.Empty);
				mouseGutterBar = bar;
				if (bar != null)
					bar.ProcessMouseEnter(CreateGutterBarMouseEventArgs(e));
			}
			else if (bar != null)
				bar.ProcessMouseMove(CreateGutterBarMouseEventArgs(e));

			if (bar != null)
			{
				GutterBarSetCursorEventArgs args = new GutterBarSetCursorEventArgs(e.X, e.Y, LineIndexAt(e.Y), Cursors.Default);
				bar.ProcessSetCursor(args);
				Cursor = args.Cursor ?? Cursors.Default;
			}
			else
				Cursor = e.X >= TextArea.Left ? Cursors.IBeam : Cursors.Default;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (selecting)
			{
				selecting = false;
				Capture = false;
			}
			else if (e.Button == MouseButtons.Right && e.X >= TextArea.Left)
				ShowContextMenu(e.Location);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			GutterBar bar = GutterBarAt(e.Location);
			if (bar != null)
				bar.ProcessMouseClick(CreateGutterBarMouseEventArgs(e));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (mouseGutterBar != null)
			{
				mouseGutterBar.ProcessMouseLeave(e);
				mouseGutterBar = null;
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			bool processed = false;
			foreach (KeyValuePair<int, IMouseHook> entry in mouseHooks.ToArray())
			{
				if (entry.Value.MouseWheel(this, e, processed) == MouseHookProcessResult.Processed)
					processed = true;
			}
			if (!processed && !singleLine)
				ScrollOffset(-e.Delta / 120 * SystemInformation.MouseWheelScrollLines);
		}

		private GutterBarMouseEventArgs CreateGutterBarMouseEventArgs(MouseEventArgs e)
		{
			return new GutterBarMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, LineIndexAt(e.Y));
		}

		/// <summary>
		/// Selects the word at <paramref name="coords"/> as the word boundary strategy of the
		/// controller finds it.
		/// </summary>
		private void SelectWordAt(TextCoordinates coords)
		{
			IWordBoundaryStrategy strategy = controller.WordBoundaryStrategy;
			if (strategy == null)
			{
				controller.ProcessMovement(coords, false, true);
				return;
			}
			Document document = Document;
			TextCoordinates end = strategy.GetWordBoundaryOnRight(document, coords, WordBoundaryOptions.None);
			TextCoordinates start = strategy.GetWordBoundaryOnLeft(document, end, WordBoundaryOptions.IncludeStart);
			controller.ProcessMovement(start, false, true);
			controller.ProcessMovement(end, true, true);
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			SetScroll(e.NewValue, scrollX);
		}

		private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			SetScroll(topLine, e.NewValue);
		}
		#endregion

		#region Document events
		private void controller_DocumentChanging(object sender, EventArgs e)
		{
			OnDocumentChanging(EventArgs.Empty);
			if (document != null)
			{
				document.Text.Changed -= text_Changed;
				document.FoldingManager.FoldedChanged -= text_Changed;
				document.Effects.RepaintRequest -= effects_Changed;
				document.Effects.Added -= effects_Changed;
				document.Effects.Removed -= effects_Changed;
				document.TabStopChanged -= document_TabStopChanged;
			}
		}

		private void controller_DocumentChanged(object sender, EventArgs e)
		{
			document = controller.Document;
			if (document != null)
			{
				document.Text.Changed += text_Changed;
				document.FoldingManager.FoldedChanged += text_Changed;
				document.Effects.RepaintRequest += effects_Changed;
				document.Effects.Added += effects_Changed;
				document.Effects.Removed += effects_Changed;
				document.TabStopChanged += document_TabStopChanged;
			}
			if (highlightingDecorator != null)
				highlightingDecorator.Text = document != null ? document.Text : null;
			topLine = 0;
			scrollX = 0;
			maxLineWidth = 0;
			OnDocumentChanged(EventArgs.Empty);
			InvalidateText();
		}

		private void text_Changed(object sender, TextReplaceEventArgs e)
		{
			InvalidateText();
		}

		private void effects_Changed(object sender, MarkerChangeEventArgs e)
		{
			InvalidateText();
		}

		private void document_TabStopChanged(object sender, EventArgs e)
		{
			InvalidateText();
		}

		private void highlightingDecorator_LinesChanged(object sender, TextChangeEventArgs e)
		{
			InvalidateText();
		}

		private void textCursor_CoordinatesChanged(object sender, TextPointCoordinatesEventArgs e)
		{
			caretShown = true;
			InvalidateText();
			// The caret may move under the document's locks, so the view follows it afterwards.
			if (autoScroll && IsHandleCreated && !IsDisposed)
				BeginInvoke(new MethodInvoker(ScrollToCaret));
		}

		private void selection_Changed(object sender, EventArgs e)
		{
			InvalidateText();
			ISelection selection = controller.Selection;
			OnSelectionChanged(new TextEditorSelectionEventArgs(selection.Start, selection.End));
		}
		#endregion
	}
}
