/*
 * Implements a Windows Forms control that shows one tile of a tile set as a 39×29 pixel image,
 * enlarged into a grid of 11-pixel cells. In editor mode the user can draw pixels, flood fill,
 * replace a color everywhere, and cut, copy and paste. Two thumbnail bitmaps carry the data:
 * pictureEsc keeps the tile as loaded, and pictureEnter gets a copy on the first edit and then
 * holds every later edit; the changed flag tells each read which one is current. Keyboard, mouse,
 * palette and toolbar handlers all move the shared cursor and call the same drawing methods, which
 * refresh the enlarged grid and record a bitmap snapshot in the nested undo/redo list.
 * OriginalTile must be set before any editing, because resetting, drawing and snapshots all read
 * the tile; in viewer mode the editor panel is hidden and the arrow keys step through the tile set
 * instead.
 */
namespace MELMEREN.Baltie2D
{
	using System.Reflection;
	using System.IO;
	using System.Resources;

	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Data;
	using System.Threading;
	using System.Windows.Forms;

	using MELMEREN.XUtility;
	using MELMEREN.DirectX.DirectMusic;
	using System.Globalization;
	using RENSANIA;

	/// <summary>
	/// Summary description for Baltie2DTilesEditorControl.
	/// </summary>
	public class Baltie2DTilesEditorControl : System.Windows.Forms.UserControl 
	{
		/// <summary>
		/// Snapshot history of the working image. Its first node is always the clone of pictureEsc
		/// made in ResetUndoRedoBuffer, so a node whose Previous is null means "the tile as
		/// loaded".
		/// </summary>
		private UndoRedoBuffer undoRedoBuffer;

		/// <summary>
		/// Help file names; ApplicationHelpUrl and ApplicationHelpIndexUrl look for them first in a
		/// folder named after the UI culture, then in the startup folder.
		/// </summary>
		private const string helpFileName = "help.chm";
		private const string helpIndexFileName = "help.index";
	
		/// <summary>
		/// Tool kinds stored as ints in the action field. The order matters: Draw is 0, Fill 1,
		/// Change 2, and pictureEdit_MouseMove compares action with the literal 0 for Draw.
		/// </summary>
		private enum Actions {Draw, Fill, Change};

		/// <summary>
		/// The setter rejects null and resets the editor even when the same tile is assigned again;
		/// OriginalTileChanged is raised only when the reference differs. The getter returns null
		/// until the first assignment.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Baltie2DTile OriginalTile 
		{
			get {return this.origTile;}
			set 
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// Compared before the assignment, because the assignment below overwrites the
				// field that is being compared.
				bool raiseOriginalTileChanged = this.origTile != value;

				this.origTile = value;
				// ResetEditor reads origTile to redraw both thumbnails and clears the undo
				// history, so it must follow the assignment.
				this.ResetEditor();

				if (raiseOriginalTileChanged && this.originalTileChanged != null)
					this.originalTileChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Set only by toolBar_ButtonClick; read by the mouse handlers of the grid and the palette
		/// to decide what a click or drag does.
		/// </summary>
		private int action; //0 - перо - рисуем, 1 - ведро - заливка, 2 - волшебная палочка - замена цвета

		private PalettePictureBox palette;
		private PictureBox pictureEnter;
		private PictureBox selectedColor;
		private PictureBox pictureEdit;
		private PictureBox pictureEsc;

		/// <summary>
		/// Cursor cell in tile pixels, kept within 0..38 horizontally and 0..28 vertically; the
		/// grid cell at (x, y) starts at pixel (x * 11, y * 11).
		/// </summary>
		private int cursorX;
		private int cursorY;

		/// <summary>
		/// Palette coordinates of the last mouse-down, used by palette_MouseMove to tell a drag
		/// (more than 2 pixels in either axis) from a click.
		/// </summary>
		private int mouseDownX;
		private int mouseDownY;		

		/// <summary>
		/// Created once in the constructor over the picture boxes' own bitmaps, so drawing through
		/// them changes the images directly; each draw is followed by Invalidate/Update to show it.
		/// </summary>
		private Graphics enterGr;
		private Graphics escGr;
		private Graphics editGr;

		private Baltie2DTile	origTile;
		/// <summary>
		/// False until the first edit: while false, every read (grid, color pick, mask, copy) uses
		/// pictureEsc; once true, it uses pictureEnter.
		/// </summary>
		private bool			changed;		

		/// <summary>
		/// Modifier state tracked from OnKeyDown/OnKeyUp, because the mouse and palette handlers
		/// need it and their event args carry no keyboard state.
		/// </summary>
		private bool isSpaceDown;
		private bool isControlDown;
		private bool isShiftDown;
		/// <summary>
		/// Guard that keeps FillArea from starting again while a fill is running.
		/// </summary>
		private bool isFilling; 
		/// <summary>
		/// Set when Control goes down without Shift. Releasing Control, or the first
		/// Control/Shift+arrow, then picks the color under the cursor and clears the flag. Pressing
		/// Shift clears it without picking.
		/// </summary>
		private bool pickColorWhenControlUp;
		/// <summary>
		/// Becomes true once a palette drag passes the 2-pixel threshold and stays true until the
		/// next palette mouse-down.
		/// </summary>
		private bool mouseMoved;

		private ButtonBase buttonEsc;
		private ButtonBase buttonEnter;
		private Color oldColor;
		private Color editColor;		
		/// <summary>
		/// Private 39×29 bitmap filled by CopyToClipboard; paste reads this field, not the system
		/// clipboard, and stays null until the first copy.
		/// </summary>
		private Image clipboard;
		private Label labelR;
		private Label labelG;
		private Label labelB;
	
		private Panel panelToolBar;
	
		private ToolBar toolBar;
		private IComponent toolTip;	
		private ToolBarButton tbDraw;
		private ToolBarButton tbFill;
		private ToolBarButton tbChange;
		private ImageList imageList;

		/// <summary>
		/// Switching the mode toggles the editor panel, redraws the cursor frame in the new mode's
		/// style, reloads cursors, restarts the undo history and raises ViewerModeChanged.
		/// UpdateSmallButtons runs on every set, even when the value is unchanged.
		/// </summary>
		[DefaultValue(false)]
		public bool ViewerMode 
		{
			get {return this.viewerMode;}
			set 
			{
				if (this.viewerMode != value) 
				{					
					this.viewerMode = value;
					this.pnlEditor.Visible = !value;

					// MoveCursorTo returns early when the target equals the current cell. Parking
					// the cursor at (0,0) first makes the move back to (x, y) draw the frame for
					// the new mode; when the old cell is (0,0) itself, the call returns without
					// drawing.
					int x = this.cursorX;
					int y = this.cursorY;

					this.cursorX = 0;
					this.cursorY = 0;
					// Runs while the cursor is parked, so the base snapshot records position
					// (0,0).
					this.ResetUndoRedoBuffer();
					this.MoveCursorTo(x, y);
					this.LoadCursors();

					if (this.viewerModeChanged != null)
						this.viewerModeChanged(this, EventArgs.Empty);
				}

				UpdateSmallButtons();
			}
		}

		private ToolBarButton tbSep;
		private ToolBarButton tbHelp;
		private ButtonBase buttonTransparent;
		private Panel pnlViewer;
		private Panel pnlEditor;

		private System.ComponentModel.IContainer components = null;
		private Panel panel1;
		private Panel pnlClipboardButtons;
		private Panel pnlEditorInner;
		private ImageList imageListSmall;
		private ButtonBase btnCut;
		private ButtonBase btnPaste;
		private ButtonBase btnCopy;
		private ButtonBase btnRedo;
		private ButtonBase btnUndo;
		

		private bool viewerMode;

		private EventHandler viewerModeChanged;

		Cursor cpen;
		Cursor cfill;
		Cursor cchange;
		
		public event EventHandler ViewerModeChanged 
		{
			add {this.viewerModeChanged += value;}
			remove {this.viewerModeChanged -= value;}
		}

		private EventHandler originalTileChanged;
		
		public event EventHandler OriginalTileChanged 
		{
			add {this.originalTileChanged += value;}
			remove {this.originalTileChanged -= value;}
		}

		/// <summary>
		/// The setter does nothing for an equal color. Otherwise it repaints the swatch, adding a
		/// grey X when alpha is 0 (the same mark the grid uses for transparent cells), and updates
		/// the R/G/B labels; alpha is not shown.
		/// </summary>
		private Color EditColor 
		{
			get {return this.editColor;}
			set 
			{
				if (this.editColor != value) 
				{
					this.editColor = value;

					using (Graphics g = Graphics.FromImage(this.selectedColor.Image)) 
					{
						g.Clear(this.editColor);
						if (this.editColor.A == 0) 
						{
							Pen pen = new Pen(Color.Gray);
							g.DrawLine(pen, 0, 0, this.selectedColor.ClientSize.Width - 1, this.selectedColor.ClientSize.Height - 1);
							g.DrawLine(pen, 0, this.selectedColor.ClientSize.Height - 1, this.selectedColor.ClientSize.Width - 1, 0);
						}
						g.Flush();
					}
					this.selectedColor.Invalidate();
					this.selectedColor.Update();

					this.labelR.Text = "R: " + this.editColor.R.ToString(CultureInfo.CurrentUICulture);
					this.labelG.Text = "G: " + this.editColor.G.ToString(CultureInfo.CurrentUICulture);
					this.labelB.Text = "B: " + this.editColor.B.ToString(CultureInfo.CurrentUICulture);
					this.labelR.Refresh();
					this.labelG.Refresh();
					this.labelB.Refresh();
				}
			}
		}

		private EventHandler close;

		public event EventHandler Close 
		{
			add {this.close += value;}
			remove {this.close -= value;}
		}

		/// <summary>
		/// Order matters here: designer controls exist before the flat-button helper replaces them,
		/// bitmaps exist before Graphics are created over them, and EditColor is set only after the
		/// swatch has an image to draw into. The undo buffer is created last, so OriginalTile and
		/// ViewerMode may be set only after construction.
		/// </summary>
		public Baltie2DTilesEditorControl() 
		{		
			// Indexed [x, y] to match the 39×29 tile grid.
			this.pointsToChange = new bool[39, 29];
			this.pointsToFill = new bool[39, 29];

			this.InitializeComponent();

			this.toolTip = XFormUtility.CreateToolTipControl();

			// Passed by ref to each helper call below; the tooltip is attached only when the
			// helper leaves the flag false.
			bool notUsed = false;

			// The helper's result replaces the designer's button, which is why Click handlers are
			// wired afterwards, on the returned objects.
			this.buttonTransparent = 
				XFormUtility.CreateFlatButton(this.buttonTransparent, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.SetTransparentColor"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.buttonTransparent,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.SetTransparentColor"));

			this.buttonEnter = 
				XFormUtility.CreateFlatButton(this.buttonEnter, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonEnter"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.buttonEnter,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonEnter"));

			this.buttonEsc = 
				XFormUtility.CreateFlatButton(this.buttonEsc, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonEsc"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.buttonEsc,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonEsc"));

