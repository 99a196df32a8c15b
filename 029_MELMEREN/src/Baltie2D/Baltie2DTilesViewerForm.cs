/*
 * Shows a modal picker over the tiles banks held by the Baltie2DTilesBank singleton. It has one
 * bottom tab per bank plus a trailing "..." tab, a viewer control showing the current bank's grid,
 * and an editor control that replaces the viewer when a tile is previewed or edited. Tab clicks,
 * page buttons, paging keys and the mouse wheel all change the tab selection, which sets the Tiles
 * property; its change handler syncs the viewer, the tab index and the file label. The static
 * startTileIndex carries the last tile across form instances. ChooseTile and ChooseTileIndex open
 * the form and return the picked tile or Baltie2DTile.None.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

using MELMEREN.XUtility;
using RENSANIA;

namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// Dialog form; KeyPreview is on, so OnKeyDown sees keys before the focused viewer or editor
	/// control does.
	/// </summary>
	public class Baltie2DTilesViewerForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set true once the viewer pane is shown and false while the editor is up or after
		/// disposal; being static, it reflects whichever form changed it last.
		/// </summary>
		internal static bool IsActive = false;

		private System.Windows.Forms.ButtonBase btnOK;
		private System.Windows.Forms.Panel pnlViewer;
		private Baltie2DTilesViewerControl baltie2DTilesViewerControl;
		private System.Windows.Forms.ButtonBase btnPrevPage;
		private System.Windows.Forms.ButtonBase btnNextPage;
		private System.Windows.Forms.PictureBox pbHelp;
		private TabControlEx tabControl1;
		private System.Windows.Forms.Label lblFileName;
		private Baltie2DTilesEditorControl baltie2DTilesEditorControl;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ButtonBase btnConjureMode;
		private System.Windows.Forms.ButtonBase btnEditMode;
		private System.Windows.Forms.Label lblTileNumber;
		private System.Windows.Forms.ButtonBase btnInsertAsImage;
		private System.Windows.Forms.ButtonBase btnInsertAsScene;
		private System.Windows.Forms.ButtonBase btnBorderTile;
		private System.Windows.Forms.ButtonBase btnNoneTile;
		private System.Windows.Forms.Label lblPositionY;
		private System.Windows.Forms.Label lblPositionX;

		private StringFormat	centerStringFormat;
		/// <summary>
		/// Last selected tile, stored as the bank offset plus a 1-based tile number, e.g. 1083 is
		/// tile 83 of the bank at offset 1000. Because it is static, a new form reopens on the tile
		/// the previous one left.
		/// </summary>
		private static int		startTileIndex = 83;
		/// <summary>
		/// True while RefreshTabPages rebuilds the tabs, so SelectedIndexChanged ignores the
		/// selection churn.
		/// </summary>
		private bool			updating;
		/// <summary>
		/// True while the editor control replaces the viewer; it switches where SelectedTile comes
		/// from and turns off the paging and picking keys.
		/// </summary>
		private bool			editorActived;
		private bool			canEdit;
		/// <summary>
		/// Passed to ShowViewer on load to move the mouse onto the start tile.
		/// </summary>
		private bool			moveCursor;
		private Mode			mode;
		private Baltie2DImageTiles	tiles;
		private Baltie2DTilesBank	bank;
		/// <summary>
		/// Position of the current bank's tab; PrevPage and NextPage step from it.
		/// </summary>
		private int					tilesId;
		private EventHandler tilesChanged;
		private System.ComponentModel.Container container = null;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.Panel pnlButtons2;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static int StartTileIndex
		{
			get
			{
				return startTileIndex;
			}
			set
			{
				startTileIndex = value;
			}
		}

		public Baltie2DTilesViewerForm()
		{
			canEdit	= true;

			// The container owns the tooltip created below, so disposing the container disposes
			// the tooltip too.
			container = new System.ComponentModel.Container();
			(new XFormPositionSaver(this)).Enabled = true;

			centerStringFormat = new StringFormat(StringFormat.GenericTypographic);
			centerStringFormat.Alignment = StringAlignment.Center;
			centerStringFormat.LineAlignment = StringAlignment.Center;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Wheel and editor events are wired after InitializeComponent, because the controls
			// exist only from then. OriginalTileChanged shares the ViewerModeChanged handler so
			// the title tracks the tile being edited.
			tabControl1.MouseWheel += new MouseEventHandler(tabControl1_MouseWheel);
			baltie2DTilesViewerControl.MouseWheel += new MouseEventHandler(baltie2DTilesViewerControl_MouseWheel);
			baltie2DTilesEditorControl.ViewerModeChanged	+= new EventHandler(baltie2DTilesEditorControl_ViewerModeChanged);
			baltie2DTilesEditorControl.OriginalTileChanged	+= new EventHandler(baltie2DTilesEditorControl_ViewerModeChanged);
			baltie2DTilesEditorControl.KeyDown += new KeyEventHandler(baltie2DTilesEditorControl_KeyDown);

			// Button icons are read from images embedded in the executing assembly.
			btnNextPage.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.PageNext.png"));
			btnPrevPage.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.PagePrev.png"));
			btnEditMode.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.MELMERENPainter.png"));
			btnConjureMode.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.BaltieConjure.png"));

			// The bank must be assigned before RefreshTabPages below, which reads its tiles.
			bank = Baltie2DTilesBank.Instance;
			
			toolTip = new ToolTip(container);
			Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.Viewer");
			toolTip.ShowAlways = true;

			baltie2DTilesViewerControl.SelectedTileChanged += new EventHandler(baltie2DTilesViewerControl_SelectedTileChanged);
			RefreshTabPages();
			baltie2DTilesEditorControl.CannotSaveError += new EventHandler(OnCannotSaveError);

			// Applying the mode sets the grid and decides which of the two mode buttons is
			// visible.
			CurrentMode = Mode.SelectTile;

			bool toolTipShown = false;
			// CreateFlatButton returns the button to keep, and that button replaces the field. A
			// tooltip is attached here only when it reports that it did not show one itself. Click
			// and hover handlers are wired after all replacements, so they land on the buttons the
			// form keeps.
			btnConjureMode = XFormUtility.CreateFlatButton(btnConjureMode, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.ConjureMode"), ref toolTipShown);
			if(!toolTipShown)
				toolTip.SetToolTip(btnConjureMode, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.ConjureMode"));
			btnEditMode = XFormUtility.CreateFlatButton(btnEditMode, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.EditMode"), ref toolTipShown);
			btnEditMode.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnEditMode, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.EditMode"));
			btnPrevPage = XFormUtility.CreateFlatButton(btnPrevPage, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PagePrev"), ref toolTipShown);
			btnPrevPage.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnPrevPage, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PagePrev"));
			btnNextPage = XFormUtility.CreateFlatButton(btnNextPage, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PageNext"), ref toolTipShown);
			btnNextPage.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnNextPage, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PageNext"));

			btnInsertAsScene = XFormUtility.CreateFlatButton(btnInsertAsScene, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.InsertAsScene"), ref toolTipShown);
			btnInsertAsScene.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnInsertAsScene, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.InsertAsScene"));
			btnInsertAsScene.MouseEnter += new EventHandler(btnInsertAsScene_MouseEnter);
			btnInsertAsScene.MouseLeave += new EventHandler(btnInsertAsScene_MouseLeave);

			btnInsertAsImage = XFormUtility.CreateFlatButton(btnInsertAsImage, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.InsertAsImage"), ref toolTipShown);
			btnInsertAsImage.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnInsertAsImage, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.InsertAsImage"));
			btnInsertAsImage.MouseEnter += new EventHandler(btnInsertAsImage_MouseEnter);
			btnInsertAsImage.MouseLeave += new EventHandler(btnInsertAsImage_MouseLeave);

			btnBorderTile = XFormUtility.CreateFlatButton(btnBorderTile, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.ImpassableTile"), ref toolTipShown);
			btnBorderTile.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnBorderTile, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.ImpassableTile"));
			btnBorderTile.MouseEnter += new EventHandler(btnBorderTile_MouseEnter);
			btnBorderTile.MouseLeave += new EventHandler(btnBorderTile_MouseLeave);

			btnNoneTile = XFormUtility.CreateFlatButton(btnNoneTile, false, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.NoneTile"), ref toolTipShown);
			btnNoneTile.Visible = true;
			if(!toolTipShown)
				toolTip.SetToolTip(btnNoneTile, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.NoneTile"));
			btnNoneTile.MouseEnter += new EventHandler(btnNoneTile_MouseEnter);
			btnNoneTile.MouseLeave += new EventHandler(btnNoneTile_MouseLeave);

			// The four action buttons share one orange back color, close to that of the panels
			// hosting the insert buttons.
			btnInsertAsImage.BackColor = Color.FromArgb(255,150,0);
			btnInsertAsScene.BackColor = Color.FromArgb(255,150,0);
			btnBorderTile.BackColor = Color.FromArgb(255,150,0);
			btnNoneTile.BackColor = Color.FromArgb(255,150,0);

			btnConjureMode.Click += new EventHandler(btnConjureMode_Click);
			btnEditMode.Click += new EventHandler(btnEditMode_Click);
			btnPrevPage.Click += new EventHandler(btnPrevPage_Click);
			btnNextPage.Click += new EventHandler(btnNextPage_Click);

			btnInsertAsScene.Click += new EventHandler(btnInsertAsScene_Click);
			btnInsertAsImage.Click += new EventHandler(btnInsertAsImage_Click);
			btnBorderTile.Click += new EventHandler(btnBorderTile_Click);
			btnNoneTile.Click += new EventHandler(btnNoneTile_Click);

			tabControl1.GotFocus += new EventHandler(tabControl1_GotFocus);
			
			// Subscribed to the shared bank; Dispose removes it so the singleton stops calling
			// into a closed form.
			bank.BankUnloaded += new EventHandler(bank_BankUnloaded);
		}

		/// <summary>
		/// Leaving any of the four action buttons restores the border-tile text. Entering an insert
		/// button blanks the label, and entering a tile button names the tile it stands for.
		/// </summary>
		private void btnInsertAsScene_MouseLeave(object sender, EventArgs e)
		{
			lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.BorderTile");
		}

		private void btnInsertAsScene_MouseEnter(object sender, EventArgs e)
		{
			btnInsertAsScene.Cursor = Cursors.Hand;
			lblTileNumber.Text = String.Empty;
		}

		private void btnInsertAsImage_MouseLeave(object sender, EventArgs e)
		{
			lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.BorderTile");
		}

		private void btnInsertAsImage_MouseEnter(object sender, EventArgs e)
		{
			btnInsertAsImage.Cursor = Cursors.Hand;
			lblTileNumber.Text = String.Empty;
		}

		private void btnNoneTile_MouseLeave(object sender, EventArgs e)
		{
			lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.BorderTile");
		}

		private void btnNoneTile_MouseEnter(object sender, EventArgs e)
		{
			btnNoneTile.Cursor = Cursors.Hand;
			lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.NoneTile");
		}

		private void btnBorderTile_MouseLeave(object sender, EventArgs e)
		{
			lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.BorderTile");
		}

		private void btnBorderTile_MouseEnter(object sender, EventArgs e)
		{
			btnBorderTile.Cursor = Cursors.Hand;
			lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.ImpassableTile");
		}

		/// <summary>
		/// Tab page bound to one tiles bank, used by DrawItem to color its tab. The trailing "..."
		/// tab and pages added by AddNewTiles are plain TabPages.
		/// </summary>
		private class TilesTabPage : TabPage
		{
			private Baltie2DImageTiles tiles;

			public TilesTabPage(Baltie2DImageTiles tiles)
			{
				if (tiles == null)
					throw new ArgumentNullException("tiles");
				this.tiles = tiles;
			}

			public Baltie2DImageTiles Tiles { get { return this.tiles; } }
		}

		/// <summary>
		/// Tab strip that cannot take focus, which keeps keyboard input on the viewer control.
		/// </summary>
		private class TabControlEx : TabControl
		{
			public TabControlEx()
			{
				this.SetStyle(ControlStyles.Selectable, false);
			}
		}

		/// <summary>
		/// In SelectTile a click closes the dialog with the tile; in EditTile a click opens the
		/// editor, and the grid is shown.
		/// </summary>
		private enum Mode
		{
			SelectTile = 0,
			EditTile = 1,
		}

		private delegate Baltie2DTile ChooseTileDelegate();
		private delegate int ChooseTileIndexDelegate();

		/// <summary>
		/// Rebuilds the tabs from the bank: one TilesTabPage per bank, titled BankOffset / 1000,
		/// then a "..." tab that stays last. The selection handler is detached while clearing, so
		/// removing pages raises no change. The start bank comes from startTileIndex and is clamped
		/// into the bank list; e.g. 5083 with banks at offsets 0, 1000 and 2000 finds no tab (-1)
		/// and falls back to index 0.
		/// </summary>
		private void RefreshTabPages()
		{
			if (IsDisposed || this.tabControl1.IsDisposed)
				return;

			updating = true;

			this.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabControl1.ShowToolTips = true;
			this.tabControl1.SelectedIndexChanged -= new EventHandler(tabControl1_SelectedIndexChanged);
			this.tabControl1.TabPages.Clear();
			this.tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);

			Baltie2DImageTiles[] files = this.bank.GetTiles();
			foreach (Baltie2DImageTiles tiles in files)
			{
				TabPage p = new TilesTabPage(tiles);
				p.Text = (tiles.BankOffset / 1000).ToString(CultureInfo.CurrentUICulture);
				p.ToolTipText = this.GetToolTipText(this.GetTilesFileName(tiles));
				this.tabControl1.TabPages.Add(p);
			}

			TabPage dummy = new TabPage();
			dummy.Text = "...";
			dummy.ToolTipText = "...";
			this.tabControl1.TabPages.Add(dummy);

			//Find start image index
			this.tilesId = this.FindIndex(startTileIndex / 1000);
			if (this.tilesId >= files.Length)
				this.tilesId = files.Length - 1;
			if (this.tilesId < 0)
				this.tilesId = 0;
			// Assigning Tiles runs OnTilesChanged, which selects the tab and loads the viewer.
			this.Tiles = files[this.tilesId];

			//Refresh
			this.tabControl1.ResumeLayout();
			this.ResumeLayout();
			this.updating = false;
			// Focus goes to the viewer only while it is showing, not while the editor covers it.
			if (this.baltie2DTilesViewerControl.Visible)
				this.baltie2DTilesViewerControl.Focus();
		}

		/// <summary>
		/// Long paths keep their first 35 and last 40 characters around "...", 78 characters in
		/// all. Paths of 80 characters or fewer pass through unchanged, and null becomes empty.
		/// </summary>
		private string GetToolTipText(string value)
		{
			//Shorten
			if (value == null)
				return String.Empty;
			if (value.Length > 80)
				value = value.Substring(0, 35) + "..." + value.Substring(value.Length - 40, 40);
			return value;
		}

		/// <summary>
		/// While the editor is up this is the tile it was opened on; otherwise it is the viewer's
		/// selected tile. Either may be null.
		/// </summary>
		[Browsable(false)]
		public Baltie2DTile SelectedTile
		{
			get
			{
				if (editorActived)
					return baltie2DTilesEditorControl.OriginalTile;
				else
					return baltie2DTilesViewerControl.SelectedTile;
			}
		}

		//Methods

		public static int ChooseTileIndex()
		{
			// Runs __ChooseTileIndex through XFormUtility.Invoke and unboxes the int it returns.
			return (int)XFormUtility.Invoke(new ChooseTileIndexDelegate(__ChooseTileIndex));
		}

		/// <summary>
		/// Any result other than OK yields None's BankIndex. That includes Escape, which closes
		/// without setting DialogResult, and btnOK, which sets Cancel.
		/// </summary>
		private static int __ChooseTileIndex()
		{
			using (Baltie2DTilesViewerForm frm = new Baltie2DTilesViewerForm())
				if (frm.ShowDialog() == DialogResult.OK)
					return frm.ClickedTile.BankIndex;
				else
					return Baltie2DTile.None.BankIndex;
		}

		public static Baltie2DTile ChooseTile()
		{
			// Same flow as ChooseTileIndex, but it returns the tile object.
			return (Baltie2DTile)XFormUtility.Invoke(new ChooseTileDelegate(__ChooseTile));
		}

		private static Baltie2DTile __ChooseTile()
		{
			using (Baltie2DTilesViewerForm frm = new Baltie2DTilesViewerForm())
				if (frm.ShowDialog() == DialogResult.OK)
					return frm.ClickedTile;
				else
					return Baltie2DTile.None;
		}

		//Properties

		[DefaultValue(true)]
		public bool CanEdit
		{
			get
			{
				return canEdit;
			}
			// When false, ShowEditor returns at once, so neither clicks nor keys open the editor.
			set
			{
				if (value != canEdit)
				{
					canEdit = value;
				}
			}
		}

		/// <summary>
		/// Only OnLoad reads this, so it must be set before the form is shown.
		/// </summary>
		public bool MoveCursorToSelectedTile
		{
			get
			{
				return moveCursor;
			}
			set
			{
				moveCursor = value;
			}
		}

		/// <summary>
		/// The setter reapplies the grid and keeps exactly one of btnEditMode and btnConjureMode
		/// visible. ShowViewer assigns the property to itself to restore these after ShowEditor hid
		/// them.
		/// </summary>
		private Mode CurrentMode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
				baltie2DTilesViewerControl.ShowGrid = (CurrentMode == Mode.EditTile);
				btnEditMode.Visible			= (CurrentMode != Mode.EditTile);
				btnConjureMode.Visible	= (CurrentMode != Mode.SelectTile);
			}
		}

		[DefaultValue(null)]
		[Browsable(false)]
		public Baltie2DImageTiles Tiles
		{
			get
			{
				return tiles;
			}
			// Assigning the same instance does nothing, so the setter does not re-run when
			// SelectedIndexChanged reassigns the current bank after OnTilesChanged selects its
			// tab. A modified outgoing bank goes through SaveTiles before the switch.
			set
			{
				if (tiles != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					if (tiles != null)
						if (tiles.IsModified)
							SaveTiles();

					tiles = value;
					OnTilesChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The Synchronized accessors lock the form instance while delegates are combined or
		/// removed; the other events below follow the same pattern.
		/// </summary>
		public event EventHandler TilesChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				tilesChanged = (EventHandler)Delegate.Combine(tilesChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				tilesChanged = (EventHandler)Delegate.Remove(tilesChanged, value);
			}
		}

		/// <summary>
		/// Subscribers run first. Then tilesId is recomputed from the bank offset, the label and
		/// viewer are updated, and the tab is selected. A read-only bank that is not a system bank
		/// drops back to SelectTile mode.
		/// </summary>
		private void OnTilesChanged(EventArgs e)
		{
			if (tilesChanged != null)
			{
				tilesChanged(this, e);
			}
			tilesId = this.FindIndex(this.Tiles.BankOffset / 1000);
			UpdateFileName();
			baltie2DTilesViewerControl.Tiles = Tiles;
			tabControl1.SelectedIndex = tilesId;

			if (tiles.IsReadOnly && !tiles.IsSystemBank)
				CurrentMode = Mode.SelectTile;
		}

		/// <summary>
		/// Takes a bank number, multiplies it by 1000 and returns the list position of the bank
		/// with that offset, or -1; e.g. 2 matches the bank at offset 2000.
		/// </summary>
		private int FindIndex(int id)
		{
			id *= 1000;
			Baltie2DImageTiles[] files = this.bank.GetTiles();
			for (int i = 0; i < files.Length; i++)
				if (files[i].BankOffset == id)
					return i;
			return -1;
		}

		//Update
		
		private void UpdateFileName()
		{
			// The tooltip gets the full path, and the label gets a shortened form.
			string txt = TilesFileName;
			toolTip.SetToolTip(lblFileName, txt);
			string fileName = Path.GetFileName(txt);

			//We have to extract the bank number out of the file name
			string extension = Path.GetExtension(fileName);

			// For a name such as "MELMEREN.5.sgppng": bankPart is "MELMEREN.5", bankExt is "5",
			// and namePart is "MELMEREN". The label then shows the standard-bank text with 5. Any
			// other .sgppng name shows bankPart.
			if (String.Compare(extension, ".sgppng", true, CultureInfo.InvariantCulture) == 0)
			{
				//Get that MELMEREN.bank file name
				string bankPart = Path.GetFileNameWithoutExtension(fileName);
				string bankExt = Path.GetExtension(bankPart);
				if (bankExt.Length > 0)
					bankExt = bankExt.Substring(1);
				string namePart = Path.GetFileNameWithoutExtension(bankPart);

				double val;
				if (double.TryParse(bankExt, NumberStyles.Number, CultureInfo.InvariantCulture, out val) && namePart == "MELMEREN")
					lblFileName.Text = String.Format(CultureInfo.CurrentUICulture, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TileViewer.StandardBankNo"), (int)val);
				else
					lblFileName.Text = bankPart;
			}
			else
			{
				lblFileName.Text = fileName;
			}

			// Looks up the current bank's tab again to refresh its tooltip with the full path.
			int tilesId = this.FindIndex(this.tiles.BankOffset / 1000);
			tabControl1.TabPages[tilesId].ToolTipText = this.GetToolTipText(txt);
		}

		private string GetTilesFileName(Baltie2DImageTiles tiles)
		{
			if (tiles == null)
				throw new ArgumentNullException("tiles");

			// A null or empty name falls back to a placeholder, so the label code always gets a
			// .sgppng name.
			string name = tiles.OriginalFileName;
			if (name == null || name.Length == 0)
				name = "???.sgppng";
			return name;
		}

		public string TilesFileName
		{
			get
			{
				return this.GetTilesFileName(this.tiles);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Cleared even when disposing is false.
			IsActive = false;

			if (disposing)
			{
				if (container != null)
				{
					container.Dispose();
					container = null;
				}

				if (toolTip != null)
					toolTip.Dispose();

				if (baltie2DTilesViewerControl != null)
				{
					baltie2DTilesViewerControl.SelectedTileChanged -= new EventHandler(baltie2DTilesViewerControl_SelectedTileChanged);
					baltie2DTilesViewerControl.Dispose();
					baltie2DTilesViewerControl = null;
				}
				if (baltie2DTilesEditorControl != null)
				{
					baltie2DTilesEditorControl.Dispose();
					baltie2DTilesEditorControl = null;
				}
				tiles = null;
				if (bank != null)
				{
					// Detaching from the singleton bank stops it from calling RefreshTabPages on
					// this form after disposal.
					bank.BankUnloaded -= new EventHandler(bank_BankUnloaded);
					bank = null;
				}
			}

			base.Dispose( disposing );
		}
		
		/// <summary>
		/// ShowViewer focuses controls and may move the mouse, so it runs after the base load.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			ShowViewer(moveCursor);
		}


		/// <summary>
		/// Tile recorded when the dialog closes through a pick, Escape or btnOK, and read through
		/// ClickedTile; it stays null if the form closes another way.
		/// </summary>
		Baltie2DTile selectedTile;
		/// <summary>
		/// PageDown or Shift+Tab goes back one bank and PageUp or Tab goes forward (Back|LButton
		/// has Tab's value). Both skip the "..." tab and are ignored while the editor is up. A key
		/// already handled by a control only reaches the base.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Handled)
			{
				base.OnKeyDown (e);
				return;
			}

			if (e.KeyData == Keys.Next || e.KeyData == (Keys.Back| Keys.LButton| Keys.Shift))
			{
				if (!editorActived)
				{
					e.Handled = true;
					PrevPage(true);
				}
			}

			if (e.KeyData == Keys.Prior || e.KeyData == Keys.Tab)
			{
				if (!editorActived)
				{
					e.Handled = true;
					NextPage(true);
				}
			}

			// Escape records the current tile and closes without setting DialogResult, so
			// ShowDialog reports Cancel.
			if (e.KeyData == Keys.Escape)
			{
				if (!editorActived)
				{
					selectedTile = this.SelectedTile;
					e.Handled = true;
					Close();
				}
			}
			else if (e.KeyData == Keys.Return)
			{
				if (!editorActived)
				{
					// Return picks the tile in SelectTile mode and opens the editor in EditTile
					// mode. It does nothing when no tile is selected.
					if (this.CurrentMode == Mode.SelectTile)
					{
						if (this.SelectedTile != null)
						{
							selectedTile = this.SelectedTile;
							e.Handled = true;
							DialogResult = DialogResult.OK;
							Close();
						}
					}
					else if (this.CurrentMode == Mode.EditTile)
					{
						if (this.SelectedTile != null)
						{
							e.Handled = true;
							ShowEditor(false);
						}
					}
					else
					{
						throw new NotSupportedException(this.CurrentMode.ToString());
					}
				}
			}

			base.OnKeyDown(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// On esc press (if editor active) go to viewer
			if (editorActived)
				if (baltie2DTilesEditorControl == null || !baltie2DTilesEditorControl.ViewerMode)
					if (baltie2DTilesViewerControl != null)
					{
						// Cancelling keeps the dialog open on the viewer; in preview mode the
						// close goes through.
						ShowViewer(false);
						e.Cancel = true;
						return;
					}

			// Before the form really closes, a modified bank in the viewer goes through SaveTiles.
			if (baltie2DTilesViewerControl != null)
				if (baltie2DTilesViewerControl.Tiles.IsModified)
					SaveTiles();

			base.OnClosing (e);
		}

		/// <summary>
		/// Selects the start bank's tab, clamped into the tab range, and can put the mouse on the
		/// tile's center. E.g. 1083 on a bank 10 tiles wide with 32×32 tiles gives relId 82, column
		/// 2 and row 8, so the cursor lands 80 px right and 272 px down from the viewer's corner.
		/// </summary>
		private void SetStartTileIndex(bool moveCursor)
		{
			int start = this.FindIndex(startTileIndex / 1000);
			if (start >= tabControl1.TabCount)
				start = tabControl1.TabCount - 1;
			if (start < 0)
				start = 0;
			tabControl1.SelectedIndex = start;

			if (moveCursor)
			{
				Point p = baltie2DTilesViewerControl.PointToScreen(Point.Empty);
				int relId = (startTileIndex % 1000) - 1;
				p.X += (int)(((relId % tiles.CountX) + 0.5f) * tiles.TileWidth);
				p.Y += (int)(((relId / tiles.CountX) + 0.5f) * tiles.TileHeight);
				Cursor.Position = p;
			}
		}

		/// <summary>
		/// Does nothing for a missing or unmodified bank. Otherwise it raises CannotSaveError and
		/// returns without writing the bank. Thread abort and interrupt exceptions from handlers
		/// propagate; any other exception is traced and shown in XRtlExceptionDialog.
		/// </summary>
		private void SaveTiles()
		{
			if (tiles == null || !tiles.IsModified)
				return;

			try
			{
				OnCannotSaveError(this, EventArgs.Empty);
				return;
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
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
				new XRtlExceptionDialog().ShowDialog(this, ex, true);
			}
		}

		/// <summary>
		/// Escape, Tab and Shift+Tab count as input keys, so they reach the key handlers instead of
		/// moving focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Escape || keyData == Keys.Tab || keyData == (Keys.Back| Keys.LButton| Keys.Shift))
				return true;

			return base.IsInputKey(keyData);
		}

 
#region Windows Form codes
		/// <summary>
		/// Builds the fixed dialog layout. The two insert buttons are hosted in pnlButtons and
		/// pnlButtons2, whose visibility ShowViewer ties to theirs, and the editor fills the whole
		/// client area but starts hidden.
		/// </summary>
		private void InitializeComponent()
		{
			btnOK						= new NonSelectableButton();
			pnlViewer					= new System.Windows.Forms.Panel();
			baltie2DTilesViewerControl	= new Baltie2DTilesViewerControl();
			baltie2DTilesEditorControl	= new Baltie2DTilesEditorControl();
			btnPrevPage					= new NonSelectableButton();
			btnNextPage					= new NonSelectableButton();
			pbHelp						= new System.Windows.Forms.PictureBox();
			tabControl1					= new TabControlEx();
			lblFileName					= new System.Windows.Forms.Label();
			btnConjureMode				= new NonSelectableButton();
			btnEditMode					= new NonSelectableButton();
			lblTileNumber				= new System.Windows.Forms.Label();
			btnInsertAsImage			= new NonSelectableButton();
			btnInsertAsScene			= new NonSelectableButton();
			btnBorderTile				= new NonSelectableButton();
			btnNoneTile					= new NonSelectableButton();
			lblPositionY				= new System.Windows.Forms.Label();
			lblPositionX				= new System.Windows.Forms.Label();
			pnlButtons					= new System.Windows.Forms.Panel();
			pnlButtons2					= new System.Windows.Forms.Panel();
			
			this.pnlViewer.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblPositionY
			// 
			this.lblPositionY.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.lblPositionY.Location = new System.Drawing.Point(375, 336);
			this.lblPositionY.Name = "lblPositionY";
			this.lblPositionY.Size = new System.Drawing.Size(40, 32);
			this.lblPositionY.TabIndex = 1;
			// 
			// lblPositionX
			// 
			this.lblPositionX.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.lblPositionX.Location = new System.Drawing.Point(335, 336);
			this.lblPositionX.Name = "lblPositionX";
			this.lblPositionX.Size = new System.Drawing.Size(40, 32);
			this.lblPositionX.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point(540, 344);
			this.btnOK.Size = new System.Drawing.Size(btnOK.Size.Width - 20, btnOK.Size.Height);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.TabStop = false;
			this.btnOK.Text = "Storno";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// pnlViewer
			// 
			this.pnlViewer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlViewer.Controls.Add(this.baltie2DTilesViewerControl);
			this.pnlViewer.Location = new System.Drawing.Point(8, 8);
			this.pnlViewer.Name = "pnlViewer";
			this.pnlViewer.Size = new System.Drawing.Size(589, 294);
			this.pnlViewer.TabIndex = 0;

			this.pnlButtons.Location = new System.Drawing.Point(415, 336);
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size(46, 30);
			this.pnlButtons.TabIndex = 0;
			this.pnlButtons.Controls.Add(btnInsertAsImage);
			this.pnlButtons.BackColor = Color.FromArgb(255,170,0);

			this.pnlButtons2.Location = new System.Drawing.Point(465, 336);
			this.pnlButtons2.Name = "pnlButtons2";
			this.pnlButtons2.Size = new System.Drawing.Size(46, 30);
			this.pnlButtons2.TabIndex = 0;
			this.pnlButtons2.Controls.Add(btnInsertAsScene);
			this.pnlButtons2.BackColor = Color.FromArgb(255,170,0);

			// 
			// baltie2DTilesViewerControl
			// 
			this.baltie2DTilesViewerControl.BackColor = System.Drawing.Color.Black;
			this.baltie2DTilesViewerControl.Cursor = Cursors.Hand;
			this.baltie2DTilesViewerControl.Location = new System.Drawing.Point(0, 0);
			this.baltie2DTilesViewerControl.Name = "baltie2DTilesViewerControl";
			this.baltie2DTilesViewerControl.TabIndex = 1;
			this.baltie2DTilesViewerControl.MouseUp			+= new MouseEventHandler(baltie2DTilesViewerControl_MouseUp);
			this.baltie2DTilesViewerControl.KeyDown			+= new KeyEventHandler(baltie2DTilesViewerControl_KeyDown);
			this.baltie2DTilesViewerControl.MouseDown		+= new MouseEventHandler(baltie2DTilesViewerControl_MouseDown);
			this.baltie2DTilesViewerControl.MouseMove		+= new MouseEventHandler(baltie2DTilesViewerControl_MouseMove);
			// 
			// baltie2DTilesEditorControl
			// 
			this.baltie2DTilesEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.baltie2DTilesEditorControl.Location = new System.Drawing.Point(0, 0);
			this.baltie2DTilesEditorControl.Name = "baltie2DTilesEditorControl";
			this.baltie2DTilesEditorControl.Size = new System.Drawing.Size(602, 376);
			this.baltie2DTilesEditorControl.TabIndex = 2;
			this.baltie2DTilesEditorControl.Visible = false;
			this.baltie2DTilesEditorControl.Close += new EventHandler(baltie2DTilesEditorControl_Close);
			// 
			// btnPrevPage
			// 
			this.btnPrevPage.Anchor = AnchorStyles.Bottom;
			this.btnPrevPage.CausesValidation = false;
			this.btnPrevPage.Location = new System.Drawing.Point(70, 336);
			this.btnPrevPage.Name = "btnPrevPage";
			this.btnPrevPage.Size = new System.Drawing.Size(48, 32);
			this.btnPrevPage.TabIndex = 4;
			this.btnPrevPage.TabStop = false;
			// 
			// btnNextPage
			// 
			this.btnNextPage.Anchor = AnchorStyles.Bottom;
			this.btnNextPage.CausesValidation = false;
			this.btnNextPage.Location = new System.Drawing.Point(125, 336);
			this.btnNextPage.Name = "btnNextPage";
			this.btnNextPage.Size = new System.Drawing.Size(48, 32);
			this.btnNextPage.TabIndex = 5;
			this.btnNextPage.TabStop = false;
			// 
			// pbHelp
			// 
			this.pbHelp.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.pbHelp.Location = new System.Drawing.Point(32, 336);
			this.pbHelp.Name = "pbHelp";
			this.pbHelp.Size = new System.Drawing.Size(133, 29);
			this.pbHelp.TabIndex = 2;
			this.pbHelp.TabStop = false;
			this.pbHelp.Visible = false;
			// 
			// tabControl1
			// 
			this.tabControl1.Alignment = TabAlignment.Bottom;
			this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl1.CausesValidation = false;
			this.tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
			this.tabControl1.ItemSize = new Size(24, 22);
			this.tabControl1.Location = new Point(8, 294);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(589, 32);
			this.tabControl1.SizeMode = TabSizeMode.Fixed;
			this.tabControl1.TabIndex = 6;
			this.tabControl1.TabStop = false;
			this.tabControl1.DrawItem += new DrawItemEventHandler(tabControl1_DrawItem);
			this.tabControl1.Enter += new EventHandler(btnConjureMode_Enter);
			this.tabControl1.MouseMove += new MouseEventHandler(tabControl1_MouseMove);
			this.tabControl1.MouseDown += new MouseEventHandler(tabControl1_MouseDown);
			// 
			// lblFileName
			// 
			this.lblFileName.Location = new System.Drawing.Point(172, 336);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(65, 32);
			this.lblFileName.TabIndex = 7;
			this.lblFileName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnConjureMode
			// 
			this.btnConjureMode.Anchor = AnchorStyles.Bottom;
			this.btnConjureMode.CausesValidation = false;
			this.btnConjureMode.Location = new System.Drawing.Point(16, 336);
			this.btnConjureMode.Name = "btnConjureMode";
			this.btnConjureMode.Size = new System.Drawing.Size(48, 32);
			this.btnConjureMode.TabIndex = 4;
			this.btnConjureMode.TabStop = false;
			// 
			// btnEditMode
			// 
			this.btnEditMode.Anchor = AnchorStyles.Bottom;
			this.btnEditMode.Location = new System.Drawing.Point(10, 336);
			this.btnEditMode.Name = "btnEditMode";
			this.btnEditMode.Size = new System.Drawing.Size(48, 32);
			this.btnEditMode.TabIndex = 4;
			// 
			// lblTileNumber
			// 
			this.lblTileNumber.Location = new System.Drawing.Point(252, 332);
			this.lblTileNumber.Name = "lblTileNumber";
			this.lblTileNumber.Size = new System.Drawing.Size(65, 40);
			this.lblTileNumber.TabIndex = 8;
			this.lblTileNumber.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnInsertAsImage
			// 
			this.btnInsertAsImage.Anchor = AnchorStyles.Bottom;
			this.btnInsertAsImage.Cursor = Cursors.Hand;
			this.btnInsertAsImage.CausesValidation = false;
			this.btnInsertAsImage.Location = new System.Drawing.Point(0, 0);
			this.btnInsertAsImage.Name = "btnInsertAsImage";
			this.btnInsertAsImage.Size = new System.Drawing.Size(48, 32);
			this.btnInsertAsImage.TabIndex = 4;
			this.btnInsertAsImage.TabStop = false;
			// 
			// btnInsertAsScene
			// 
			this.btnInsertAsScene.Anchor = AnchorStyles.Bottom;
			this.btnInsertAsScene.Cursor = Cursors.Hand;
			this.btnInsertAsScene.CausesValidation = false;
			this.btnInsertAsScene.Location = new System.Drawing.Point(0, 0);
			this.btnInsertAsScene.Name = "btnInsertAsScene";
			this.btnInsertAsScene.Size = new System.Drawing.Size(48, 32);
			this.btnInsertAsScene.TabIndex = 4;
			this.btnInsertAsScene.TabStop = false;
			// 
			// btnBorderTile
			// 
			this.btnBorderTile.Anchor = AnchorStyles.Bottom;
			this.btnBorderTile.CausesValidation = false;
			this.btnBorderTile.Cursor = Cursors.Hand;
			this.btnBorderTile.Location = new System.Drawing.Point(554, 336);
			this.btnBorderTile.Name = "btnBorderTile";
			this.btnBorderTile.Size = new System.Drawing.Size(39, 32);
			this.btnBorderTile.TabIndex = 4;
			this.btnBorderTile.TabStop = false;
			// 
			// btnNoneTile
			// 
			this.btnNoneTile.Anchor = AnchorStyles.Bottom;
			this.btnNoneTile.CausesValidation = false;
			this.btnNoneTile.Cursor = Cursors.Hand;
			this.btnNoneTile.Location = new System.Drawing.Point(515, 336);
			this.btnNoneTile.Name = "btnNoneTile";
			this.btnNoneTile.Size = new System.Drawing.Size(39, 32);
			this.btnNoneTile.TabIndex = 4;
			this.btnNoneTile.TabStop = false;
			// 
			// Baltie2DTilesViewerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(602, 376);
			this.Controls.Add(this.btnNextPage);
			this.Controls.Add(this.lblTileNumber);
			this.Controls.Add(this.btnConjureMode);
			this.Controls.Add(this.btnEditMode);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.pnlViewer);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btnPrevPage);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.baltie2DTilesEditorControl);
			this.Controls.Add(this.pbHelp);
			this.Controls.Add(pnlButtons);
			this.Controls.Add(pnlButtons2);
			this.Controls.Add(this.btnBorderTile);
			this.Controls.Add(this.btnNoneTile);
			this.Controls.Add(this.lblPositionX);
			this.Controls.Add(this.lblPositionY);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Baltie2DTilesViewerForm";
			this.ShowInTaskbar = false;
			this.Text = "Tiles viewer";
			this.pnlViewer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		//---Viewer--

		private void baltie2DTilesViewerControl_MouseUp(object sender, MouseEventArgs e)
		{
			// Acts only after a MouseDown on the viewer set canClose, and clears it at the end, so
			// a release without a matching press on the viewer is ignored.
			if (!canClose)
				return;

			switch (this.CurrentMode)
			{
				case Mode.SelectTile:
					if (e.Button == MouseButtons.Left)
					{
						if(baltie2DTilesViewerControl.SelectedTile != null)
						{
							selectedTile = this.SelectedTile;
							DialogResult = DialogResult.OK;
							Close();
						}
					}
					else if (e.Button == MouseButtons.Right)
					{
						// Right button: if the point, mapped with the form's PointToScreen, lies
						// outside the form's Bounds, the tile is picked. Otherwise the editor
						// opens in edit mode.
						if (baltie2DTilesViewerControl.SelectedTile != null)
							if (!Bounds.Contains(PointToScreen(e.Location)))
							{
								selectedTile = this.SelectedTile;
								DialogResult = DialogResult.OK;
								Close();
								break;
							}

						ShowEditor(false);
					}
					break;
				case Mode.EditTile:
					if (e.Button == MouseButtons.Left)
					{
						ShowEditor(false);
					}
					else if (e.Button == MouseButtons.Right)
					{
						ShowEditor(false);
					}
					break;
				default:
					break;
			}
			
			canClose = false;
		}

		/// <summary>
		/// viewerMode true opens the preview (Space) and false the editor (F2 or a click). Nothing
		/// opens without a selected tile or with CanEdit off. The viewer controls are hidden,
		/// startTileIndex records the tile for the return, and the title is set by calling the
		/// ViewerModeChanged handler directly.
		/// </summary>
		private void ShowEditor(bool viewerMode)
		{
			if (baltie2DTilesViewerControl.SelectedTile == null || !canEdit)
				return;

			// Only edit mode goes through the read-only check.
			if (!viewerMode)
				if (!ValidateBankReadOnly())
					return;

			IsActive = false;
			baltie2DTilesEditorControl.OriginalTile = baltie2DTilesViewerControl.SelectedTile;
			startTileIndex = baltie2DTilesViewerControl.SelectedTile.BankIndex;
			btnInsertAsImage.Visible = btnInsertAsScene.Visible = lblTileNumber.Visible = btnConjureMode.Visible = btnEditMode.Visible = lblFileName.Visible = tabControl1.Visible = btnNextPage.Visible = btnPrevPage.Visible = pnlViewer.Visible = btnBorderTile.Visible = btnNoneTile.Visible =  false;
			btnOK.Visible = false;
			if (viewerMode)
				baltie2DTilesEditorControl.ViewerMode = true;
			else
				baltie2DTilesEditorControl.ViewerMode = false;
			baltie2DTilesEditorControl_ViewerModeChanged(null, null);
			baltie2DTilesEditorControl.Visible = true;
			editorActived = true;
			baltie2DTilesEditorControl.Focus();
		}
		
		/// <summary>
		/// Remembers the edited tile; a keyboard close also moves the mouse back onto it.
		/// </summary>
		private void baltie2DTilesEditorControl_Close(object sender, EventArgs e)
		{
			if (baltie2DTilesEditorControl.OriginalTile != null)
				startTileIndex = baltie2DTilesEditorControl.OriginalTile.BankIndex;

			if (e is Baltie2DTilesEditorControl.CloseEventArgs && ((Baltie2DTilesEditorControl.CloseEventArgs)e).FromKeyboard)
			{
				ShowViewer(true);
			}
			else
				ShowViewer(false);
		}

		/// <summary>
		/// Reverses ShowEditor: it saves, hides the editor, and shows each action button only when
		/// its event has a subscriber, with each insert button's panel following it. It then
		/// restores the title and label, sets IsActive and reselects the start bank.
		/// </summary>
		private void ShowViewer(bool moveCursor)
		{
			SaveTiles();
			baltie2DTilesEditorControl.Visible	= false;
			editorActived = false;
			btnInsertAsImage.Visible = (this.insertAsImageClicked != null);
			btnInsertAsScene.Visible = (this.insertAsSceneClicked != null);
			btnBorderTile.Visible = (this.borderTileClicked != null);
			btnNoneTile.Visible = (this.noneTileClicked != null);

			pnlButtons.Visible = btnInsertAsImage.Visible;
			pnlButtons2.Visible = btnInsertAsScene.Visible;

			lblTileNumber.Visible				=
				lblFileName.Visible				=
				tabControl1.Visible				=
				btnNextPage.Visible				=
				btnPrevPage.Visible				=
				pnlViewer.Visible				= true;
			btnOK.Visible					= false;
			// Self-assignment reruns the setter to restore the mode buttons and grid hidden by
			// ShowEditor.
			CurrentMode						= CurrentMode;
			baltie2DTilesViewerControl.Focus();
			Text							= AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.Viewer");
			UpdateFileName();
			lblFileName.BringToFront();
			IsActive = true;
			SetStartTileIndex(moveCursor);
		}

		/// <summary>
		/// Set by a MouseDown on the viewer and consumed by the next MouseUp.
		/// </summary>
		bool canClose = false;
		/// <summary>
		/// In SelectTile mode a left press already picks the tile and closes with OK, before the
		/// button is released.
		/// </summary>
		private void baltie2DTilesViewerControl_MouseDown(object sender, MouseEventArgs e)
		{
			canClose = true;
			switch (this.CurrentMode)
			{
				case Mode.SelectTile:
					if (e.Button == MouseButtons.Left)
						if (baltie2DTilesViewerControl.SelectedTile != null)
						{
							selectedTile = this.SelectedTile;
							DialogResult = DialogResult.OK;
							Close();
						}

					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Read after ShowDialog returns; check DialogResult first, because Escape and btnOK also
		/// record a tile.
		/// </summary>
		public Baltie2DTile ClickedTile
		{
			get {return selectedTile;}
		}

		/// <summary>
		/// Space opens the preview, and F2 opens the editor.
		/// </summary>
		private void baltie2DTilesViewerControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Space || e.KeyData == Keys.F2)
			{
				e.Handled = true;
				ShowEditor(e.KeyData == Keys.Space);
			}
		}

		/// <summary>
		/// Steps back with wraparound, and with skipLast the "..." tab is passed over. E.g. with
		/// four tabs (three banks plus "..."), a step back from 0 wraps to 3 and then skips to 2.
		/// </summary>
		private void PrevPage(bool skipLast)
		{
			this.tilesId--;
			if (tilesId < 0)
				tilesId = tabControl1.TabCount - 1;
			if (skipLast)
			{
				if (tilesId == tabControl1.TabCount - 1)
					tilesId--;
				if (tilesId < 0)
					tilesId = 0;
			}
			tilesId %= tabControl1.TabCount;
			if (tilesId >= 0)
				if (tilesId < tabControl1.TabCount)
					tabControl1.SelectedIndex = tilesId;
				else
					return;
			else
				return;
		}

		private void btnPrevPage_Click(object sender, EventArgs e)
		{
			this.PrevPage(true);
		}

		/// <summary>
		/// E.g. with four tabs, a step from 2 lands on 3, the "..." tab, and skipLast wraps it to
		/// 0.
		/// </summary>
		private void NextPage(bool skipLast)
		{
			this.tilesId++;
			tilesId %= tabControl1.TabCount;
			if (skipLast)
				if (tilesId == tabControl1.TabCount - 1)
					tilesId = 0;
			if (tilesId >= 0)
				if (tilesId < tabControl1.TabCount)
					tabControl1.SelectedIndex = tilesId;
				else
					return;
			else
				return;
		}

		private void btnNextPage_Click(object sender, EventArgs e)
		{
			this.NextPage(true);
		}

		private void createNewTiles(Baltie2DImageTiles tile)
		{
			OnCannotSaveError(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Picking the "..." tab, whose index is past the bank list, raises CannotSaveError and
		/// leaves Tiles unchanged. Otherwise the outgoing selected tile is kept in startTileIndex
		/// before the new bank is assigned.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.updating)
				return;

			Baltie2DImageTiles[] ts = this.bank.GetTiles();
			if (ts.Length <= tabControl1.SelectedIndex)
			{
				OnCannotSaveError(this, e);
				return;
			}

			//Store cursor position for later use
			bool storeStartTilePosition = false;
			if (baltie2DTilesViewerControl.SelectedTile != null)
			{
				startTileIndex = baltie2DTilesViewerControl.SelectedTile.BankIndex;
				storeStartTilePosition = true;
			}

			if (tabControl1.SelectedIndex >= 0 && tabControl1.SelectedIndex < ts.Length)
				Tiles = ts[tabControl1.SelectedIndex];
			else
				Tiles = ts[0];

			// The default bank is replaced by the object that GetDefaultTiles(true) returns.
			if (Tiles.isDefaultBank)
				Tiles = Baltie2DTiles.GetDefaultTiles(true);

			//Set start tile index to tile 83 of the bank
			if (!storeStartTilePosition)
				startTileIndex = Tiles.BankOffset + 83;
		}

		/// <summary>
		/// Adds a tab for a new bank ahead of "..." by removing the last tab, adding the new one
		/// and re-adding "...". Then it makes the new bank current.
		/// </summary>
		private void AddNewTiles(Baltie2DImageTiles tile)
		{
			//Tab page
			TabPage p = new TabPage();
			p.Text = (tile.BankOffset / 1000).ToString(CultureInfo.CurrentUICulture);
			p.ToolTipText = this.GetToolTipText(tile.OriginalFileName);
			if (tabControl1.TabPages.Count != 0)
				tabControl1.TabPages.Remove(tabControl1.TabPages[tabControl1.TabPages.Count - 1]);
			tabControl1.TabPages.Add(p);
			TabPage dummy = new TabPage();
			dummy.Text = "...";
			dummy.ToolTipText = "...";
			tabControl1.TabPages.Add(dummy);
			//Tabpage end

			this.Tiles = tile;
		}
		
		/// <summary>
		/// Raised by SaveTiles and on picking the "..." tab. The editor control's CannotSaveError
		/// is also forwarded here, with the editor as sender.
		/// </summary>
		private EventHandler cannotSaveError;
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public event EventHandler CannotSaveError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				cannotSaveError = (EventHandler)Delegate.Combine(cannotSaveError, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				cannotSaveError = (EventHandler)Delegate.Remove(cannotSaveError, value);
			}
		}

		private void OnCannotSaveError(object sender, EventArgs e)
		{
			if (cannotSaveError != null)
			{
				cannotSaveError(sender, e);
			}
		}

		private CreateNewTilesEventHandler createNewTilesHandler;
		public event CreateNewTilesEventHandler CreateNewTiles
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				createNewTilesHandler = (CreateNewTilesEventHandler)Delegate.Combine(createNewTilesHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				createNewTilesHandler = (CreateNewTilesEventHandler)Delegate.Remove(createNewTilesHandler, value);
			}
		}

		/// <summary>
		/// Owner-draws each tab's text centered, and bold when selected. Read-only system banks are
		/// red, other read-only banks violet, writable system banks black and other writable banks
		/// blue. Tabs without a bank, such as "...", are black.
		/// </summary>
		private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
		{
			Brush fontBrush = Brushes.Black;
			if (e.Index >= 0 && e.Index < tabControl1.TabCount)
			{
				TilesTabPage tp = tabControl1.TabPages[e.Index] as TilesTabPage;
				if (tp != null)
				{
					if (tp.Tiles.IsReadOnly)
					{
						if (tp.Tiles.IsSystemBank)
							fontBrush = Brushes.Red;
						else
							fontBrush = Brushes.Violet;
					}
					else if (tp.Tiles.IsSystemBank)
						fontBrush = Brushes.Black;
					else
						fontBrush = Brushes.Blue;
				}
			}

			if (e.Index == tabControl1.SelectedIndex)
				using (Font fnt = XFontUtility.CreateFont(e.Font, FontStyle.Bold))
					e.Graphics.DrawString(this.tabControl1.TabPages[e.Index].Text, fnt, fontBrush, (RectangleF)e.Bounds, centerStringFormat);
			else
				e.Graphics.DrawString(this.tabControl1.TabPages[e.Index].Text, e.Font, fontBrush, (RectangleF)e.Bounds, centerStringFormat);
		}

		/// <summary>
		/// A positive delta (wheel up) goes to the previous bank; down or zero goes to the next.
		/// </summary>
		private void tabControl1_MouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta > 0)
				this.PrevPage(true);
			else
				this.NextPage(true);
		}

		/// <summary>
		/// Same paging as the tab control's wheel handler.
		/// </summary>
		private void baltie2DTilesViewerControl_MouseWheel(object sender, MouseEventArgs e)
		{
			if (e.Delta > 0)
				this.PrevPage(true);
			else
				this.NextPage(true);
		}

		/// <summary>
		/// Shows a warning box for a read-only bank, but the result is true either way, so callers
		/// always go ahead.
		/// </summary>
		private bool ValidateBankReadOnly()
		{
			if (this.Tiles.IsReadOnly)
			{
				MessageBox.Show(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie2DTilesViewerForm.ReadOnlyTiles.DemoMessage"),
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Baltie2DTilesViewerForm.ReadOnlyTiles.Title"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
			}
			return true;
		}

		private void btnEditMode_Click(object sender, EventArgs e)
		{
			if (this.ValidateBankReadOnly())
				this.CurrentMode = Mode.EditTile;
		}

		private void btnConjureMode_Click(object sender, EventArgs e)
		{
			this.CurrentMode = Mode.SelectTile;
		}

		/// <summary>
		/// Copies the selection into startTileIndex and the labels. The position labels show the
		/// column and row from the cursor's client point divided by the tile size; e.g. x 70 with
		/// 32-px tiles is column 2.
		/// </summary>
		private void baltie2DTilesViewerControl_SelectedTileChanged(object sender, EventArgs e)
		{
			if (this.baltie2DTilesViewerControl.SelectedTile != null)
			{
				startTileIndex = this.baltie2DTilesViewerControl.SelectedTile.BankIndex;
				lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.Tile") + startTileIndex.ToString(CultureInfo.InvariantCulture);

				Point pnt = Cursor.Position;
				pnt = this.baltie2DTilesViewerControl.PointToClient(pnt);
				int X = pnt.X / baltie2DTilesViewerControl.SelectedTile.Width;
				int Y = pnt.Y / baltie2DTilesViewerControl.SelectedTile.Height;
				lblPositionX.Text = String.Format(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PositionX"), X, pnt.X);
				lblPositionY.Text = String.Format(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PositionY"), Y, pnt.Y);
			}
			else
			{
				lblTileNumber.Text = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.BorderTile");
				lblPositionY.Text = String.Empty;
				lblPositionX.Text = String.Empty;
			}
		}

		/// <summary>
		/// Same position calculation as in the selection handler, run on every move over a tile.
		/// </summary>
		private void baltie2DTilesViewerControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.baltie2DTilesViewerControl.SelectedTile == null)
				return;

			Point pnt = Cursor.Position;
			pnt = this.baltie2DTilesViewerControl.PointToClient(pnt);
			int X = pnt.X / baltie2DTilesViewerControl.SelectedTile.Width;
			int Y = pnt.Y / baltie2DTilesViewerControl.SelectedTile.Height;
			lblPositionX.Text = String.Format(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PositionX"), X, pnt.X);
			lblPositionY.Text = String.Format(AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.PositionY"), Y, pnt.Y);
		}

		/// <summary>
		/// The position labels clear while the mouse is over the tabs.
		/// </summary>
		private void tabControl1_MouseMove(object sender, MouseEventArgs e)
		{
			lblPositionY.Text = String.Empty;
			lblPositionX.Text = String.Empty;
		}

		/// <summary>
		/// Wired to the tab control's Enter, it sends focus straight back to the viewer.
		/// </summary>
		private void btnConjureMode_Enter(object sender, EventArgs e)
		{
			this.baltie2DTilesViewerControl.Focus();
		}

		/// <summary>
		/// Uses SelectedTile, which is the editor's OriginalTile while the editor is up.
		/// </summary>
		private void baltie2DTilesEditorControl_ViewerModeChanged(object sender, EventArgs e)
		{
			if (this.baltie2DTilesEditorControl.ViewerMode)
			{
				this.Text = String.Format(CultureInfo.CurrentUICulture, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.TilePreview"), this.SelectedTile.BankIndex);
			}
			else
			{
				this.Text = String.Format(CultureInfo.CurrentUICulture, AssemblyResources.GetString(CultureInfo.CurrentUICulture, "TilesViewer.TileEditor"), this.SelectedTile.BankIndex);
			}
		}

		/// <summary>
		/// Return in preview mode picks the shown tile and closes with OK.
		/// </summary>
		private void baltie2DTilesEditorControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Return)
			{
				if (this.baltie2DTilesEditorControl.ViewerMode)
				{
					e.Handled = true;
					this.DialogResult = DialogResult.OK;
					this.selectedTile = this.SelectedTile;
					this.Close();
				}
			}
		}

		/// <summary>
		/// Closes with Cancel; the current tile is still recorded in selectedTile.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			this.selectedTile = this.SelectedTile;
			this.Close();
		}

		private void tabControl1_GotFocus(object sender, EventArgs e)
		{
			this.baltie2DTilesViewerControl.Focus();
		}

		/// <summary>
		/// The bank may raise this on another thread, in which case the rebuild is posted to the UI
		/// thread. It is skipped when the form has no handle or is disposed.
		/// </summary>
		private void bank_BankUnloaded(object sender, EventArgs e)
		{
			if (IsHandleCreated && !IsDisposed)
				if (InvokeRequired)
				{
					BeginInvoke(new MethodInvoker(this.RefreshTabPages));
				}
				else
					this.RefreshTabPages();
	
		}

		private void tabControl1_MouseDown(object sender, MouseEventArgs e)
		{
		}

#region InsertAsScene / InsertAsImage
		
		/// <summary>
		/// Each action button only raises its event with the form as sender; ShowViewer hides
		/// buttons that have no subscriber.
		/// </summary>
		private void btnInsertAsScene_Click(object sender, EventArgs e)
		{
			if (insertAsSceneClicked != null)
			{
				insertAsSceneClicked(this, e);
			}
		}

		private void btnBorderTile_Click(object sender, EventArgs e)
		{
			if (borderTileClicked != null)
			{
				borderTileClicked(this, e);
			}
		}

		private void btnNoneTile_Click(object sender, EventArgs e)
		{
			if (noneTileClicked != null)
			{
				noneTileClicked(this, e);
			}
		}

		/// <summary>
		/// Subscribing before the form is shown makes the matching button visible, because
		/// ShowViewer checks these fields.
		/// </summary>
		private EventHandler insertAsSceneClicked; public event EventHandler InsertAsSceneClicked { [MethodImpl(MethodImplOptions.Synchronized)] add { insertAsSceneClicked = (EventHandler)Delegate.Combine(insertAsSceneClicked, value); } [MethodImpl(MethodImplOptions.Synchronized)] remove { insertAsSceneClicked = (EventHandler)Delegate.Remove(insertAsSceneClicked, value); } }
		private EventHandler insertAsImageClicked; public event EventHandler InsertAsImageClicked { [MethodImpl(MethodImplOptions.Synchronized)] add { insertAsImageClicked = (EventHandler)Delegate.Combine(insertAsImageClicked, value); } [MethodImpl(MethodImplOptions.Synchronized)] remove { insertAsImageClicked = (EventHandler)Delegate.Remove(insertAsImageClicked, value); } }
		private EventHandler borderTileClicked; public event EventHandler BorderTileClicked { [MethodImpl(MethodImplOptions.Synchronized)] add { borderTileClicked = (EventHandler)Delegate.Combine(borderTileClicked, value); } [MethodImpl(MethodImplOptions.Synchronized)] remove { borderTileClicked = (EventHandler)Delegate.Remove(borderTileClicked, value); } }
		private EventHandler noneTileClicked; public event EventHandler NoneTileClicked { [MethodImpl(MethodImplOptions.Synchronized)] add { noneTileClicked = (EventHandler)Delegate.Combine(noneTileClicked, value); } [MethodImpl(MethodImplOptions.Synchronized)] remove { noneTileClicked = (EventHandler)Delegate.Remove(noneTileClicked, value); } }

		/// <summary>
		/// These setters let the caller give the action buttons their icons.
		/// </summary>
		public Image ButtonInsertAsSceneImage
		{
			get {return btnInsertAsScene.Image;}
			set {btnInsertAsScene.Image = value;}
		}
		public Image ButtonInsertAsImageImage
		{
			get {return btnInsertAsImage.Image;}
			set {btnInsertAsImage.Image = value;}
		}

		public Image ButtonBorderTileImage
		{
			get {return btnBorderTile.Image;}
			set {btnBorderTile.Image = value;}
		}
		
		public Image ButtonNoneTileImage
		{
			get {return btnNoneTile.Image;}
			set {btnNoneTile.Image = value;}
		}

		private void btnInsertAsImage_Click(object sender, EventArgs e)
		{
			if (insertAsImageClicked != null)
			{
				insertAsImageClicked(this, e);
			}
		}
#endregion
	}
}
