/*
 * Hosts the editing view for a single basic model: a left column with the view options and the
 * open and save buttons, a splitter, and a viewport that draws the model and turns the camera with
 * the mouse. Opening goes through the shared viewer. The Open button stops both render timers, and
 * viewerViewerDeactived restarts them and opens the model picked there, if any. SetEnvironment
 * then applies the title, cameras, save button, bounding box and materials for the open model.
 * ResetEnvironment undoes this, restoring every material the view options changed before the model
 * sprite is removed, so the originalMaterials table never outlives the model it describes. The
 * status bar is refreshed on both paths and while the mouse moves over the viewport without a
 * button.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using MELMEREN.Windows.Forms;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.IDE.Services;

namespace MELMEREN.ModelEditor
{
	/// <summary>
	/// The editor of basic models: one mesh model shown in the viewport, turned with the mouse,
	/// with view options for its bounding box, a see-through (ghost) look and the hiding of
	/// back faces, and its face and vertex counts in the status bar.
	/// </summary>
	public class BasicModelEditorPanel : ModelEditorPanel
	{
		#region Local fields
		/// <summary>
		/// Designer-created controls; the three check boxes drive ApplyBoundingBox and
		/// ApplyMaterials through their CheckedChanged handlers.
		/// </summary>
		private System.Windows.Forms.GroupBox groupView;
		private System.Windows.Forms.CheckBox checkBB;
		private System.Windows.Forms.CheckBox checkGhost;
		private System.Windows.Forms.CheckBox checkCull;

		/// <summary>
		/// The view options change the materials of the shown meshes; this keeps each changed
		/// material's own blending, alpha and cull mode, so they come back when an option is
		/// turned off or another model is opened.
		/// </summary>
		private Hashtable originalMaterials = new Hashtable();

		/// <summary>
		/// Alpha of the materials while the ghost effect is on: half transparent.
		/// </summary>
		private const byte GhostAlpha = 128;
		#endregion

		#region Constructors and Dispose
		/// <summary>
		/// parentForm is set first because Init, and the ResetEnvironment it ends with, write the
		/// form's title and status bar panels.
		/// </summary>
		public BasicModelEditorPanel(ModelEditorForm form)
		{
			parentForm = form;

			InitializeComponent();

			Init();
		}
		#endregion

		#region Properties
		/// <summary>
		/// These expose the check boxes to the owning form; setting a different value raises
		/// CheckedChanged, so the option is applied to the shown model at once.
		/// </summary>
		internal bool CheckBBChecked
		{
			get { return checkBB.Checked; }
			set { checkBB.Checked = value; }
		}

		internal bool CheckGhostChecked
		{
			get { return checkGhost.Checked; }
			set { checkGhost.Checked = value; }
		}

		internal bool CheckCullChecked
		{
			get { return checkCull.Checked; }
			set { checkCull.Checked = value; }
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// The column is docked left at 230 px, the 5 px splitter sits at x 230, and the main
		/// viewport starts at x 235 and is anchored on all sides. The 180 px preview viewport is
		/// added to Controls first, so it lies above the main viewport, and the grid check box
		/// lives inside the main viewport.
		/// </summary>
		private void InitializeComponent()
		{
			Components = new System.ComponentModel.Container();

			this.ImgListToolBar = new System.Windows.Forms.ImageList(this.Components);
			this.PanelToolTip = new System.Windows.Forms.ToolTip(this.Components);
			this.PanelContextMenu = new System.Windows.Forms.ContextMenu();
			this.PanelMenuExtender = new MELMEREN.Windows.Forms.MenuExtender(this.Components);
			this.PanelControls = new System.Windows.Forms.Panel();
			this.SplitterControls = new MELMEREN.Windows.Forms.Splitter();
			this.PanelToolBar = new System.Windows.Forms.ToolBar();
			this.TbbOpenModel = new System.Windows.Forms.ToolBarButton();
			this.TbbSaveModel = new System.Windows.Forms.ToolBarButton();
			this.ViewportPanel = new MELMEREN.XSpace.XViewportInputPanel();
			this.ViewportPanelPreview = new MELMEREN.XSpace.XViewportInputPanel();
			this.CheckGrid = new System.Windows.Forms.CheckBox();
			this.groupView = new System.Windows.Forms.GroupBox();
			this.checkBB = new System.Windows.Forms.CheckBox();
			this.checkGhost = new System.Windows.Forms.CheckBox();
			this.checkCull = new System.Windows.Forms.CheckBox();
			this.PanelControls.SuspendLayout();
			this.groupView.SuspendLayout();
			this.SuspendLayout();

			this.ImgListToolBar.ColorDepth = ColorDepth.Depth32Bit;
			this.ImgListToolBar.ImageSize = new Size(16, 16);
			this.ImgListToolBar.TransparentColor = Color.Transparent;

			this.PanelToolTip.ShowAlways = true;
			this.PanelMenuExtender.Font = null;
			this.PanelMenuExtender.SystemFont = true;
			// 
			// ViewportPanelPreview
			// 
			this.ViewportPanelPreview.BackColor = Color.Black;
			this.ViewportPanelPreview.FullScreen = false;
			this.ViewportPanelPreview.FullScreenSize = new Size(0, 0);
			this.ViewportPanelPreview.Location = new Point(340, 170);
			this.ViewportPanelPreview.Name = "ViewportPanelPreview";
			this.ViewportPanelPreview.Size = new Size(180, 180);
			this.ViewportPanelPreview.TabIndex = 3;
			// 
			// PanelControls
			// 
			this.PanelControls.Dock = DockStyle.Left;
			this.PanelControls.BackColor = SystemColors.Control;
			this.PanelControls.Controls.AddRange(new Control[] {
				this.groupView,
				this.PanelToolBar});
			this.PanelControls.Location = new Point(0, 0);
			this.PanelControls.Name = "PanelControls";
			this.PanelControls.Size = new Size(230, 547);
			this.PanelControls.TabIndex = 0;
			// 
			// SplitterControls
			// 
			this.SplitterControls.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.SplitterControls.BackColor = SystemColors.Control;
			this.SplitterControls.Location = new Point(230, 0);
			this.SplitterControls.Size = new Size(5, 547);
			this.SplitterControls.Name = "SplitterControls";
			this.SplitterControls.TabIndex = 1;
			this.SplitterControls.TabStop = false;
			this.SplitterControls.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitterControls_SplitterMoved);
			// 
			// ViewportPanel
			// 
			this.ViewportPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom |
										AnchorStyles.Left | AnchorStyles.Right;
			this.ViewportPanel.Controls.Add(this.CheckGrid);
			this.ViewportPanel.BackColor = Color.Gray;
			this.ViewportPanel.FullScreen = false;
			this.ViewportPanel.FullScreenSize = new Size(0, 0);
			this.ViewportPanel.Location = new Point(235, 0);
			this.ViewportPanel.Name = "ViewportPanel";
			this.ViewportPanel.Size = new Size(709, 547);
			this.ViewportPanel.TabIndex = 2;
			this.ViewportPanel.KeyUp += new KeyEventHandler(this.xViewportPanelKeyUp);
			this.ViewportPanel.MouseDown += new MouseEventHandler(this.xViewportPanelMouseDown);
			this.ViewportPanel.MouseEnter += new EventHandler(this.xViewportPanelMouseEnter);
			this.ViewportPanel.MouseMove += new MouseEventHandler(this.xViewportPanelMouseMove);
			this.ViewportPanel.MouseUp += new MouseEventHandler(this.xViewportPanelMouseUp);
			this.ViewportPanel.MouseWheel += new MouseEventHandler(this.xViewportPanelMouseWheel);
			// 
			// groupView
			// 
			this.groupView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupView.Controls.Add(this.checkBB);
			this.groupView.Controls.Add(this.checkGhost);
			this.groupView.Controls.Add(this.checkCull);
			this.groupView.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupView.Location = new System.Drawing.Point(5, 33);
			this.groupView.Name = "groupView";
			this.groupView.Size = new System.Drawing.Size(218, 92);
			this.groupView.TabIndex = 10;
			this.groupView.TabStop = false;
			this.groupView.Text = "View";
			// 
			// checkBB
			// 
			this.checkBB.FlatStyle = FlatStyle.System;
			this.checkBB.Location = new Point(8, 18);
			this.checkBB.Name = "checkBB";
			this.checkBB.Size = new Size(202, 20);
			this.checkBB.TabIndex = 0;
			this.checkBB.Text = "Bounding box";
			this.checkBB.CheckedChanged += new EventHandler(this.checkBBCheckedChanged);
			// 
			// checkGhost
			// 
			this.checkGhost.FlatStyle = FlatStyle.System;
			this.checkGhost.Location = new Point(8, 42);
			this.checkGhost.Name = "checkGhost";
			this.checkGhost.Size = new Size(202, 20);
			this.checkGhost.TabIndex = 1;
			this.checkGhost.Text = "Ghost effect";
			this.checkGhost.CheckedChanged += new EventHandler(this.checkMaterialCheckedChanged);
			// 
			// checkCull
			// 
			this.checkCull.Checked = true;
			this.checkCull.CheckState = CheckState.Checked;
			this.checkCull.FlatStyle = FlatStyle.System;
			this.checkCull.Location = new Point(8, 66);
			this.checkCull.Name = "checkCull";
			this.checkCull.Size = new Size(202, 20);
			this.checkCull.TabIndex = 2;
			this.checkCull.Text = "Hide back faces";
			this.checkCull.CheckedChanged += new EventHandler(this.checkMaterialCheckedChanged);
			// 
			// toolBar
			// 
			this.TbbSaveModel.Enabled = false;
			this.PanelToolBar.Buttons.AddRange(
				new ToolBarButton[] {this.TbbOpenModel, this.TbbSaveModel});
			this.PanelToolBar.ButtonSize = new Size(16, 16);
			this.PanelToolBar.DropDownArrows = true;
			this.PanelToolBar.ImageList = ImgListToolBar;
			this.PanelToolBar.Location = new Point(0, 0);
			this.PanelToolBar.Name = "toolBar";
			this.PanelToolBar.ShowToolTips = true;
			this.PanelToolBar.Size = new Size(230, 28);
			this.PanelToolBar.TabIndex = 12;
			this.PanelToolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBarButtonClick);
			// 
			// CheckGrid
			// 
			this.CheckGrid.BackColor = Color.Gray;
			this.CheckGrid.Checked = true;
			this.CheckGrid.CheckState = CheckState.Checked;
			this.CheckGrid.FlatStyle = FlatStyle.System;
			this.CheckGrid.ForeColor = Color.White;
			this.CheckGrid.Location = new Point(10, 10);
			this.CheckGrid.Name = "CheckGrid";
			this.CheckGrid.Size = new Size(95, 20);
			this.CheckGrid.TabIndex = 4;
			this.CheckGrid.Text = "Grid 2x2x2m";
			this.CheckGrid.CheckedChanged += new EventHandler(this.checkGridCheckedChanged);
			// 
			// BasicModelEditorPanel
			// 
			this.Controls.AddRange(new Control[] {
				this.ViewportPanelPreview,
				this.ViewportPanel,
				this.SplitterControls,
				this.PanelControls});
			this.Location = new Point(0, 0);
			this.Dock = DockStyle.Fill;
			this.Name = "basicModelEditorPanel";
			this.Size = new Size(944, 547);
			this.PanelControls.ResumeLayout(false);
			this.groupView.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Init
		/// <summary>
		/// The editing state is cleared and the grid box, its three axis decorators and the axes
		/// sprite are created before Init3DEnvironment runs. Toolbar image indices 0 and 1 follow
		/// the order in which the two bitmaps are added below.
		/// </summary>
		private void Init()
		{
			this.EditedModel = null;
			this.AimedSprite = null;
			this.MouseMoved = false;
			this.IsAnimated = false;
			this.ModelChanged = false;
			this.ModelFileName = string.Empty;

			this.DecoratorGridBox = new SpriteGridBox("GridBox");
			this.DecoratorGridBoxAxisX = new XLineSpriteDecorator("GridBoxAxisX");
			this.DecoratorGridBoxAxisY = new XLineSpriteDecorator("GridBoxAxisY");
			this.DecoratorGridBoxAxisZ = new XLineSpriteDecorator("GridBoxAxisZ");
			this.Axes = new AxesSprite("Axes");
			this.Init3DEnvironment();

			this.parentForm.Text = this.parentForm.TitleTemplate;

			// The icon service is used without a null check, so it is required here.
			IMenuIconService iconService = (IMenuIconService)XServiceManager.Services.GetService(typeof(IMenuIconService));
			this.PanelMenuExtender.ImageList = iconService.Icons.ImageList;
			this.ImgListToolBar.Images.Clear();
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("File.Open"));
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("File.Save"));
			this.TbbOpenModel.ImageIndex = 0;
			this.TbbSaveModel.ImageIndex = 1;

			// ResetEnvironment runs last so the title, save button and status bar start in their
			// no-model state.
			this.Show();
			this.ResetEnvironment();
		}
		#endregion

		#region Localization
		/// <summary>
		/// Replaces the designer's English texts with localized ones each time the localization
		/// changes; the grid and toolbar texts use keys outside this panel's own prefix.
		/// </summary>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);

			groupView.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.BasicModelEditorPanel.groupView");
			checkBB.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.BasicModelEditorPanel.checkBB");
			checkGhost.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.BasicModelEditorPanel.checkGhost");
			checkCull.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.BasicModelEditorPanel.checkCull");
			CheckGrid.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.CheckGrid");
			TbbOpenModel.ToolTipText = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.GroupModelEditor.OpenModel");
			TbbSaveModel.ToolTipText = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.GroupModelEditor.SaveModel");
		}
		#endregion

		#region Status bar
		/// <summary>
		/// Shows the number of faces and vertices of the model's meshes and the name of the
		/// aimed sprite; all empty when no model is open.
		/// </summary>
		public void DrawStatusBarPanels()
		{
			if (ModelSprite == null)
			{
				this.parentForm.StatusBarPanelFacesText = String.Empty;
				this.parentForm.StatusBarPanelVerticesText = String.Empty;
				this.parentForm.StatusBarPanelSpriteName = String.Empty;
				return;
			}

			// Each distinct mesh is counted once, because GetMeshes skips meshes it already holds;
			// for example, two sprites sharing one 12-face mesh add 12 faces, not 24.
			int faces = 0, vertices = 0;
			foreach (XMaterialMesh mesh in GetMeshes(ModelSprite, new ArrayList()))
			{
				faces += mesh.NumberFaces;
				vertices += mesh.NumberVertices;
			}
			this.parentForm.StatusBarPanelFacesText = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.BasicModelEditorPanel.Faces", faces);
			this.parentForm.StatusBarPanelVerticesText = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.BasicModelEditorPanel.Vertices", vertices);
			this.parentForm.StatusBarPanelSpriteName =
				AimedSprite != null ? AimedSprite.Name : String.Empty;
		}
		#endregion

		#region Environment
		/// <summary>
		/// Every material changed by the view options gets its own values back, and the table is
		/// emptied before the sprite goes, so the next model starts from unaltered materials.
		/// </summary>
		protected override void ResetEnvironment()
		{
			RestoreMaterials();

			if (ModelSprite != null)
			{
				ModelSprite.Remove();
				ModelSprite = null;
			}
			SelectedSprite = null;
			AimedSprite = null;
			EditedModel = null;
			EditedScene = null;
			ModelFileName = String.Empty;

			this.parentForm.Text = this.parentForm.TitleTemplate;
			TbbSaveModel.Enabled = false;

			this.IsAnimated = false;
			this.ModelChanged = false;
			// With ModelSprite now null, this empties all three status bar panels.
			DrawStatusBarPanels();
		}

		/// <summary>
		/// The title becomes the template plus the file name, and saving is enabled only for a
		/// model that exists and is not read-only. The view options are applied to the new model,
		/// so the current check box states take effect without being toggled.
		/// </summary>
		protected override void SetEnvironment()
		{
			parentForm.Text = parentForm.TitleTemplate + " - " + ModelFileName;
			AdjustMaxCamDistance();
			ResetCameras();

			TbbSaveModel.Enabled = EditedModel != null && !EditedModel.IsReadOnly;
			ApplyBoundingBox();
			ApplyMaterials();
			DrawStatusBarPanels();
		}

		/// <summary>
		/// Nothing is written here: the panel only asks the notifier service to report the function
		/// as unavailable, whatever saveTextures is.
		/// </summary>
		protected override void SaveModel(bool saveTextures)
		{
			IDemoUnavailableFunctionNotifierService notifierService =
				(IDemoUnavailableFunctionNotifierService)
				XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
			notifierService.ReportUnavailableFunction();
		}

		/// <summary>
		/// Restarts both render timers stopped by the Open button, and opens a model only when the
		/// viewer has one selected.
		/// </summary>
		protected override void viewerViewerDeactived(object sender, EventArgs e)
		{
			PanelWorld.Timer.Start();
			PanelWorldPreview.Timer.Start();
			if (Viewer.SelectedModel != null)
			{
				OpenModel();
			}
		}
		#endregion

		#region View options
		/// <summary>
		/// Collects into <paramref name="meshes"/> the meshes of <paramref name="sprite"/> and
		/// of all the sprites under it, each once.
		/// </summary>
		private static ArrayList GetMeshes(XSprite sprite, ArrayList meshes)
		{
			// A sprite without a mesh is still walked into, so meshes under it are found. The one
			// list is passed down the whole depth-first walk, and ArrayList.Contains compares each
			// mesh with every one already collected, so shared meshes appear once.
			IXSpriteWithMesh spriteWithMesh = sprite as IXSpriteWithMesh;
			if (spriteWithMesh != null &&
				spriteWithMesh.Mesh != null &&
				!meshes.Contains(spriteWithMesh.Mesh))
			{
				meshes.Add(spriteWithMesh.Mesh);
			}
			foreach (XSprite child in sprite.Sprites)
			{
				GetMeshes(child, meshes);
			}
			return meshes;
		}

		/// <summary>
		/// Only shows or hides the model's bounding-volume line box; it does nothing without a
		/// model, and SetEnvironment calls it again for the next one.
		/// </summary>
		private void ApplyBoundingBox()
		{
			if (ModelSprite != null)
			{
				ModelSprite.BoundingVolumeLineBox.Visible = checkBB.Checked;
			}
		}

		/// <summary>
		/// Sets the materials of the shown meshes by the ghost and cull options: with the ghost
		/// effect they are drawn half transparent, and without culling both sides of every face
		/// are drawn; an option that is off leaves the material's own value.
		/// </summary>
		private void ApplyMaterials()
		{
			if (ModelSprite == null)
			{
				return;
			}

			foreach (XMaterialMesh mesh in GetMeshes(ModelSprite, new ArrayList()))
			{
				foreach (XMaterialMeshSubset subset in mesh.Subsets)
				{
					XMaterial material = subset.Material;
					if (material == null)
					{
						continue;
					}

					// Originals are recorded only the first time a material is met, so re-applying
					// after a toggle never stores ghost or cull values as the material's own. A
					// material shared by several subsets or meshes is stored once.
					object[] original = (object[])originalMaterials[material];
					if (original == null)
					{
						original = new object[] { material.Blending, material.Alpha, material.CullMode };
						originalMaterials[material] = original;
					}

					// For example, with ghost on and cull off, a material whose own values are
					// blending B, alpha 255 and cull mode C becomes Alpha blending, alpha 128 and
					// cull None. Turning both options back gives B, 255 and C again from the
					// stored triple.
					material.Blending = checkGhost.Checked ? XBlending.Alpha : (XBlending)original[0];
					material.Alpha = checkGhost.Checked ? GhostAlpha : (byte)original[1];
					material.CullMode = checkCull.Checked ? (XMaterialCullMode)original[2] : XMaterialCullMode.None;
				}
			}
		}

		/// <summary>
		/// Gives every material changed by the view options its own values back.
		/// </summary>
		private void RestoreMaterials()
		{
			foreach (DictionaryEntry entry in originalMaterials)
			{
				XMaterial material = (XMaterial)entry.Key;
				object[] original = (object[])entry.Value;
				// The casts follow the order Blending, Alpha, CullMode in which ApplyMaterials
				// stores each triple.
				material.Blending = (XBlending)original[0];
				material.Alpha = (byte)original[1];
				material.CullMode = (XMaterialCullMode)original[2];
			}
			// An empty table makes the next ApplyMaterials record fresh originals.
			originalMaterials.Clear();
		}
		#endregion

		#region Controls event handling
		private void checkGridCheckedChanged(object sender, EventArgs e)
		{
			if (GridBoxSprite != null)
			{
				GridBoxSprite.Visible = CheckGrid.Checked;
			}
		}

		private void checkBBCheckedChanged(object sender, EventArgs e)
		{
			ApplyBoundingBox();
		}

		/// <summary>
		/// Ghost and cull share this handler because ApplyMaterials recomputes all three material
		/// values from both check boxes at once.
		/// </summary>
		private void checkMaterialCheckedChanged(object sender, EventArgs e)
		{
			ApplyMaterials();
		}

		private void toolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == TbbOpenModel)
			{
				// Rendering is paused while the model viewer is open and resumes in
				// viewerViewerDeactived.
				PanelWorld.Timer.Stop();
				PanelWorldPreview.Timer.Stop();
				Viewer.ActivateViewer(this.parentForm, XModelFilter.BasicModel);
			}
			if (e.Button == TbbSaveModel)
			{
				SaveModel(true);
			}
		}

		/// <summary>
		/// For example, a split at x 300 with the 5 px splitter puts the viewport at 305 and, on
		/// the 944 px panel, makes it 639 px wide.
		/// </summary>
		private void SplitterControls_SplitterMoved(object sender, SplitterEventArgs e)
		{
			this.ViewportPanel.Left = e.X + this.SplitterControls.Width;
			this.ViewportPanel.Width = Width - (e.X + this.SplitterControls.Width);
		}
		#endregion

		#region Viewport event handling
		/// <summary>
		/// Focusing on entry lets the viewport receive the KeyUp and MouseWheel events it
		/// subscribes to without being clicked first.
		/// </summary>
		private void xViewportPanelMouseEnter(object sender, EventArgs e)
		{
			((XViewportPanel)sender).Focus();
		}

		private void xViewportPanelMouseDown(object sender, MouseEventArgs e)
		{
			// MouseDownX and MouseDownY stay fixed for the whole drag as the origin of rotation,
			// while MouseX and MouseY follow each move for the zoom steps. Capture keeps mouse
			// events coming when the cursor leaves the panel.
			MouseDownX = MouseX = e.X;
			MouseDownY = MouseY = e.Y;
			MouseMoved = false;
			((XViewportPanel)sender).Capture = true;

			// The camera angles at press time are the base that later drags offset from.
			OrigCamYaw = CamYaw;
			OrigCamPitch = CamPitch;
		}

		private void xViewportPanelMouseMove(object sender, MouseEventArgs e)
		{
			// Both deltas are measured from the press point, not the last move, so rotation is set
			// absolutely from OrigCamYaw and OrigCamPitch at one degree per pixel.
			int dx = MouseDownX - e.X;
			int dy = MouseDownY - e.Y;

			if (e.Button == MouseButtons.None)
			{
				// Without a button the sprite under the cursor is only pointed at.
				AimedSprite = GetSpriteUnderCursor(e.X, e.Y);
				// Empty space counts as aiming at the whole model, so the status bar shows the
				// model's name rather than nothing.
				if (AimedSprite == null)
				{
					AimedSprite = ModelSprite;
				}
				this.parentForm.StatusBarPanelSpriteName =
					AimedSprite != null ? AimedSprite.Name : String.Empty;
			}
			else
			{
				MouseMoved = true;
				// Zoom is applied per event. Each pixel of vertical motion since the last event
				// scales the distance by 1.1 or its inverse, raised to pixels times
				// CamDistanceMin. For example, 2 px down with CamDistanceMin 1 gives 1.21 times
				// farther, and the same motion up undoes it.
				if (parentForm.ShiftKey || e.Button == MouseButtons.Right)
				{
					// Dragging down moves the camera away, dragging up brings it closer.
					CamDistance = CamDistance *
						(float)Math.Pow((MouseY - e.Y < 0) ? 1.1f : 0.9090909f,
						Math.Abs(MouseY - e.Y) * CamDistanceMin);
				}
				else
				{
					// Adding 360 before the modulo wraps a drag below zero back into range:
					// OrigCamYaw 10 dragged 30 px left gives (10 - 30 + 360) % 360 = 340.
					CamYaw = (OrigCamYaw - dx + 360) % 360;
					// Pitch stays within a quarter turn up or down, so the view never flips over.
					CamPitch = Math.Max(-90, Math.Min(90, OrigCamPitch - dy));

					// The axes sprites get the negated angles of the camera sprites, and each of
					// Axes.SpriteX, SpriteY and SpriteZ is then placed at the world position of
					// its matching Pos sprite.
					CamPitchSprite.SetOrientationDgr(CamPitch, 0, 0);
					CamYawSprite.SetOrientationDgr(0, CamYaw, 0);
					AxesPitchSprite.SetOrientationDgr(-CamPitch, 0, 0);
					AxesYawSprite.SetOrientationDgr(0, -CamYaw, 0);
					Axes.SpriteX.WorldPosition = Axes.PosSpriteX.WorldPosition;
					Axes.SpriteY.WorldPosition = Axes.PosSpriteY.WorldPosition;
					Axes.SpriteZ.WorldPosition = Axes.PosSpriteZ.WorldPosition;
				}
			}

			// Stored after every event so the next zoom step measures only the new motion.
			MouseX = e.X;
			MouseY = e.Y;
		}

		private void xViewportPanelMouseUp(object sender, MouseEventArgs e)
		{
			((XViewportPanel)sender).Capture = false;

			// A click (no drag) with the middle button, or the left one with Shift, turns the
			// camera round the point clicked.
			if (!MouseMoved &&
				(e.Button == MouseButtons.Middle ||
				(e.Button == MouseButtons.Left && this.parentForm.ShiftKey)))
			{
				SetNewCameraTarget(sender, e);
			}
			else if (e.Button == MouseButtons.Left)
			{
				// A plain left release, even after a drag, selects the sprite last aimed at before
				// the button went down, since aiming only updates while no button is held.
				SelectedSprite = AimedSprite;
			}
		}
		#endregion
	}
}