			this.btnCopy = 
				XFormUtility.CreateFlatButton(this.btnCopy, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Copy"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.btnCopy,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Copy"));

			this.btnPaste = 
				XFormUtility.CreateFlatButton(this.btnPaste, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Paste"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.btnPaste,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Paste"));

			this.btnCut = 
				XFormUtility.CreateFlatButton(this.btnCut, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Cut"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.btnCut,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Cut"));

			this.btnUndo = 
				XFormUtility.CreateFlatButton(this.btnUndo, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Undo"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.btnUndo,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Undo"));

			this.btnRedo = 
				XFormUtility.CreateFlatButton(this.btnRedo, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Redo"), ref notUsed);
			if (!notUsed)
				XFormUtility.SetToolTipControl(
					this.toolTip,
					this.btnRedo,
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.Redo"));

			this.buttonEsc.Font = 
				XFontUtility.CreateFont("Arial Black", 12, FontStyle.Regular, GraphicsUnit.Point, 238);

			this.buttonEnter.Font = 
				XFontUtility.CreateFont("Arial Black", 12, FontStyle.Regular, GraphicsUnit.Point, 238);

			this.toolBar.Font = 
				XFontUtility.CreateFont("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 238);
			
			// The order of these four images defines ImageIndex 0..3 assigned to the toolbar
			// buttons below.
			this.imageList.Images.Clear();
			this.imageList.Images.Add(
				(Bitmap) InternalUtilities.ImageFromStreamFast(
					typeof(Baltie2DTilesEditorControl).Assembly.GetManifestResourceStream("RENSANIA.Images.Draw.png"), false));
			this.imageList.Images.Add(
				(Bitmap) InternalUtilities.ImageFromStreamFast(
					typeof(Baltie2DTilesEditorControl).Assembly.GetManifestResourceStream("RENSANIA.Images.Fill.png"), false));
			this.imageList.Images.Add(
				(Bitmap) InternalUtilities.ImageFromStreamFast(
					typeof(Baltie2DTilesEditorControl).Assembly.GetManifestResourceStream("RENSANIA.Images.Change.png"), false));			
			this.imageList.Images.Add(
				(Bitmap) InternalUtilities.ImageFromStreamFast(
					typeof(Baltie2DTilesEditorControl).Assembly.GetManifestResourceStream("RENSANIA.Images.Help.png"), false));

			// AddStrip cuts the strip into images of imageListSmall.ImageSize (16×16); the small
			// buttons below use indices 0..5 of it.
			this.imageListSmall.Images.AddStrip(
				(Bitmap) InternalUtilities.ImageFromStreamFast(
					typeof(Baltie2DTilesEditorControl).Assembly.GetManifestResourceStream("RENSANIA.Images.MenuIcons.TextEditor.png"), false));

			this.tbDraw.ImageIndex = 0;
			this.tbFill.ImageIndex = 1;
			this.tbChange.ImageIndex = 2;
			this.tbHelp.ImageIndex = 3;

			btnPaste.ImageIndex = 5;
			btnCut.ImageIndex = 2;
			btnCopy.ImageIndex = 3;
			btnUndo.ImageIndex = 0;
			btnRedo.ImageIndex = 1;

			// Each picture box gets a bitmap the size of its client area when the designer gave
			// none; the drawing code treats the two thumbnails as 39×29 tile images.
			if (this.pictureEnter.Image == null)
				this.pictureEnter.Image = new Bitmap(this.pictureEnter.ClientSize.Width, this.pictureEnter.ClientSize.Height);
			if (this.pictureEsc.Image == null)
				this.pictureEsc.Image = new Bitmap(this.pictureEsc.ClientSize.Width, this.pictureEsc.ClientSize.Height);
			if (this.pictureEdit.Image == null)
				this.pictureEdit.Image = new Bitmap(this.pictureEdit.ClientSize.Width, this.pictureEdit.ClientSize.Height);
			if (this.selectedColor.Image == null)
				this.selectedColor.Image = new Bitmap(this.selectedColor.ClientSize.Width, this.selectedColor.ClientSize.Height);

			this.enterGr = Graphics.FromImage(this.pictureEnter.Image);
			this.escGr = Graphics.FromImage(this.pictureEsc.Image);
			this.editGr = Graphics.FromImage(this.pictureEdit.Image);
			
			// The field starts as Color.Empty, which differs from opaque white, so the setter runs
			// and paints the swatch and labels.
			this.EditColor = Color.FromArgb(255, 255, 255, 255);
			
			// Clearing the active child and focusing the control sends key presses to this
			// control's OnKeyDown instead of a child button.
			this.ActiveControl = null;
			this.Focus();

			XFormUtility.SetToolTipControl(
				this.toolTip,
				this.pictureEnter,
				AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.PictureEnter"));

			XFormUtility.SetToolTipControl(
				this.toolTip,
				this.pictureEsc,
				AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.PictureEsc"));

			XFormUtility.SetToolTipControl(
				this.toolTip,
				this.selectedColor,
				AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.SelectedColor"));

			this.tbDraw.ToolTipText = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonDraw");
			this.tbFill.ToolTipText = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonFill");
			this.tbChange.ToolTipText = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonChange");
			this.tbHelp.ToolTipText = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesEditor.ButtonHelp");
			
			this.LoadCursors();

			buttonTransparent.Click += new EventHandler(buttonTransparent_Click);
			buttonEnter.Click += new EventHandler(buttonEnter_Click);
			buttonEsc.Click += new EventHandler(buttonEsc_Click);
			btnCopy.Click += new EventHandler(btnCopy_Click);
			btnPaste.Click += new EventHandler(btnPaste_Click);
			btnCut.Click += new EventHandler(btnCut_Click);
			pictureEsc.Click += new EventHandler(pictureEsc_Click);

			btnRedo.Click += new EventHandler(btnRedo_Click);
			btnUndo.Click += new EventHandler(btnUndo_Click);

			#region draw transparent button

			// Builds the transparent-color button image: black with a grey X, the same symbol used
			// for transparent cells and the swatch.
			Bitmap img;
			Graphics transparentGraph;
			{
				img = new Bitmap(buttonTransparent.ClientSize.Width, buttonTransparent.ClientSize.Height);
			
				transparentGraph = Graphics.FromImage(img);
				try 
				{
					transparentGraph.Clear(Color.Black);
					transparentGraph.DrawLine(new Pen(Color.Gray), 0, 0, buttonTransparent.ClientSize.Width - 1, buttonTransparent.ClientSize.Height - 1);
					transparentGraph.DrawLine(new Pen(Color.Gray), 0, buttonTransparent.ClientSize.Height - 1, buttonTransparent.ClientSize.Width - 1, 0);
				}
				finally
				{
					if (transparentGraph != null)
						transparentGraph.Dispose();
				}
				buttonTransparent.Image = img;
			}

			#endregion		

			// The handlers enable the undo/redo buttons and copy a snapshot back into pictureEnter
			// when the user undoes or redoes.
			undoRedoBuffer = new UndoRedoBuffer();
			undoRedoBuffer.StateChanged += new EventHandler(undoRedoBuffer_StateChanged);
			undoRedoBuffer.RedoExecuted += new EventHandler(undoRedoBuffer_RedoExecuted);
			undoRedoBuffer.UndoExecuted += new EventHandler(undoRedoBuffer_UndoExecuted);
			// The custom layout handler centers the visible small buttons; PerformLayout applies
			// it once at startup.
			this.pnlClipboardButtons.Layout += new LayoutEventHandler(pnlClipboardButtons_Layout);
			this.pnlClipboardButtons.PerformLayout();
		}

		/// <summary>
		/// Sums the widths of visible buttons and starts at half the leftover width. Example: panel
		/// 435 wide, five 65-pixel buttons = 325, first left = 55; with undo/redo hidden, 195 total
		/// gives 120. Buttons keep the order of the Controls collection.
		/// </summary>
		private void pnlClipboardButtons_Layout(object sender, LayoutEventArgs e)
		{
			System.Collections.Generic.List<Control> controls = new System.Collections.Generic.List<Control>();

			// Calculate width
			int totalWidth = 0;
			foreach (Control c in pnlClipboardButtons.Controls)
			{
				if (c.Visible)
				{
					totalWidth += c.Width;
					controls.Add(c);
				}
			}

			// Place controls
			int oldLeft = (pnlClipboardButtons.ClientSize.Width - totalWidth) / 2;
			foreach (Control c in controls)
			{
				c.Left = oldLeft;
				oldLeft += c.Width;
			}
		}

		/// <summary>
		/// Cut and paste depend on the tile set not being read-only, and paste also on a prior
		/// copy; undo/redo are hidden in viewer mode, and the forced layout re-centers the rest.
		/// </summary>
		private void UpdateSmallButtons()
		{
			// Enabled-Disabled
			if (this.OriginalTile != null)
			{
				this.btnCut.Enabled = !this.OriginalTile.Tiles.IsReadOnly;
				this.btnPaste.Enabled = !this.OriginalTile.Tiles.IsReadOnly && clipboard != null;
			}

			// Visible
			this.pnlClipboardButtons.SuspendLayout();
			this.btnUndo.Visible = this.btnRedo.Visible = !this.viewerMode;
			this.pnlClipboardButtons.ResumeLayout();
			this.pnlClipboardButtons.PerformLayout();
		}

		private bool[,] pointsToChange;
		private bool[,] pointsToFill;

		/// <summary>
		/// Editor mode loads the three cursors from embedded resources on every call and resets the
		/// edit area to the pen cursor; cpen, cfill and cchange stay null until the first
		/// editor-mode call, and the toolbar handler reads them.
		/// </summary>
		private void LoadCursors() 
		{
			if (viewerMode) 
			{
				this.pictureEdit.Cursor = System.Windows.Forms.Cursors.Arrow;
			} 
			else 
			{
				cfill = new Cursor(
					System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Fill.cur"));
				cchange = new Cursor(
					System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Change.cur"));

				this.pictureEdit.Cursor = cpen = new Cursor(
					System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Pen.cur"));
			}
		}

		#region Key and mouse events
		/// <summary>
		/// Returning Visible for these keys and flag combinations with Shift, Control or Alt makes
		/// them reach OnKeyDown instead of being used for dialog navigation; other keys get the
		/// default answer.
		/// </summary>
		protected override bool IsInputKey(Keys keyData) 
		{
			if (keyData == Keys.Right || keyData == Keys.Left || keyData == Keys.Down || keyData == Keys.Up || 
				keyData==(Keys.LButton|Keys.RButton|Keys.MButton|Keys.Space|Keys.Shift) ||
				keyData==(Keys.LButton|Keys.MButton|Keys.Space|Keys.Shift) ||
				keyData==(Keys.Back|Keys.Space|Keys.Shift) ||
				keyData==(Keys.RButton|Keys.MButton|Keys.Space|Keys.Shift) ||

				keyData==(Keys.LButton|Keys.RButton|Keys.MButton|Keys.Space|Keys.Control) ||
				keyData==(Keys.LButton|Keys.MButton|Keys.Space|Keys.Control) ||
				keyData==(Keys.Back|Keys.Space|Keys.Control) ||
				keyData==(Keys.RButton|Keys.MButton|Keys.Space|Keys.Control) ||

				keyData==(Keys.LButton|Keys.RButton|Keys.MButton|Keys.Space|Keys.Alt) ||
				keyData==(Keys.LButton|Keys.MButton|Keys.Space|Keys.Alt) ||
				keyData==(Keys.Back|Keys.Space|Keys.Alt) ||
				keyData==(Keys.RButton|Keys.MButton|Keys.Space|Keys.Alt) ||
				keyData==Keys.Escape||
				keyData==Keys.Enter||
				keyData==Keys.Right||
				keyData==Keys.Left||
				keyData==Keys.Down||
				keyData==Keys.Up||
				keyData==Keys.Tab||
				keyData == Keys.ControlKey ||
				keyData == Keys.Control ||
				keyData == Keys.Delete ||
				keyData == Keys.Menu ||
				keyData == Keys.Alt ||
				keyData == Keys.ShiftKey ||
				keyData == Keys.Shift
				)
				return Visible;
			else return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Raises Close with whatever args the caller passes: CloseEventArgs from keys and buttons,
		/// MouseEventArgs from a viewer-mode click.
		/// </summary>
		protected void OnClose(EventArgs e) 
		{			
			if (this.close != null) this.close(this, e);
		}

		// When the control is focused set the active control to null to get all the 
		// key events in the overridden OnKeyDown function.
		protected override void OnGotFocus(EventArgs e) 
		{
			base.ActiveControl = null;			
			this.Focus();
		}

		/// <summary>
		/// In editor mode, releasing Control performs a pending color pick at the cursor before
		/// clearing the flag, so Control pressed and released alone works as an eyedropper.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (!viewerMode)
			{
				if (e.KeyCode == Keys.Space ) 
				{
					isSpaceDown = false;
				} 
				if (e.KeyCode==Keys.ControlKey || e.KeyCode == Keys.Control) 
				{
					if (pickColorWhenControlUp)
					{
						GetColor(this.cursorX, this.cursorY);
						pickColorWhenControlUp = false;
					}
					isControlDown = false;
				}
				if (e.KeyCode==Keys.ShiftKey || e.KeyCode == Keys.Shift) 
					isShiftDown = false;
			}

			base.OnKeyUp (e);
		}

		/// <summary>
		/// Viewer mode navigates the tile set with 1-based indices; editor mode maps keys to
		/// drawing, palette moves, clipboard and undo/redo. Every handled branch sets e.Handled
		/// before the base call.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e) 
		{
			if (viewerMode)
			{
				//viewers mode
				if (!e.Handled) 
				{
					if (e.KeyCode == Keys.Up) 
					{
						if (this.OriginalTile != null && this.OriginalTile.Index > 1)
						{
							int index = this.OriginalTile.Index;

							// Up moves one row back: CountX tiles for an image tile set, otherwise
							// 15. Example: index 20 with CountX 15 gives 5; index 3 gives -12,
							// clamped to 1.
							if (this.OriginalTile.Tiles is Baltie2DImageTiles) 
							{
								index -= ((Baltie2DImageTiles) this.OriginalTile.Tiles).CountX;
							} 							
							else 
							{
								index -= 15;
							}

							if (index < 1) 
							{
								index = 1;
							}
							
							this.OriginalTile = this.OriginalTile.Tiles[index];
							e.Handled = true;							
						}
					}
					else if (e.KeyCode == Keys.Down)
					{
						// Down mirrors Up and clamps to Count, the last 1-based index.
						if (this.OriginalTile != null && 
							this.OriginalTile.Index < this.OriginalTile.Tiles.Count)
						{
							int index = this.OriginalTile.Index;

							if (this.OriginalTile.Tiles is Baltie2DImageTiles) 
							{
								index += ((Baltie2DImageTiles) this.OriginalTile.Tiles).CountX;
							}
							else 
							{
								index += 15;
							}

							if (index > this.OriginalTile.Tiles.Count) 
							{
								index = this.OriginalTile.Tiles.Count;
							}

							this.OriginalTile = this.OriginalTile.Tiles[index];
							e.Handled = true;							
						}
					}

					// This is a new if chain, so after an Up or Down branch the
					// Left/Right/C/X/V/F2/Space checks still run for the same key.
					if (e.KeyCode == Keys.Left || e.KeyCode == Keys.PageUp) 
					{
						if (this.OriginalTile != null && 							
							this.OriginalTile.Index > 1) 
						{
							this.OriginalTile = this.OriginalTile.Tiles[this.OriginalTile.Index - 1];
							e.Handled = true;							
						}						
					}
					else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.PageDown)
					{
						if (this.OriginalTile != null && 
							this.OriginalTile.Index < this.OriginalTile.Tiles.Count) 
						{
							this.OriginalTile = this.OriginalTile.Tiles[this.OriginalTile.Index + 1];
							e.Handled = true;							
						}
					} 
					else if (e.KeyCode == Keys.C) 
					{
						this.CopyToClipboard(e.Control);
						e.Handled = true;
					} 
					else if (e.KeyCode == Keys.X) 
					{
						// Cut, paste and F2 leave viewer mode only for writable tile sets; leaving
						// it restarts the undo history before the edit is recorded.
						if (!this.OriginalTile.Tiles.IsReadOnly) 
						{
							this.ViewerMode = false;
							this.CutClipboard(e.Control);
							e.Handled = true;
						}
					} 
					else if (e.KeyCode == Keys.V) 
					{
						if (!this.OriginalTile.Tiles.IsReadOnly) 
						{
							this.ViewerMode = false;
							this.PasteClipboard(e.Control);
							e.Handled = true;
						}
					} 
					else if (e.KeyCode == Keys.F2) 
					{
						if (!this.OriginalTile.Tiles.IsReadOnly) 
						{
							this.ViewerMode = false;
							e.Handled = true;
						}
					}
					else if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Escape) 
					{
						e.Handled = true;
						OnClose(new CloseEventArgs(true));
					}
				}
			}
			else 
			{
				//editor mode

				switch (e.KeyCode) 
				{
					// Pressing Shift cancels a pending Control color pick, so Control+Shift
					// combinations never pick.
					case Keys.Shift :
					case Keys.ShiftKey :
						isShiftDown = true;
						pickColorWhenControlUp = false;
						e.Handled = true;
						break;
					// Z and Y trigger undo/redo without checking Control.
					case Keys.Z:
						undoRedoBuffer.Undo();
						e.Handled = true;
						break;
					case Keys.Y:
						undoRedoBuffer.Redo();
						e.Handled = true;
						break;
					case Keys.Control :
					case Keys.ControlKey :
						// Key repeat sends ControlKey many times; the isControlDown test takes the
						// change-color mask only on the first press, from the color under the
						// cursor at that moment.
						if (!isControlDown) 
						{
							isControlDown = true;		
							SetPointsToChange();
							if (!isShiftDown) pickColorWhenControlUp = true;
							e.Handled = true;
						}
						break;
					case Keys.Right :
						if (e.Control || e.Shift) 
						{
							if (pickColorWhenControlUp)
							{
								GetColor(this.cursorX, this.cursorY);
								pickColorWhenControlUp = false;
							}
							// The palette row wraps over PaletteWidth + GrayColumnWidth columns:
							// from the last column, Right goes to column 0.
							if (palette.SelectedColorX < palette.PaletteWidth + palette.GrayColumnWidth - 1) 
							{
								palette.SetCursorPosition(palette.SelectedColorX + 1, palette.SelectedColorY);
							} 
							else 
							{
								palette.SetCursorPosition(0, palette.SelectedColorY);
							}
	
							// Shift+arrow applies the new color at once: fill, or with Control a
							// global replace using the mask taken when Control went down.
							EditColor = palette.SelectedColor;

							if (e.Shift) 
							{
								if (e.Control)
									ChangeColor();
								else 
									FillArea();
							}
						} 
						else 
						{
							// Plain arrows move the cursor with wraparound (column 38 → 0) and
							// move the mouse pointer along; with Space held each step also draws a
							// point.
							if (cursorX < 38) 
							{
								MoveCursorTo(cursorX + 1, cursorY, true);
							} 
							else 
							{
								MoveCursorTo(0, cursorY, true);
							}
							if (isSpaceDown) 
								DrawPoint(cursorX, cursorY);
						}
						e.Handled = true;
						break;
					case Keys.Left  :
						if (e.Control || e.Shift) 
						{
							if (pickColorWhenControlUp)
							{
								GetColor(this.cursorX, this.cursorY);
								pickColorWhenControlUp = false;
							}
							if (palette.SelectedColorX > 0) 
							{
								palette.SetCursorPosition(palette.SelectedColorX - 1, palette.SelectedColorY);
							} 
							else 
							{
								palette.SetCursorPosition(palette.PaletteWidth + palette.GrayColumnWidth - 1, palette.SelectedColorY);
							}
							EditColor = palette.SelectedColor;

							if (e.Shift) 
							{
								if (e.Control)
									ChangeColor();
								else 
									FillArea();
							} 
						} 
						else 
						{							
							if (cursorX > 0) 
							{
								MoveCursorTo(cursorX - 1, cursorY, true);
							} 
							else 
							{
								MoveCursorTo(38, cursorY, true);
							}
							if (isSpaceDown) 
								DrawPoint(cursorX, cursorY);
						}
						e.Handled = true;
						break;
					case Keys.Down:
						if (e.Control || e.Shift) 
						{
							if (pickColorWhenControlUp)
							{
								GetColor(this.cursorX, this.cursorY);
								pickColorWhenControlUp = false;
							}
							if (palette.SelectedColorY < palette.PaletteHeight - 1) 
							{
								palette.SetCursorPosition(palette.SelectedColorX, palette.SelectedColorY + 1);
							} 
							else 
							{
								palette.SetCursorPosition(palette.SelectedColorX, 0);
							}
							EditColor = palette.SelectedColor;	
							
							if (e.Shift) 
							{
								if (e.Control)
									ChangeColor();
								else 
									FillArea();
							}
						} 
						else 
						{
							if (cursorY < 28) 
							{
								MoveCursorTo(cursorX, cursorY + 1, true);
							} 
							else 
							{
								MoveCursorTo(cursorX, 0, true);
							}
							if (isSpaceDown) 
								DrawPoint(cursorX, cursorY);
						}
						e.Handled = true;
						break;
					case Keys.Up:				
						if (e.Control || e.Shift) 
						{
							if (pickColorWhenControlUp)
							{
								GetColor(this.cursorX, this.cursorY);
								pickColorWhenControlUp = false;
							}
							if (palette.SelectedColorY > 0) 
							{
								palette.SetCursorPosition(palette.SelectedColorX, palette.SelectedColorY - 1);
							} 
							else 
							{
								palette.SetCursorPosition(palette.SelectedColorX, palette.PaletteHeight - 1);
							}
							EditColor = palette.SelectedColor;
							
							if (e.Shift) 
							{
								if (e.Control)
									ChangeColor();
								else 
									FillArea();
							} 				
						} 
						else 
						{
							if (cursorY > 0) 
							{
								MoveCursorTo(cursorX, cursorY - 1, true);
							} 
							else 
							{
								MoveCursorTo(cursorX, 28, true);
							}
							if (isSpaceDown)
								DrawPoint(cursorX, cursorY);
						}
						e.Handled = true;
						break;					
					case Keys.Space :
					case Keys.F2 :					
						// F2 also sets isSpaceDown, but OnKeyUp clears the flag only for Space.
						isSpaceDown = true;
						if (e.Shift) 
						{
							if (isControlDown)
								this.ChangeColor();
							else 
								this.FillArea();
						}
						else 
						{
							this.DrawPoint(cursorX, cursorY);
						}
						e.Handled = true;					
						break;
					case Keys.Enter :
						e.Handled = true;
						// Enter passes fromKeyboard = true; OnSaveAndExit raises CannotSaveError
						// and then Close.
						this.OnSaveAndExit(new CloseEventArgs(true));
						break;
					case Keys.Escape : 
						e.Handled = true;
						OnClose(new CloseEventArgs(true));
						break;
					case Keys.T:
						e.Handled = true;
						// T selects fully transparent black; Control+T also paints every masked
						// pixel transparent.
						EditColor = Color.FromArgb(0, 0, 0, 0);
						palette.SelectedColor = Color.FromArgb(0, 0, 0, 0);
						if (e.Control)
							ChangeColor();
						break;
					case Keys.Delete:
						e.Handled = true;
						// Delete fills the whole image with the current edit color.
						ClearPicture();
						break;
					case Keys.X:
						e.Handled = true;
						CutClipboard(e.Control);
						break;
					case Keys.C:
						e.Handled = true;
						CopyToClipboard(e.Control);
						break;
					case Keys.V:
						e.Handled = true;
						PasteClipboard(e.Control);
						break;
				}
			}
			
			base.OnKeyDown (e);
		}

		/// <summary>
		/// Changed() runs first so pictureEnter holds a fresh copy of the tile before the paste
		/// draws over it. The clipboard's transparent pixels leave the image unchanged, and the
		/// result is recorded as an undo step.
		/// </summary>
		private void PasteClipboard(bool control) 
		{
			if (!changed)
				this.Changed();

			bool control2 = false;

			if (!control2 && this.clipboard != null) 			
				this.enterGr.DrawImage(this.clipboard, 0, 0, 39, 29);			
		
			this.enterGr.Flush();

			RecordUndoRedoAction();
			
			RefreshImages();
		}

		/// <summary>
		/// Cut clears to opaque black, not to the edit color.
		/// </summary>
		private void CutClipboard(bool control) 
		{
			this.CopyToClipboard(control);
			this.ClearPicture(Color.Black);
		}

		/// <summary>
		/// The clipboard bitmap is created once and reused. It is cleared to black and then
		/// MakeTransparent turns that black fully transparent, so transparent pixels of the source
		/// stay transparent in the copy. The source is pictureEnter after an edit, otherwise
		/// pictureEsc.
		/// </summary>
		private void CopyToClipboard(bool control) 
		{

			if (clipboard == null) 
			{
				clipboard = new Bitmap(39, 29);
			}
		
			this.btnPaste.Enabled = 
				!this.OriginalTile.Tiles.IsReadOnly;

			using (Graphics g = Graphics.FromImage(clipboard)) 
			{
				g.Clear(Color.Black);
			}
			((Bitmap) clipboard).MakeTransparent(Color.Black);

			using (Graphics g = Graphics.FromImage(clipboard))
			{
				g.DrawImage(changed ? this.pictureEnter.Image : this.pictureEsc.Image, 0, 0, 39, 29);
				g.Flush();
			}
		
			// Passing true keeps the bitmap on the system clipboard after the application exits.
			System.Windows.Forms.Clipboard.SetDataObject(clipboard, true);
		}

		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if (undoRedoBuffer != null) 
				{
					undoRedoBuffer.StateChanged -= new EventHandler(undoRedoBuffer_StateChanged);
					undoRedoBuffer.RedoExecuted -= new EventHandler(undoRedoBuffer_RedoExecuted);
					undoRedoBuffer.UndoExecuted -= new EventHandler(undoRedoBuffer_UndoExecuted);
					undoRedoBuffer.Clear();
					undoRedoBuffer = null;
				}

			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Lays out a right-docked editor panel (palette, swatch, thumbnails, buttons, tool bar)
		/// and a fill-docked viewer panel holding the enlarged grid above the centered small-button
		/// row.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Baltie2DTilesEditorControl));
			this.palette = new RENSANIA.PalettePictureBox();
			this.pictureEdit = new System.Windows.Forms.PictureBox();
			this.pictureEnter = new System.Windows.Forms.PictureBox();
			this.pictureEsc = new System.Windows.Forms.PictureBox();
			this.selectedColor = new System.Windows.Forms.PictureBox();
			this.buttonEsc = new NonSelectableButton();
			this.buttonEnter = new NonSelectableButton();
			this.labelR = new System.Windows.Forms.Label();
			this.labelG = new System.Windows.Forms.Label();
			this.labelB = new System.Windows.Forms.Label();
			this.panelToolBar = new System.Windows.Forms.Panel();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.tbDraw = new System.Windows.Forms.ToolBarButton();
			this.tbFill = new System.Windows.Forms.ToolBarButton();
			this.tbChange = new System.Windows.Forms.ToolBarButton();
			this.tbSep = new System.Windows.Forms.ToolBarButton();
			this.tbHelp = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonTransparent = new System.Windows.Forms.Button();
			this.pnlViewer = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pnlEditorInner = new System.Windows.Forms.Panel();
			this.pnlClipboardButtons = new System.Windows.Forms.Panel();
			this.btnCut = new System.Windows.Forms.Button();
			this.imageListSmall = new System.Windows.Forms.ImageList(this.components);
			this.btnPaste = new System.Windows.Forms.Button();
			this.btnCopy = new System.Windows.Forms.Button();
			this.pnlEditor = new System.Windows.Forms.Panel();
			this.btnRedo = new System.Windows.Forms.Button();
			this.btnUndo = new System.Windows.Forms.Button();
			this.panelToolBar.SuspendLayout();
			this.pnlViewer.SuspendLayout();
			this.panel1.SuspendLayout();
			this.pnlEditorInner.SuspendLayout();
			this.pnlClipboardButtons.SuspendLayout();
			this.pnlEditor.SuspendLayout();
			this.SuspendLayout();
			// 
			// palette
			// 
			this.palette.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.palette.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.palette.Image = ((System.Drawing.Image)(resources.GetObject("palette.Image")));
			this.palette.Location = new System.Drawing.Point(0, 101);
			this.palette.Name = "palette";
			this.palette.SelectedColor = System.Drawing.Color.Empty;
			this.palette.Size = new System.Drawing.Size(144, 172);
			this.palette.TabIndex = 1;
			this.palette.TabStop = false;
			this.palette.MouseMove += new System.Windows.Forms.MouseEventHandler(this.palette_MouseMove);
			this.palette.MouseDown += new System.Windows.Forms.MouseEventHandler(this.palette_MouseDown);
			// 
			// pictureEdit
			// 
			this.pictureEdit.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pictureEdit.BackColor = System.Drawing.Color.Black;
			this.pictureEdit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureEdit.Location = new System.Drawing.Point(0, 0);
			this.pictureEdit.Name = "pictureEdit";
			this.pictureEdit.Size = new System.Drawing.Size(435, 325);
			this.pictureEdit.TabIndex = 0;
			this.pictureEdit.TabStop = false;
			this.pictureEdit.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureEdit_Paint);
			this.pictureEdit.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureEdit_MouseMove);
			this.pictureEdit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureEdit_MouseDown);
			// 
			// pictureEnter
			// 
			this.pictureEnter.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pictureEnter.BackColor = System.Drawing.Color.Black;
			this.pictureEnter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureEnter.Enabled = false;
			this.pictureEnter.Location = new System.Drawing.Point(1, 63);
			this.pictureEnter.Name = "pictureEnter";
			this.pictureEnter.Size = new System.Drawing.Size(43, 33);
			this.pictureEnter.TabIndex = 2;
			this.pictureEnter.TabStop = false;
			// 
			// pictureEsc
			// 
			this.pictureEsc.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pictureEsc.BackColor = System.Drawing.Color.Black;
			this.pictureEsc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureEsc.Location = new System.Drawing.Point(1, 24);
			this.pictureEsc.Name = "pictureEsc";
			this.pictureEsc.Size = new System.Drawing.Size(43, 33);
			this.pictureEsc.TabIndex = 2;
			this.pictureEsc.TabStop = false;
			// 
			// selectedColor
			// 
			this.selectedColor.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.selectedColor.BackColor = System.Drawing.Color.Black;
			this.selectedColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.selectedColor.Location = new System.Drawing.Point(41, 275);
			this.selectedColor.Name = "selectedColor";
			this.selectedColor.Size = new System.Drawing.Size(61, 37);
			this.selectedColor.TabIndex = 4;
			this.selectedColor.TabStop = false;
			// 
			// buttonEsc
			// 
			this.buttonEsc.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonEsc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonEsc.Location = new System.Drawing.Point(49, 23);
			this.buttonEsc.Name = "buttonEsc";
			this.buttonEsc.Size = new System.Drawing.Size(94, 33);
			this.buttonEsc.TabIndex = 0;
			this.buttonEsc.TabStop = false;
			this.buttonEsc.Text = "Esc";
			// 
			// buttonEnter
			// 
			this.buttonEnter.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonEnter.Enabled = false;
			this.buttonEnter.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonEnter.Location = new System.Drawing.Point(49, 61);
			this.buttonEnter.Name = "buttonEnter";
			this.buttonEnter.Size = new System.Drawing.Size(94, 33);
			this.buttonEnter.TabIndex = 1;
			this.buttonEnter.TabStop = false;
			this.buttonEnter.Text = "Enter";
			// 
			// labelR
			// 
			this.labelR.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.labelR.BackColor = System.Drawing.Color.Transparent;
			this.labelR.Location = new System.Drawing.Point(103, 273);
			this.labelR.Name = "labelR";
			this.labelR.Size = new System.Drawing.Size(40, 13);
			this.labelR.TabIndex = 10;
			this.labelR.Text = "R: 255";
			// 
			// labelG
			// 
			this.labelG.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.labelG.BackColor = System.Drawing.Color.Transparent;
			this.labelG.Location = new System.Drawing.Point(103, 285);
			this.labelG.Name = "labelG";
			this.labelG.Size = new System.Drawing.Size(40, 13);
			this.labelG.TabIndex = 11;
			this.labelG.Text = "G: 255";
			// 
			// labelB
			// 
			this.labelB.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.labelB.BackColor = System.Drawing.Color.Transparent;
			this.labelB.Location = new System.Drawing.Point(103, 297);
			this.labelB.Name = "labelB";
			this.labelB.Size = new System.Drawing.Size(38, 13);
			this.labelB.TabIndex = 12;
			this.labelB.Text = "B: 255";
			// 
			// panelToolBar
			// 
			this.panelToolBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.panelToolBar.Controls.Add(this.toolBar);
			this.panelToolBar.Location = new System.Drawing.Point(0, 314);
			this.panelToolBar.Name = "panelToolBar";
			this.panelToolBar.Size = new System.Drawing.Size(144, 38);
			this.panelToolBar.TabIndex = 13;
			// 
			// toolBar
			// 
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.tbDraw,
																					   this.tbFill,
																					   this.tbChange,
																					   this.tbSep,
																					   this.tbHelp});
			this.toolBar.ButtonSize = new System.Drawing.Size(33, 30);
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(144, 34);
			this.toolBar.TabIndex = 0;
			this.toolBar.Wrappable = false;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// tbDraw
			// 
			this.tbDraw.ImageIndex = 0;
			this.tbDraw.Pushed = true;
			this.tbDraw.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbDraw.Tag = "";
			// 
			// tbFill
			// 
			this.tbFill.ImageIndex = 1;
			this.tbFill.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbFill.Tag = "";
			// 
			// tbChange
			// 
			this.tbChange.ImageIndex = 2;
			this.tbChange.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
			this.tbChange.Tag = "";
			// 
			// tbSep
			// 
			this.tbSep.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbHelp
			// 
			this.tbHelp.ImageIndex = 3;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(27, 24);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// buttonTransparent
			// 
			this.buttonTransparent.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.buttonTransparent.Location = new System.Drawing.Point(2, 277);
			this.buttonTransparent.Name = "buttonTransparent";
			this.buttonTransparent.Size = new System.Drawing.Size(28, 28);
			this.buttonTransparent.TabIndex = 14;
			this.buttonTransparent.TabStop = false;
			// 
			// pnlViewer
			// 
			this.pnlViewer.Controls.Add(this.panel1);
			this.pnlViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlViewer.Location = new System.Drawing.Point(0, 0);
			this.pnlViewer.Name = "pnlViewer";
			this.pnlViewer.Size = new System.Drawing.Size(450, 374);
			this.pnlViewer.TabIndex = 15;
			// 
			// panel1
			// 
			this.panel1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.panel1.Controls.Add(this.pnlEditorInner);
			this.panel1.Controls.Add(this.pnlClipboardButtons);
			this.panel1.Location = new System.Drawing.Point(8, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(435, 350);
			this.panel1.TabIndex = 1;
			// 
			// pnlEditorInner
			// 
			this.pnlEditorInner.Controls.Add(this.pictureEdit);
			this.pnlEditorInner.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlEditorInner.Location = new System.Drawing.Point(0, 0);
			this.pnlEditorInner.Name = "pnlEditorInner";
			this.pnlEditorInner.Size = new System.Drawing.Size(435, 325);
			this.pnlEditorInner.TabIndex = 1;
			// 
			// pnlClipboardButtons
			// 
			this.pnlClipboardButtons.Controls.Add(this.btnUndo);
			this.pnlClipboardButtons.Controls.Add(this.btnRedo);
			this.pnlClipboardButtons.Controls.Add(this.btnCopy);
			this.pnlClipboardButtons.Controls.Add(this.btnPaste);
			this.pnlClipboardButtons.Controls.Add(this.btnCut);
			this.pnlClipboardButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlClipboardButtons.Location = new System.Drawing.Point(0, 325);
			this.pnlClipboardButtons.Name = "pnlClipboardButtons";
			this.pnlClipboardButtons.Size = new System.Drawing.Size(435, 25);
			this.pnlClipboardButtons.TabIndex = 0;
			// 
			// btnCut
			// 
			this.btnCut.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCut.ImageList = this.imageListSmall;
			this.btnCut.Location = new System.Drawing.Point(315, 0);
			this.btnCut.Name = "btnCut";
			this.btnCut.Size = new System.Drawing.Size(65, 25);
			this.btnCut.TabIndex = 0;
			this.btnCut.TabStop = false;
			// 
			// imageListSmall
			// 
			this.imageListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListSmall.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnPaste
			// 
			this.btnPaste.Enabled = false;
			this.btnPaste.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPaste.ImageList = this.imageListSmall;
			this.btnPaste.Location = new System.Drawing.Point(250, 0);
			this.btnPaste.Name = "btnPaste";
			this.btnPaste.Size = new System.Drawing.Size(65, 25);
			this.btnPaste.TabIndex = 0;
			this.btnPaste.TabStop = false;
			// 
			// btnCopy
			// 
			this.btnCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCopy.ImageList = this.imageListSmall;
			this.btnCopy.Location = new System.Drawing.Point(185, 0);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(65, 25);
			this.btnCopy.TabIndex = 0;
			this.btnCopy.TabStop = false;
			// 
			// pnlEditor
			// 
			this.pnlEditor.Controls.Add(this.buttonTransparent);
			this.pnlEditor.Controls.Add(this.selectedColor);
			this.pnlEditor.Controls.Add(this.buttonEsc);
			this.pnlEditor.Controls.Add(this.buttonEnter);
			this.pnlEditor.Controls.Add(this.labelR);
			this.pnlEditor.Controls.Add(this.labelG);
			this.pnlEditor.Controls.Add(this.labelB);
			this.pnlEditor.Controls.Add(this.panelToolBar);
			this.pnlEditor.Controls.Add(this.palette);
			this.pnlEditor.Controls.Add(this.pictureEnter);
			this.pnlEditor.Controls.Add(this.pictureEsc);
			this.pnlEditor.Dock = System.Windows.Forms.DockStyle.Right;
			this.pnlEditor.Location = new System.Drawing.Point(450, 0);
			this.pnlEditor.Name = "pnlEditor";
			this.pnlEditor.Size = new System.Drawing.Size(152, 374);
			this.pnlEditor.TabIndex = 16;
			// 
			// btnRedo
			// 
			this.btnRedo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRedo.ImageList = this.imageListSmall;
			this.btnRedo.Location = new System.Drawing.Point(120, 0);
			this.btnRedo.Name = "btnRedo";
			this.btnRedo.Size = new System.Drawing.Size(65, 25);
			this.btnRedo.TabIndex = 0;
			this.btnRedo.TabStop = false;
			// 
			// btnUndo
			// 
			this.btnUndo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUndo.ImageList = this.imageListSmall;
			this.btnUndo.Location = new System.Drawing.Point(55, 0);
			this.btnUndo.Name = "btnUndo";
			this.btnUndo.Size = new System.Drawing.Size(65, 25);
			this.btnUndo.TabIndex = 0;
			this.btnUndo.TabStop = false;
			// 
			// Baltie2DTilesEditorControl
			// 
			this.Controls.Add(this.pnlViewer);
			this.Controls.Add(this.pnlEditor);
			this.Name = "Baltie2DTilesEditorControl";
			this.Size = new System.Drawing.Size(602, 374);
			this.panelToolBar.ResumeLayout(false);
			this.pnlViewer.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.pnlEditorInner.ResumeLayout(false);
			this.pnlClipboardButtons.ResumeLayout(false);
			this.pnlEditor.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Discards edits without touching the undo history. Both thumbnails get the tile on a
		/// transparent background; pictureEnter also gets a 50% white overlay so the disabled Enter
		/// preview looks faded. The grid is rebuilt from pictureEsc.
		/// </summary>
		private void ResetView()
		{
			this.changed = false;

			this.enterGr.Clear(Color.FromArgb(0, 0, 0, 0));
			this.escGr.Clear(Color.FromArgb(0, 0, 0, 0));
		
			this.origTile.DrawImage(this.enterGr, 0,  0, this.origTile.Width, this.origTile.Height);

			this.enterGr.FillRectangle(new SolidBrush(Color.FromArgb(128, 255, 255, 255)), 0, 0, 39, 29);

			this.origTile.DrawImage(
				this.escGr, 
				0,
				0, 
				this.origTile.Width, 
				this.origTile.Height); 

			// Keeps the palette marker in step with the current edit color.
			this.palette.SelectedColor = this.EditColor;

			this.DrawPicture(); 
			this.pictureEdit.Invalidate();
			this.pictureEdit.Update();

			this.buttonEnter.Enabled = false;
			this.pictureEnter.Enabled = false;
		}

		/// <summary>
		/// Cells 19 and 14 are the middles of the 0..38 and 0..28 ranges; the fields are set
		/// directly, and DrawPicture inside ResetView draws the frame there.
		/// </summary>
		private void ResetEditor()
		{						
			cursorX = 19;
			cursorY = 14;
		
			this.ResetView();
			this.ResetUndoRedoBuffer();			
		}

		/// <summary>
		/// The base snapshot is a clone of the loaded image, so later edits to pictureEsc's bitmap
		/// cannot alter it; the cursor is recorded with it.
		/// </summary>
		private void ResetUndoRedoBuffer()
		{
			this.undoRedoBuffer.Clear();
			this.undoRedoBuffer.RecordAction((Bitmap) this.pictureEsc.Image.Clone(), new Point(cursorX, cursorY));
		}

		/// <summary>
		/// Called before the first change to pictureEnter. It replaces the faded preview with a
		/// clean copy of the tile, so calling it after drawing would wipe the drawing.
		/// </summary>
		private void Changed() 
		{
			changed = true;
			buttonEnter.Enabled = true;
			pictureEnter.Enabled = true;
			
			this.enterGr.Clear(Color.FromArgb(0, 0, 0, 0));

			this.origTile.DrawImage(this.enterGr, 0,  0, this.origTile.Width, this.origTile.Height);
			enterGr.Flush();
			this.pictureEnter.Invalidate();
			this.pictureEnter.Update();
		}

		/// <summary>
		/// Moves without warping the mouse pointer; used by mouse handlers and undo/redo.
		/// </summary>
		private void MoveCursorTo(Point position) 
		{
			MoveCursorTo(position.X, position.Y);
		}

		private void MoveCursorTo(int x, int y) 
		{			
			MoveCursorTo(x, y, false);
		}

		/// <summary>
		/// Ignores targets outside the grid and the current cell. Otherwise it erases the old frame
		/// in the background color, draws the new one (green in editor mode, background in viewer
		/// mode), and can warp the pointer. Example: cell (3,2) puts the frame at (33,22) and the
		/// pointer at (39,28) in the grid's client coordinates, converted to screen coordinates.
		/// </summary>
		private void MoveCursorTo(int x, int y, bool moveMousePosition) 
		{
			if (x == cursorX && y == cursorY || x < 0 || x > 38 || y < 0 || y > 28) 
				return;					
			
			editGr.DrawRectangle(new Pen(this.pictureEdit.BackColor), cursorX * 11, cursorY * 11, 11, 11);
			editGr.Flush();

			Rectangle r = new Rectangle(cursorX * 11, cursorY * 11, 12, 12);

			pictureEdit.Invalidate(r);
			pictureEdit.Update();
			
			cursorX = x;
			cursorY = y;
			

			if (viewerMode) 
			{
				editGr.DrawRectangle(new Pen(this.pictureEdit.BackColor), cursorX * 11, cursorY * 11, 11, 11);
			}
			else 
			{
				editGr.DrawRectangle(new Pen(Color.FromArgb(255, 0, 255, 0)), cursorX * 11, cursorY * 11, 11, 11);
			}

			editGr.Flush();
			this.pictureEdit.Invalidate(); //зарисовываем все окно
			this.pictureEdit.Update();

			r = new Rectangle(cursorX * 11, cursorY * 11, 12, 12);
			

			if (moveMousePosition) 
			{
				Point p = pictureEdit.PointToScreen(r.Location);
				p.X += r.Width / 2;
				p.Y += r.Height / 2;
				Cursor.Position = p;
			}			
		}

		/// <summary>
		/// Recursive four-way flood fill over exact Color equality; it recurses only into pixels
		/// still equal to toFill, so it ends only when fillWith differs from toFill, which FillArea
		/// checks. Thread abort and interrupt propagate; any other exception is reported and the
		/// fill stops where it was.
		/// </summary>
		private void Fill(Bitmap bmp, Color toFill, Color fillWith, int x, int y) 
		{						
			try 
			{			
				if (bmp.GetPixel(x, y) == toFill) 
				{				
					bmp.SetPixel(x, y, fillWith);

					if (x - 1 >= 0) 
						Fill(bmp, toFill, fillWith, x - 1, y);
					
					if (x + 1 < bmp.Width) 
						Fill(bmp, toFill, fillWith, x + 1, y);
					
					if (y - 1 >= 0) 
						Fill(bmp, toFill, fillWith, x, y - 1);
					
					if (y + 1 < bmp.Height) 
						Fill(bmp, toFill, fillWith, x, y + 1);
				}
			} 
			catch (XThreadAbortException) 
			{ 
				throw; 
			}
			catch (ThreadAbortException) 
			{ 
				throw; 
			}
			catch (ThreadInterruptedException) 
			{ 
				throw; 
			}
			catch (Exception e) 
			{
				XUtility.ErrorReportingLogger.ReportNonfatalException(e);
			}
		}

		/// <summary>
		/// Reads the seed color after Changed(), so the seed comes from the working copy. Filling
		/// with the color already under the cursor does nothing and records no undo step.
		/// </summary>
		private void FillArea() 
		{
			if (!isFilling) 
			{
				isFilling = true;
				
				if (!changed) 
					this.Changed();

				Color pointColor = ((Bitmap) pictureEnter.Image).GetPixel(cursorX, cursorY);
				
				if (pointColor != EditColor) 
				{
					Fill((Bitmap) pictureEnter.Image, pointColor, EditColor, cursorX, cursorY);
					this.RefreshImages();
					this.RecordUndoRedoAction();
				} 

				isFilling = false;
			}
		}

		/// <summary>
		/// Builds the mask for ChangeColor: every pixel equal to the color under the cursor in the
		/// current source image. Callers must run it before ChangeColor; the keyboard path runs it
		/// when Control goes down, the mouse paths right before each change.
		/// </summary>
		private void SetPointsToChange()
		{
			if (this.changed) 
			{
				oldColor = ((Bitmap) pictureEnter.Image).GetPixel(cursorX, cursorY);
			} 
			else 
			{
				oldColor = ((Bitmap) pictureEsc.Image).GetPixel(cursorX, cursorY);
			}
			for (int y = 0; y < 29; y++)
			{
				for (int x = 0; x < 39; x++)
				{
					if (this.changed) 
					{
						this.pointsToChange[x, y] = ((Bitmap) this.pictureEnter.Image).GetPixel(x, y) == oldColor; 
					} 
					else 
					{
						this.pointsToChange[x, y] = ((Bitmap) this.pictureEsc.Image).GetPixel(x, y) == oldColor;
					}
				}
			}
		}
		/// <summary>
		/// Replaces every masked pixel, contiguous or not, with the edit color. Because oldColor
		/// becomes the new color, repeated changes with the same mask keep recoloring the same
		/// pixels.
		/// </summary>
		private void ChangeColor()
		{			
			//если в текущей точке цвет уже установлен, то ничего не делать.		
			if (oldColor == EditColor) return;			
 

			if (!changed) 
				this.Changed();

            new SolidBrush(EditColor);			
			
			for (int y = 0; y < 29; y++)
			{
				for (int x = 0; x < 39; x++)
				{
					if (this.pointsToChange[x, y]) 
					{
						((Bitmap) this.pictureEnter.Image).SetPixel(x, y, EditColor);						
					}
				}
			}
			this.editGr.Flush();
			this.RefreshImages();
			oldColor = EditColor;	

			RecordUndoRedoAction();
		}

		private void ClearPicture() 
		{			
			ClearPicture(EditColor);
		}

		/// <summary>
		/// Clears the whole working copy to the given color and records an undo step.
		/// </summary>
		private void ClearPicture(Color editColor) 
		{
			if (!changed)
				this.Changed();
			
			this.enterGr.Clear(editColor);
			this.enterGr.Flush();
			this.RefreshImages();

			RecordUndoRedoAction();
		}

		/// <summary>
		/// Rebuilds the whole enlarged grid from the current source bitmap, then repaints both
		/// controls.
		/// </summary>
		private void RefreshImages() 
		{
			this.pictureEnter.Invalidate();
			this.pictureEnter.Update();
			
			this.DrawPicture();
			this.pictureEdit.Invalidate();
			this.pictureEdit.Update();
		}

		/// <summary>
		/// Each drawn point is its own undo step. A transparent edit color writes alpha 0 and shows
		/// the grey X in the cell; cells are 10×10 at offset +1 inside 11-pixel steps, which leaves
		/// 1-pixel grid lines in the background color.
		/// </summary>
		private void DrawPoint(int x, int y) 
		{		
			if (x < 0 || x > 38 || y < 0 || y > 28) return;

			if (!changed) 
				this.Changed();

			Color c = this.EditColor;
			if (c.A == 0) 
			{
				((Bitmap) this.pictureEnter.Image).SetPixel(x, y, Color.FromArgb(0, 0, 0, 0)); 
			} else 
			{
				((Bitmap) this.pictureEnter.Image).SetPixel(x, y, this.EditColor); //рисуем точку
			}

			this.pictureEnter.Invalidate(new Rectangle(x, y, 1, 1)); //перерисовываем только точку в этой позиции
			this.pictureEnter.Update();
			
			if (this.EditColor.A == 0) 
			{
				this.editGr.FillRectangle(new SolidBrush(this.pictureEdit.BackColor), x * 11 + 1, y * 11 + 1, 10, 10);
				this.editGr.DrawLine(new Pen(Color.Gray), x * 11 + 2, y * 11 + 2, x * 11 + 10, y * 11 + 10);
				this.editGr.DrawLine(new Pen(Color.Gray), x * 11 + 2, y * 11 + 10, x * 11 + 10, y * 11 + 2);
			} 
			else 
			{
				this.editGr.FillRectangle(new SolidBrush(this.EditColor), x * 11 + 1, y * 11 + 1, 10, 10);
			}
			this.pictureEdit.Invalidate(new Rectangle(x * 11 + 1, y * 11 + 1, 11, 11)); //перерисовываем только точку в этой позиции
			this.pictureEdit.Update();

			RecordUndoRedoAction();
		}
		
		/// <summary>
		/// Draws a line in the tile image from the current cursor to (x, y), sets the end pixel
		/// explicitly, then repaints only the grid cells of the bounding box from the bitmap.
		/// Example: cursor (2,5) to (6,3) gives x1=2, len_x=5, y1=3, len_y=3, so the grid rectangle
		/// is (23, 34, 56, 34).
		/// </summary>
		private void DrawLineTo(int x, int y) 
		{
			if (x < 0 || x > 38 || y < 0 || y > 28) return;

			if (!changed) 
				this.Changed();

			if (this.EditColor.A == 0) 
			{
				this.enterGr.DrawLine(new Pen(Color.FromArgb(0, 0, 0, 0)), cursorX, cursorY, x, y);
			} 
			else 
			{
				this.enterGr.DrawLine(new Pen(this.EditColor), cursorX, cursorY, x, y);
			}

			this.enterGr.Flush();
						
			int x1; 
			int x2;
			int len_x;
			if (x > cursorX) 
			{
				x1 = cursorX;
				x2 = x;
				len_x = x - cursorX + 1;
			} else 
			{
				x1 = x;
				x2 = cursorX;
				len_x = cursorX - x + 1;
			}

			int y1; 
			int y2;
			int len_y;

			if (y > cursorY) 
			{
				y1 = cursorY;
				y2 = y;
				len_y = y - cursorY + 1;
			} else 
			{
				y1 = y;
				y2 = cursorY;
				len_y = cursorY - y + 1;
			}
			this.pictureEnter.Invalidate(new Rectangle(x1, y1, len_x, len_y)); //перерисовываем только квадрат с линией внутри
			this.pictureEnter.Update();
			
			if (this.EditColor.A == 0) 
			{
				((Bitmap) this.pictureEnter.Image).SetPixel(x, y, Color.FromArgb(0, 0, 0, 0)); 
			} 
			else 
			{
				((Bitmap) this.pictureEnter.Image).SetPixel(x, y, this.EditColor); //рисуем точку
			}

			this.pictureEnter.Invalidate(new Rectangle(x, y, 1, 1)); //перерисовываем только точку в этой позиции
			this.pictureEnter.Update();
			
			for (int j = y1; j <= y2; j++) 
			{
				for (int i = x1; i <= x2; i++) 
				{
					Color t = ((Bitmap) this.pictureEnter.Image).GetPixel(i, j);
					if (t.A == 0) 
					{
						
						this.editGr.FillRectangle(new SolidBrush(this.pictureEdit.BackColor), i * 11 + 1, j * 11 + 1, 10, 10);
											
						this.editGr.DrawLine(new Pen(Color.Gray), i * 11 + 2, j * 11 + 2, i * 11 + 10, j * 11 + 10);
						this.editGr.DrawLine(new Pen(Color.Gray), i * 11 + 2, j * 11 + 10, i * 11 + 10, j * 11 + 2);			
					}
					else 
					{
						this.editGr.FillRectangle(new SolidBrush(t), i * 11 + 1, j * 11 + 1, 10, 10);
					}
				}
			}
			this.editGr.Flush();
			this.pictureEdit.Invalidate(new Rectangle(x1 * 11 + 1, y1 * 11 + 1, len_x * 11 + 1, len_y * 11 + 1)); 
			this.pictureEdit.Update();
			
			
			// Records the end point as the cursor position; the mouse handler moves the cursor
			// there right after.
			RecordUndoRedoAction(x, y);
		}

		/// <summary>
		/// Eyedropper: reads the current source image and updates both the edit color and the
		/// palette marker.
		/// </summary>
		private void GetColor(int x, int y) 
		{
			if (x < 0 || x > 38 || y < 0 || y > 28) return;

			Color c;

			if (changed) 
			{
				c = ((Bitmap) pictureEnter.Image).GetPixel(x, y);
			} 
			else 
			{
				c = ((Bitmap) pictureEsc.Image).GetPixel(x, y);
			}

			EditColor = c;
			palette.SelectedColor = c;
		}

		/// <summary>
		/// Viewer mode: a right click switches to editing for writable tile sets, any other button
		/// closes. Editor mode: pixel / 11 gives the cell, e.g. X = 100 → column 9. Shift-clicks
		/// fill (adding Control replaces a color everywhere); otherwise the selected tool is
		/// applied.
		/// </summary>
		private void pictureEdit_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{		
			if (viewerMode) 
			{
				if (e.Button == MouseButtons.Right) 
				{
					if (!this.OriginalTile.Tiles.IsReadOnly)
						ViewerMode = false;						
				} 
				else 
				{
					OnClose(e);
				}				
			} 
			else 
			{
				int newX = e.X / 11;
				int newY = e.Y / 11;
			
				switch (e.Button) 
				{
					case MouseButtons.Left:
						MoveCursorTo(newX, newY);						
						if (isShiftDown) 
						{
							if (isControlDown) 
							{
								this.SetPointsToChange();
								this.ChangeColor();
							}
							else 
							{
								this.FillArea();
							}
						} 
						else 
						{
							switch (action) 
							{
								case (int) Actions.Draw:
									this.DrawPoint(newX, newY);
									break;
								case (int) Actions.Fill:
									this.FillArea();
									break;
								case (int) Actions.Change:
									this.SetPointsToChange();
									this.ChangeColor();
									break;
							}
						}
						break;
					case MouseButtons.Right:
						MoveCursorTo(newX, newY);
						GetColor(newX, newY);
						break;
				}		
			}			
		}

		/// <summary>
		/// Acts only when the pointer enters a new cell. A left drag with the pen draws a line from
		/// the previous cell before moving, so fast strokes leave no gaps; fill and change repeat
		/// at each new cell; a right drag keeps picking colors.
		/// </summary>
		private void pictureEdit_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!viewerMode) 
			{
				int newX = e.X / 11;
				int newY = e.Y / 11;

				if (cursorX != newX || cursorY != newY) 
				{
					switch (e.Button) 
					{
						case MouseButtons.Left :
							if (!isShiftDown && !isControlDown && action == 0) 
							{
								this.DrawLineTo(newX, newY);
							}
							this.MoveCursorTo(newX, newY);
							if (isShiftDown || isControlDown) 
							{
								break;
							} 
							else 
							{
								switch (action) 
								{
									case (int) Actions.Fill:
										this.FillArea();
										break;
									case (int) Actions.Change:
										this.SetPointsToChange();
										this.ChangeColor();
										break;
								}
							}
							break;
						case MouseButtons.Right:
							MoveCursorTo(newX, newY);
							GetColor(newX, newY);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Full redraw of all 39×29 cells from the current source image, plus the green frame in
		/// editor mode only.
		/// </summary>
		private void DrawPicture() 
		{
			editGr.Clear(pictureEdit.BackColor);
	
			Color c;
			for(int j = 0; j < 29; j++) 
			{
				for (int i = 0; i < 39; i++) 
				{										
					if (changed) 
					{
						c = ((Bitmap) pictureEnter.Image).GetPixel(i, j);
					} 
					else 
					{
						c = ((Bitmap) pictureEsc.Image).GetPixel(i, j);
					}
					if (c.A == 0) 
					{
						this.editGr.FillRectangle(new SolidBrush(Color.FromArgb(0, 0, 0, 0)), i * 11 + 1, j * 11 + 1, 10, 10);

						this.editGr.DrawLine(new Pen(Color.Gray), i * 11 + 2, j * 11 + 2, i * 11 + 10, j * 11 + 10);
						this.editGr.DrawLine(new Pen(Color.Gray), i * 11 + 2, j * 11 + 10, i * 11 + 10, j * 11 + 2);
					}
					else 
					{
						this.editGr.FillRectangle(new SolidBrush(c), i * 11 + 1, j * 11 + 1, 10, 10);
					}
				}
			}
			
			if (!viewerMode) 
				this.editGr.DrawRectangle(new Pen(Color.FromArgb(255, 0, 255, 0)), cursorX * 11, cursorY * 11, 11, 11);

			this.editGr.Flush();
		}

		/// <summary>
		/// Forwards to this control's base OnPaint with the picture box's arguments; the grid
		/// itself shows because editGr draws into pictureEdit.Image.
		/// </summary>
		private void pictureEdit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{ 
			base.OnPaint(e); 
		}

		/// <summary>
		/// Picks the palette color under the pointer and records the press point for drag
		/// detection. With Shift held it applies the color at once; Shift+Control reuses the mask
		/// taken when Control went down.
		/// </summary>
		private void palette_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) 
			{
				this.mouseDownX = e.X;
				this.mouseDownY = e.Y;
				this.mouseMoved = false;
				palette.SetCursorPosition(e.X, e.Y);
				this.EditColor = palette.SelectedColor;
				if (isShiftDown) 
				{
					if (isControlDown)
						this.ChangeColor();
					else 
						this.FillArea();
				}
			}
		}

		/// <summary>
		/// Example: press at (10,10), move to (13,10): |10−13| = 3 &gt; 2, so the drag counts as
		/// moved. From then on each move applies the current tool at the cursor with the new color,
		/// and each application is recorded as an undo step.
		/// </summary>
		private void palette_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) 
			{
				if (Math.Abs(mouseDownX - e.X) > 2 || Math.Abs(mouseDownY - e.Y) > 2)
				{
					this.mouseMoved = true;
				}
				palette.SetCursorPosition(e.X, e.Y);
				this.EditColor = palette.SelectedColor;
				if (this.mouseMoved) 
				{
					if (isShiftDown) 
					{
						if (isControlDown)
						{
							SetPointsToChange();
							ChangeColor();
						}
						else 
							this.FillArea();
					} 
					else 
					{
						switch (action) 
						{
							case (int) Actions.Draw:
								this.DrawPoint(cursorX, cursorY);
								break;
							case (int) Actions.Fill:
								this.FillArea();
								break;
							case (int) Actions.Change:
								SetPointsToChange();
								ChangeColor();
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clicking the original thumbnail discards all edits and the undo history.
		/// </summary>
		private void pictureEsc_Click(object sender, EventArgs e)
		{
			this.ResetEditor();
		}

		#region Save&Exit

		/// <summary>
		/// Raises CannotSaveError when it has subscribers, then raises Close with the same args in
		/// every case.
		/// </summary>
		private void OnSaveAndExit(EventArgs e) 
		{			
			if (this.CannotSaveError != null) CannotSaveError(this, e);			
			OnClose(e);
		}

		/// <summary>
		/// Hidden from the editor's member lists.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler CannotSaveError; 
		
		#endregion

		#region (for compatibility)

		/// <summary>
		/// Button clicks pass fromKeyboard = false.
		/// </summary>
		private void buttonEnter_Click(object sender, EventArgs e)
		{		
			OnSaveAndExit(new CloseEventArgs(false));					
		}

		private void buttonEsc_Click(object sender, EventArgs e)
		{
			OnClose(new CloseEventArgs(false));
		}

		/// <summary>
		/// Returns the startup folder plus the culture name (e.g. "de-DE"). Thread abort and
		/// interrupt propagate; any other failure is reported and gives an empty string.
		/// </summary>
		private string GetHelpFolder(CultureInfo culture)
		{
			try 
			{				
				return Path.Combine(
					Application.StartupPath, 
					culture.Name);
			}
			catch (XThreadAbortException) 
			{ 
				throw; 
			}
			catch (ThreadAbortException) 
			{ 
				throw; 
			}
			catch (ThreadInterruptedException) 
			{ 
				throw; 
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException(e);
				return string.Empty;
			}
		}

		/// <summary>
		/// en-US uses the file in the startup folder. Other cultures use
		/// StartupPath\&lt;culture&gt;\help.chm when it exists, otherwise the startup-folder file.
		/// An empty folder from GetHelpFolder leaves just the file name, which File.Exists resolves
		/// against the current directory.
		/// </summary>
		private string ApplicationHelpUrl 
		{ 
			get 
			{
				string url;

				if (CultureInfo.CurrentUICulture == new CultureInfo("en-US"))
				{
					url = Path.Combine(
						Application.StartupPath, 
						helpFileName);
				}
				else 
				{
					url = Path.Combine(
						this.GetHelpFolder(CultureInfo.CurrentUICulture), 
						helpFileName);

					if (!File.Exists(url)) 
					{
						url = Path.Combine(
							Application.StartupPath, 
							helpFileName);
					}
				}

				return url;
			}				
		}

		/// <summary>
		/// Same lookup as ApplicationHelpUrl, for the index file.
		/// </summary>
		private string ApplicationHelpIndexUrl { 
			get 
			{
				string url;

				if (CultureInfo.CurrentUICulture == new CultureInfo("en-US"))
				{
					url = Path.Combine(
						Application.StartupPath, 
						helpIndexFileName);
				}
				else 
				{
					url = Path.Combine(
						this.GetHelpFolder(CultureInfo.CurrentUICulture), 
						helpIndexFileName);

					if (!File.Exists(url)) 
					{
						url = Path.Combine(
							Application.StartupPath, 
							helpIndexFileName);
					}
				}

				return url;
			}
		}

		/// <summary>
		/// Cached help index; the faulty flag stops reloads after a failed attempt.
		/// </summary>
		private MELMEREN.HelpCompiler.HelpIndex appHelpIndex;
		private bool appHelpIndexFaulty;

		/// <summary>
		/// The lock is on the type object, shared by all instances. Faulty is set before loading
		/// and cleared only on success, so an empty path or a load error returns null now and on
		/// every later call.
		/// </summary>
		private MELMEREN.HelpCompiler.HelpIndex ApplicationHelpIndex
		{
			get 
			{
				lock (typeof(Baltie2DTilesEditorControl))
				{
					if (this.appHelpIndexFaulty)
						return null;

					if (this.appHelpIndex == null) 
					{
						this.appHelpIndexFaulty = true;

						string path = this.ApplicationHelpIndexUrl;

						if (path == null || path.Length == 0) 
						{
							return null;
						}

						try 
						{
							System.Xml.XmlTextReader reader = 
								new System.Xml.XmlTextReader(path);
							// With no resolver, the reader does not fetch external entities or
							// DTDs referenced by the index file.
							reader.XmlResolver = null;

							try 
							{
								this.appHelpIndex = MELMEREN.HelpCompiler.HelpIndex.LoadFromFile(reader);
								this.appHelpIndexFaulty = false;
							} 
							finally 
							{
								reader.Close();
							}
						} 
						catch (XThreadAbortException) 
						{
							throw;
						}
						catch (ThreadAbortException) 
						{
							throw;
						}
						catch (ThreadInterruptedException) 
						{
							throw;
						}
						catch (Exception e) 
						{
							MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(e);

							return null;
						}
					}

					return this.appHelpIndex;
				}
			}
		}

		/// <summary>
		/// Looks up the keyword in the index and opens that topic in the help file. A null index or
		/// a failed lookup ends in an exception that is reported, and no help is shown.
		/// </summary>
		private void ShowHelp(string helpKeyword)
		{
			try 
			{			
				MELMEREN.HelpCompiler.HelpIndex index =
					this.ApplicationHelpIndex; 

				MELMEREN.HelpCompiler.HelpIndex.Key key =
					index[helpKeyword];

				Help.ShowHelp(
					this, 
					this.ApplicationHelpUrl, 
					System.Windows.Forms.HelpNavigator.Topic, 
					key.TopicUrl);
			}
			catch (XThreadAbortException) 
			{ 
				throw; 
			}
			catch (ThreadAbortException) 
			{ 
				throw; 
			}
			catch (ThreadInterruptedException) 
			{ 
				throw; 
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException(e);
			}
		}

		/// <summary>
		/// The three tool buttons are independent toggle buttons, so pushing one un-pushes the
		/// other two by hand and switches both the action and the edit-area cursor; the help button
		/// only opens the help topic.
		/// </summary>
		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{			
			if (e.Button == tbDraw) 
			{
				this.action = (int) Actions.Draw;
				if (tbFill.Pushed) 
					tbFill.Pushed = false;
				if (tbChange.Pushed) 
					tbChange.Pushed = false;				
				this.pictureEdit.Cursor = cpen;
			}
			if (e.Button == tbFill) 
			{
				this.action = (int) Actions.Fill;

				if (tbDraw.Pushed) 
					tbDraw.Pushed = false;
				if (tbChange.Pushed) 
					tbChange.Pushed = false;				
				
				this.pictureEdit.Cursor = cfill;
			}
			if (e.Button == tbChange) 
			{
				this.action = (int) Actions.Change;
				
				if (tbDraw.Pushed) 
					tbDraw.Pushed = false;
				if (tbFill.Pushed) 
					tbFill.Pushed = false;				

				this.pictureEdit.Cursor = cchange;
			}
			if (e.Button == tbHelp) 
			{
				this.ShowHelp("2DTilesEditor");
			}
		}

		#endregion

		/// <summary>
		/// Alpha 0 marks transparent pixels throughout; drawing with this color writes them.
		/// </summary>
		private void buttonTransparent_Click(object sender, EventArgs e)
		{
			this.EditColor = Color.FromArgb(0, 0, 0, 0);
			this.palette.SelectedColor = Color.FromArgb(0, 0, 0, 0);
		}

		/// <summary>
		/// Tells Close subscribers whether the close came from a key (true) or a button (false).
		/// </summary>
		internal class CloseEventArgs : EventArgs 
		{
			private bool fromKeyboard;

			public bool FromKeyboard
			{
				get {return this.fromKeyboard;}
			}


			public CloseEventArgs(bool fromKeyboard) 
			{
				this.fromKeyboard = fromKeyboard;
			}
		}

		/// <summary>
		/// Leaves viewer mode first, which restarts the undo history, so the cut becomes the first
		/// step after the base snapshot.
		/// </summary>
		private void btnCut_Click(object sender, EventArgs e)
		{
			this.ViewerMode = false;
			this.CutClipboard(false);
		}

		private void btnPaste_Click(object sender, EventArgs e)
		{
			this.ViewerMode = false;
			this.PasteClipboard(false);
		}

		private void btnCopy_Click(object sender, EventArgs e)
		{
			this.CopyToClipboard(false);
		}

		/// <summary>
		/// Runs after every record, undo, redo and clear, keeping the button states in step with
		/// the list.
		/// </summary>
		private void undoRedoBuffer_StateChanged(object sender, EventArgs e)
		{
			btnUndo.Enabled = this.undoRedoBuffer.CanUndo;
			btnRedo.Enabled = this.undoRedoBuffer.CanRedo;
		}

		/// <summary>
		/// Raised before the buffer advances, so CurrentRedoAction is the target snapshot.
		/// SourceCopy makes its transparent pixels replace the working pixels instead of blending
		/// over them; the old mode is restored for later drawing.
		/// </summary>
		private void undoRedoBuffer_RedoExecuted(object sender, EventArgs e)
		{
			if (!changed)
				this.Changed();

			CompositingMode oldCM = enterGr.CompositingMode;
			enterGr.CompositingMode = CompositingMode.SourceCopy;

			enterGr.DrawImage(this.undoRedoBuffer.CurrentRedoAction.Bitmap, 0, 0);

			enterGr.CompositingMode = oldCM;

			this.MoveCursorTo(this.undoRedoBuffer.CurrentRedoAction.CursorPosition);
			this.RefreshImages();
		}

		/// <summary>
		/// Raised before the buffer steps back, so CurrentUndoAction is the target. Example: base ←
		/// dot; undoing the dot targets the base, whose Previous is null, so the view is reset to
		/// the loaded tile and changed becomes false instead of copying the snapshot.
		/// </summary>
		private void undoRedoBuffer_UndoExecuted(object sender, EventArgs e)
		{
			bool turnNotChanged = this.undoRedoBuffer.CurrentUndoAction.Previous == null;

			if (turnNotChanged) 
			{
				this.ResetView();
				this.MoveCursorTo(this.undoRedoBuffer.CurrentUndoAction.CursorPosition);
			}
			else 
			{
				if (!changed)
					this.Changed();

				CompositingMode oldCM = enterGr.CompositingMode;
				enterGr.CompositingMode = CompositingMode.SourceCopy;

				enterGr.DrawImage(this.undoRedoBuffer.CurrentUndoAction.Bitmap, 0, 0);

				enterGr.CompositingMode = oldCM;

				this.MoveCursorTo(this.undoRedoBuffer.CurrentUndoAction.CursorPosition);
			}
			this.RefreshImages();
		}

		private void RecordUndoRedoAction()
		{
			this.RecordUndoRedoAction(cursorX, cursorY);
		}

		/// <summary>
		/// Copies pictureEnter into a new bitmap of the tile's size, so later edits do not alter
		/// the snapshot, and stores it with the cursor cell.
		/// </summary>
		private void RecordUndoRedoAction(int x, int y)
		{
			Bitmap bitmap = new Bitmap(origTile.Width, origTile.Height);

			using (Graphics g = Graphics.FromImage(bitmap)) 
			{				
				g.DrawImage(
					this.pictureEnter.Image, 
					0, 
					0, 
					bitmap.Width, 
					bitmap.Height);
			}

			this.undoRedoBuffer.RecordAction(bitmap, new Point(x, y));
		}

		private void btnRedo_Click(object sender, EventArgs e)
		{
			this.undoRedoBuffer.Redo();
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			this.undoRedoBuffer.Undo();
		}

		#region UndoRedoBuffer
		/// <summary>
		/// Doubly linked list of snapshots. currentState is the one now shown; Undo moves to
		/// Previous and Redo to Next. The undo/redo events fire before the move and StateChanged
		/// after it.
		/// </summary>
		private class UndoRedoBuffer : object
		{			
			internal UndoRedoAction currentState;

			#region UndoRedoAction

			/// <summary>
			/// List node; the fields are internal so the buffer can link nodes. The bitmap
			/// reference passed in is stored as-is.
			/// </summary>
			public class UndoRedoAction 
			{
				internal UndoRedoAction next;
				internal UndoRedoAction previous;
			
				private Bitmap		bitmap;
				private Point		cursorPosition;

				public UndoRedoAction(Bitmap bitmap, Point cursorPosition) 
				{
					if (bitmap == null)
						throw new ArgumentNullException("bitmap");

					this.bitmap = bitmap;
					this.cursorPosition = cursorPosition;
				}


				public UndoRedoAction Next 
				{
					get {return this.next;}
				}

				public UndoRedoAction Previous 
				{
					get {return this.previous;}
				}

				public Bitmap Bitmap 
				{
					get {return this.bitmap;}
				}

				public Point CursorPosition 
				{
					get {return this.cursorPosition;}
				}
			}

			#endregion

			private EventHandler undoExecuted;
			private EventHandler redoExecuted;
			private EventHandler stateChanged;

			/// <summary>
			/// Starts empty: with no current node, CanUndo and CanRedo are both false.
			/// </summary>
			public UndoRedoBuffer() : base()
			{
			}

			#region Properties

			/// <summary>
			/// True only when a node exists before the current one; right after a reset, with only
			/// the base snapshot, undo is disabled.
			/// </summary>
			public bool CanUndo
			{
				get 
				{
					return this.CurrentUndoAction != null;
				}
			}

			public bool CanRedo
			{
				get 
				{
					return this.CurrentRedoAction != null;
				}
			}

			public UndoRedoAction CurrentUndoAction
			{
				get 
				{
					return
						this.currentState != null ? 
						this.currentState.Previous :
						null;
				}
			}

			public UndoRedoAction CurrentRedoAction
			{
				get 
				{
					return this.currentState != null ? 
						this.currentState.Next : 
						null;
				}
			}

			#endregion

			#region Methods

			/// <summary>
			/// Raises RedoExecuted while currentState still points at the old node, so handlers
			/// read the target through CurrentRedoAction.
			/// </summary>
			public void Redo() 
			{
				if (this.CanRedo) 
				{
					if (this.redoExecuted != null)
						this.redoExecuted(this, EventArgs.Empty);

					this.currentState = this.CurrentRedoAction;

					if (this.stateChanged != null)
						this.stateChanged(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Raises UndoExecuted before stepping back, so handlers read the target through
			/// CurrentUndoAction.
			/// </summary>
			public void Undo() 
			{
				if (this.CanUndo) 
				{
					if (this.undoExecuted != null) 
						this.undoExecuted(this, EventArgs.Empty);

					this.currentState = this.CurrentUndoAction;

					if (this.stateChanged != null)
						this.stateChanged(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// Appends after the current node and makes the new node current. Overwriting next
			/// drops any redo branch: after base ← A ← B and one undo, recording C gives base ← A ←
			/// C, and B is unreachable.
			/// </summary>
			public void RecordAction(Bitmap bitmap, Point cursorPosition)
			{
				UndoRedoAction action = new UndoRedoAction(bitmap, cursorPosition);

				if (this.currentState != null) 
				{
					this.currentState.next = action;
				}
				action.previous = this.currentState;

				this.currentState = action;

				if (this.stateChanged != null) 
					this.stateChanged(this, EventArgs.Empty);
			}

			/// <summary>
			/// Drops the whole chain; StateChanged lets listeners disable their undo and redo
			/// controls.
			/// </summary>
			public void Clear() 
			{
				this.currentState = null;

				if (this.stateChanged != null) 
					this.stateChanged(this, EventArgs.Empty);
			}

			#endregion

			#region Events

			public event EventHandler UndoExecuted 
			{
				add {this.undoExecuted += value;}
				remove {this.undoExecuted -= value;}
			}

			public event EventHandler RedoExecuted 
			{
				add {this.redoExecuted += value;}
				remove {this.redoExecuted -= value;}
			}

			public event EventHandler StateChanged 
			{
				add {this.stateChanged += value;}
				remove {this.stateChanged -= value;}
			}
			
			#endregion
		}

		#endregion
	}
}
