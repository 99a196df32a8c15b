/*
 * Shows an animated mesh model in a 3D viewport, lists its animations in a combo box and its bone
 * hierarchy in a tree, and lets the user play, pause and scrub the selected animation. The
 * constructor builds the controls, creates a 75 ms label timer and calls Init, which sets up scene
 * decorators and icons and then calls NewModel to start with an empty scene. The Open toolbar
 * button stops the render timers and activates Viewer. When the viewer closes,
 * viewerViewerDeactived restarts the timers and opens the chosen model. SetEnvironment fills the
 * combo and tree, and the CurrentModel setter resets the play state. Whether playback is paused is
 * read from the start/stop button's tooltip text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

using MELMEREN.Windows.Forms;

using MELMEREN.XSpace;
using MELMEREN.XUtility;
using MELMEREN.Localization;

using MELMEREN.Hierarchy;
using MELMEREN.IDE.Services;

 
namespace MELMEREN.ModelEditor
{
	public class AnimModelEditorPanel: ModelEditorPanel
	{
		#region - Localization 

		/// <summary>
		/// Called after CurrentCulture has been changed.
		/// </summary>
		/// <param name="e">Event parameter</param>
		/// <remarks>
		/// <para>In this method an object can update control's localizeable 
		/// resources (like text).</para>
		/// <para>NOTE:
		/// In case of virtualization LocalizationManager.CurrentCultureChanged 
		/// event may be not reaised,
		/// because setting culture may actually never occur.
		/// So the virtual methods should also be called and must do 
		/// the update of the resources.
		/// </para> </remarks>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);

			groupAnimations.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.AnimModelEditor.groupAnimations");
			groupHierarchy.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.AnimModelEditor.groupHierarchy");
			CheckGrid.Text = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.CheckGrid");
			TbbOpenModel.ToolTipText = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.AnimModelEditor.OpenModel");
			TbbImportModel.ToolTipText = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.AnimModelEditor.ImportModel");
			// buttonStartStopClick compares this tooltip with the localized Pause text to choose
			// between pausing and resuming, so this text also acts as the playback state.
			buttonStartStop.ToolTip = LocalizationManager.GetString(
				"MELMEREN.ModelEditor.Animation.Pause");	
		}

		#endregion - Localization 

		#region - Constructors and Destructor -


		//-----------------------------------------------------------------------
		public AnimModelEditorPanel(ModelEditorForm form)
		{
			// parentForm is assigned before Init runs, because Init reads parentForm.Text and
			// TitleTemplate.
			parentForm = form;

			InitializeComponent();

			timer = new System.Windows.Forms.Timer();
			// At 75 ms the timer ticks about 13 times per second. It only redraws the time label;
			// it does not advance the animation.
			timer.Interval = 75;
            timer.Tick += new System.EventHandler(timer_Tick);

			Init();
		} 
        //---------------------------------------------------------------------------
        private void timer_Tick(object sender, System.EventArgs e)
        {
            // timeOnly is true, so only the time label changes; visibility, index and duration
            // keep their last values.
            RefreshAnimInfo(true);
        }


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			// The timer was created without the Components container, so it is disposed here on
			// its own and nulled to guard against a second call.
			if(timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}

		#region Объявление элементов панели

		//-------------------------------------------------------
		// Как и положено, левая панель с кнопками ЛНФ рабочего стола
		private System.Windows.Forms.Panel panelGroup;
		private System.Windows.Forms.GroupBox groupAnimations;
		private System.Windows.Forms.GroupBox groupHierarchy;

		private System.Windows.Forms.ComboBox comboAnimations;
		private MELMEREN.Windows.Forms.FlatButton buttonStartStop;
		/// <summary>
		/// The 0..200 range maps linearly onto one animation period; the bar is visible only while
		/// playback is paused.
		/// </summary>
		private System.Windows.Forms.TrackBar trackBar;
		private System.Windows.Forms.TreeView treeView;
		/// <summary>
		/// Shows the animation index, its duration and the current time within the cycle; it is
		/// hidden when the model sprite is not animated.
		/// </summary>
		private AnimationInfoControl animationInfoControl;

        //--------------------------------------------------------------------------
        // Общее инициализирование элементов

        private MELMEREN.Hierarchy.HierarchicalModel hModel;
        /// <summary>
        /// Icon service looked up in Init and read immediately there, so it must be registered
        /// before this panel is built.
        /// </summary>
        private MELMEREN.IDE.Services.IMenuIconService service;
        

        //--------------------------------------------------------------------------
        // Для аниматиона
        private double animPeriod;
		/// <summary>
		/// Drives RefreshAnimInfo(true). It is started by the CurrentModel setter and on resume,
		/// and stopped on pause.
		/// </summary>
		private System.Windows.Forms.Timer timer;
		#endregion

		//-----------------------------------------------------------------------
		private void InitializeComponent() 
		{
			Components = new System.ComponentModel.Container();
			new ResourceManager(typeof(ModelEditorForm));

			this.ImgListToolBar = new System.Windows.Forms.ImageList(this.Components);
			this.PanelToolTip = new System.Windows.Forms.ToolTip(this.Components);
			this.PanelContextMenu = new System.Windows.Forms.ContextMenu();
			this.PanelMenuExtender = new MELMEREN.Windows.Forms.MenuExtender(this.Components);
			this.PanelControls = new System.Windows.Forms.Panel();
			this.SplitterControls = new MELMEREN.Windows.Forms.Splitter();
			this.PanelToolBar = new System.Windows.Forms.ToolBar();
			this.TbbOpenModel = new System.Windows.Forms.ToolBarButton();
			this.TbbImportModel = new System.Windows.Forms.ToolBarButton();
			this.ViewportPanel = new MELMEREN.XSpace.XViewportInputPanel();
			this.ViewportPanelPreview = new MELMEREN.XSpace.XViewportInputPanel();
			this.CheckGrid = new System.Windows.Forms.CheckBox();
			this.panelGroup = new System.Windows.Forms.Panel();
			this.groupAnimations = new System.Windows.Forms.GroupBox();
			this.groupHierarchy = new System.Windows.Forms.GroupBox();
			this.comboAnimations = new System.Windows.Forms.ComboBox();
			this.buttonStartStop = new MELMEREN.Windows.Forms.FlatButton();
			this.animationInfoControl = new AnimationInfoControl();
			this.trackBar = new System.Windows.Forms.TrackBar();
			this.treeView = new System.Windows.Forms.TreeView();
			this.PanelControls.SuspendLayout();
			this.panelGroup.SuspendLayout();
			this.groupAnimations.SuspendLayout();
			this.groupHierarchy.SuspendLayout();
			this.SuspendLayout();

			this.ImgListToolBar.ColorDepth = ColorDepth.Depth32Bit;
			this.ImgListToolBar.ImageSize = new Size(16,16);
			this.ImgListToolBar.TransparentColor = Color.Transparent;

			this.PanelToolTip.ShowAlways = true;
			this.ViewportPanelPreview.BackColor = Color.Black;
			this.ViewportPanelPreview.FullScreen = false;
			this.ViewportPanelPreview.FullScreenSize = new Size(0, 0);
			this.ViewportPanelPreview.Location = new Point(340, 170);
			this.ViewportPanelPreview.Name = "ViewportPanelPreview";
			this.ViewportPanelPreview.Size = new Size(180, 180);
			this.ViewportPanelPreview.TabIndex = 3;
			this.PanelMenuExtender.Font = null;
			this.PanelMenuExtender.SystemFont = true;
			// 
			// PanelControls
			// 
			this.PanelControls.Dock = DockStyle.Left;
			this.PanelControls.BackColor = SystemColors.Control;
			this.PanelControls.Controls.AddRange(new Control[] {
				this.panelGroup,
				this.PanelToolBar});
			this.PanelControls.Location = new Point(0, 0);
			this.PanelControls.Name = "PanelControls";
			this.PanelControls.Size = new Size(230, 547);
			this.PanelControls.TabIndex = 0;
			this.PanelControls.SizeChanged += new 
				EventHandler(this.panelControlsSizeChanged);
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
										AnchorStyles.Left | 
											AnchorStyles.Right;
			this.ViewportPanel.Controls.Add(this.CheckGrid);
			this.ViewportPanel.BackColor = Color.Gray;
			this.ViewportPanel.FullScreen = false;
			this.ViewportPanel.FullScreenSize = new Size(0, 0);
			this.ViewportPanel.Location = new Point(235, 0);
			this.ViewportPanel.Name = "ViewportPanel";
			this.ViewportPanel.Size = new Size(709, 547);
			this.ViewportPanel.TabIndex = 2;
			this.ViewportPanel.KeyUp += 
				new KeyEventHandler(this.xViewportPanelKeyUp);
			this.ViewportPanel.MouseDown += 
				new MouseEventHandler(this.xViewportPanelMouseDown);
			this.ViewportPanel.MouseEnter += 
				new EventHandler(this.xViewportPanelMouseEnter);
			this.ViewportPanel.MouseMove += 
				new MouseEventHandler(this.xViewportPanelMouseMove);
			this.ViewportPanel.MouseUp += 
				new MouseEventHandler(this.xViewportPanelMouseUp);
			this.ViewportPanel.MouseWheel += 
				new MouseEventHandler(this.xViewportPanelMouseWheel);
			// 
			// PanelGroup
			// 
			this.panelGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | 
									    AnchorStyles.Left | AnchorStyles.Right;
			this.panelGroup.BackColor = SystemColors.Control;
			this.panelGroup.Controls.AddRange(new Control[] {
				this.groupAnimations,
				this.groupHierarchy});
			this.panelGroup.Location = new Point(0, 28);
			this.panelGroup.Name = "panelGroup";
			this.panelGroup.Size = new Size(230, 616);
			this.panelGroup.TabIndex = 4;
			this.panelGroup.Visible = false;
			this.panelGroup.SizeChanged += new 
				EventHandler(this.panelGroupSizeChanged);
			// 
			// animationInfoControl
			// 
			animationInfoControl.Location = new Point(5, 80);
			animationInfoControl.Visible = false;
			animationInfoControl.Size = new Size(208, 58);
			animationInfoControl.Anchor = AnchorStyles.Top | 
												AnchorStyles.Left | 
												AnchorStyles.Right;
			//
			// groupAnimations
			//
			this.groupAnimations.Anchor = 
				AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupAnimations.Controls.Add(this.comboAnimations);
			this.groupAnimations.Controls.Add(this.buttonStartStop);
			this.groupAnimations.Controls.Add(this.trackBar);
			this.groupAnimations.Controls.Add(this.animationInfoControl);
			this.groupAnimations.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupAnimations.Location = new System.Drawing.Point(5, 0);
			this.groupAnimations.Name = "groupAnimations";
			this.groupAnimations.Size = new System.Drawing.Size(218, 143);
			this.groupAnimations.TabIndex = 10;
			this.groupAnimations.TabStop = false;
			this.groupAnimations.Text = "Animations";
			// 
			// comboAnimations
			// 
			this.comboAnimations.Name = "comboAnimations";
			this.comboAnimations.Location = new Point(8, 20);
			this.comboAnimations.Size = new Size(202, 200);
			this.comboAnimations.SelectedIndexChanged += new 
				EventHandler(this.comboAnimationsSelectedIndexChanged);
			this.comboAnimations.Anchor = AnchorStyles.Top | 
											AnchorStyles.Left | 
												AnchorStyles.Right;
			//
			// buttonStartStop
			//
			this.buttonStartStop.Name = "buttonStartStop";
			this.buttonStartStop.Location = new System.Drawing.Point(8, 50);
			this.buttonStartStop.Size = new System.Drawing.Size(24, 24);
			this.buttonStartStop.Click += new 
				System.EventHandler(this.buttonStartStopClick);
			this.buttonStartStop.Enabled = false;
			// 
			// TrackBar
			// 
			this.trackBar.Name = "trackBar";
			this.trackBar.Location = new Point(35, 50);
			this.trackBar.AutoSize = false;
			this.trackBar.Size = new Size(175, 30);
			this.trackBar.TickStyle = TickStyle.BottomRight;
			this.trackBar.TickFrequency = 20;
			this.trackBar.Minimum = 0;
			this.trackBar.Maximum = 200;
			this.trackBar.Anchor = AnchorStyles.Top | 
									AnchorStyles.Left | AnchorStyles.Right;
			this.trackBar.SmallChange = 1;
			this.trackBar.LargeChange = 20;
			this.trackBar.Visible = false;
			this.trackBar.ValueChanged += new
				System.EventHandler(this.trackBarValueChanged);
			// 
			// groupHierarchy
			//
			this.groupHierarchy.Anchor =AnchorStyles.Top | 
										 AnchorStyles.Left | AnchorStyles.Right;
			this.groupHierarchy.Controls.Add(this.treeView);
			this.groupHierarchy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupHierarchy.Location = new System.Drawing.Point(5, 148);
			this.groupHierarchy.Name = "groupHierarchy";
			this.groupHierarchy.Size = new System.Drawing.Size(218, 142);
			this.groupHierarchy.TabIndex = 11;
			this.groupHierarchy.TabStop = false;
			this.groupHierarchy.Text = "Hierarchy";
			this.groupHierarchy.SizeChanged += new 
				EventHandler(this.groupHierarchySizeChanged);
			//
			// treeView
			//
			this.treeView.Anchor = AnchorStyles.Top | 
									AnchorStyles.Bottom | 
									AnchorStyles.Left | 
									AnchorStyles.Right;
			this.treeView.CheckBoxes = false;
			this.treeView.FullRowSelect = true;
			this.treeView.HideSelection = false;
			this.treeView.ImageIndex = -1;
			this.treeView.Location = new System.Drawing.Point(8, 20);
			this.treeView.Name = "treeView";
			this.treeView.SelectedImageIndex = -1;
			this.treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView_AfterSelect);
			this.treeView.Size = new System.Drawing.Size(202, 170);
			// 
			// toolBar
			// 
			this.PanelToolBar.Buttons.AddRange(
				new ToolBarButton[] {this.TbbOpenModel});

			this.PanelToolBar.ButtonSize = new Size(16,16);
			this.PanelToolBar.DropDownArrows = true;
			this.PanelToolBar.ImageList = ImgListToolBar;				
			this.PanelToolBar.Location = new Point(0, 0);
			this.PanelToolBar.Name = "toolBar";
			this.PanelToolBar.ShowToolTips = true;
			this.PanelToolBar.Size = new Size(230, 28);
			this.PanelToolBar.TabIndex = 12;
			this.PanelToolBar.ButtonClick += 
				new ToolBarButtonClickEventHandler(this.toolBarButtonClick);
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
			this.CheckGrid.CheckedChanged += new 
				EventHandler(this.checkGridCheckedChanged);
			// 
			// AnimModelEditor
			// 
			this.Controls.AddRange(new Control[] {
				this.ViewportPanelPreview,
				this.ViewportPanel,
				this.SplitterControls,
				this.PanelControls,
				this.ViewportPanelPreview});
			this.Location = new Point(0, 0);
			this.Dock = DockStyle.Fill;
			this.Name = "groupModelEditorPanel";
			this.Size = new Size(944, 547);
			this.PanelControls.ResumeLayout(false);
			this.panelGroup.ResumeLayout(false);
			this.groupAnimations.ResumeLayout(false);
			this.groupHierarchy.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		//-----------------------------------------------------------------------
		#endregion Component Designer generated code

		private void Init()
		{
            //------------------------------
            // Сами объекты редактора
			this.hModel = null;
			// Clears the editing state held by the base panel; NewModel repeats part of this reset
			// through ResetEnvironment.
			this.EditedModel = null;
			this.AimedSprite = null;
			this.MouseMoved = false;
			this.IsAnimated = false;
			this.ModelChanged = false;

			this.ModelFileName = String.Empty;

            this.DecoratorGridBox  = new SpriteGridBox("GridBox");
			this.DecoratorGridBoxAxisX = 
				new XLineSpriteDecorator("GridBoxAxisX");
			this.DecoratorGridBoxAxisY = 
				new XLineSpriteDecorator("GridBoxAxisY");
			this.DecoratorGridBoxAxisZ = 
				new XLineSpriteDecorator("GridBoxAxisZ");
            this.Axes = new AxesSprite("Axes");
			this.Init3DEnvironment();

			// Title without a file name; SetEnvironment appends the model's file name later.
			this.parentForm.Text = this.parentForm.TitleTemplate;
			this.service = (IMenuIconService) XServiceManager.Services.GetService(typeof (IMenuIconService));
			this.PanelMenuExtender.ImageList = 
				this.service.Icons.ImageList;
			// Registers the start and pause icons under the names that CurrentModel and
			// buttonStartStopClick later pass to GetBitmap.
			this.service.Icons.AddImageStrip(
				new string[]{ "Animation.Start" },
				new Bitmap( typeof(ModelEditorForm).Assembly.
				GetManifestResourceStream 
					("MELMEREN.ModelEditor.Images.StartAnimation.png")));
			this.service.Icons.AddImageStrip(
				new string[]{ "Animation.Pause" },
				new Bitmap( typeof(ModelEditorForm).Assembly.
				GetManifestResourceStream 
					("MELMEREN.ModelEditor.Images.PauseAnimation.png")));

			buttonStartStop.Image = 
				this.service.Icons.GetBitmap("Animation.Pause");

			//-------------------------------------------
			// Устанавливаем значки правой панели с кнопками
			this.ImgListToolBar.Images.Clear();
			// The toolbar image list holds one image, so both open and import buttons use index 0.
			this.ImgListToolBar.Images.Add(
				this.service.Icons.GetBitmap("File.Open"));

			TbbOpenModel.ImageIndex = 0;
			TbbImportModel.ImageIndex = 0;
			//-------------------------------------------

			this.Show();
			// Begins with an empty scene so the viewport has a root sprite before any model is
			// opened.
			this.NewModel();
		}

        //-----------------------------------------------------------------------
		private void NewModel()
		{			
			// ResetEnvironment removes the old sprites and empties the combo and tree before the
			// new scene is built.
			this.ResetEnvironment();
			XModel.ClearPool();
			EditedModel = null;

			// The new scene's root sprite becomes the model, selected and aimed sprite all at
			// once.
			this.EditedScene = new XScene();
			this.ModelSprite = this.SelectedSprite = this.AimedSprite = 
				this.EditedScene.RootSprite;
  			// Default name is the localized untitled text plus ".sgpg", for example
  			// "Untitled.sgpg"; SetEnvironment shows it in the title.
  			ModelFileName = 
				LocalizationManager.GetString(
				"MELMEREN.ModelEditor.ModelEditorForm.Untitled") + ".sgpg";
			this.IsAnimated = false;
			PanelWorld.Add(this.ModelSprite);

			// The root sprite here is not an XAnimationMeshSprite, so the combo and tree stay
			// empty while the side panel becomes visible.
			this.SetEnvironment();
		}

        #region - Events Handling -
		//-----------------------------------------------------------------------
		private void xViewportPanelMouseEnter(object sender, EventArgs  e)
		{
			((XViewportPanel) sender).Focus();
		}
		//-----------------------------------------------------------------------
		private void xViewportPanelMouseDown(object sender, MouseEventArgs e)
		{
			MouseButtons buttons  = e.Button;
	
			// The press point is stored both as the drag origin and as the last position. Rotation
			// is computed from the origin, while zoom uses the step since the last move.
			MouseDownX = MouseX = e.X;
			MouseDownY = MouseY = e.Y;

			// Set once the drag passes 5 px; MouseUp uses it to tell a click from a drag.
			MouseMoved = false;

			((XViewportPanel) sender).Capture = true;

			if (buttons == MouseButtons.Middle ||
				buttons == MouseButtons.Left)
			{
				// Rotation during the drag is origin angle minus total offset, so the starting
				// angles are saved here.
				OrigCamYaw = CamYaw;
				OrigCamPitch = CamPitch;
			}
		}
		//-----------------------------------------------------------------------
		private void xViewportPanelMouseMove(object sender, MouseEventArgs e)
		{
			MouseButtons buttons = e.Button;
			int dx = MouseDownX - e.X;
			int dy = MouseDownY - e.Y;

			// The threshold is checked on each axis separately; for example, dx = 6 with dy = 0
			// counts as a drag.
			if (Math.Abs(dx) > 5 || Math.Abs(dy) > 5)
			{
				MouseMoved = true;
			}

			if (buttons == MouseButtons.Middle ||
				buttons == MouseButtons.Left ||
				buttons == MouseButtons.Right)
			{
				// Shift-drag or right-drag zooms. Each pixel of vertical movement multiplies the
				// distance by 1.1 when the cursor moves down, or by 1/1.1 when it moves up, raised
				// to the power of pixels times CamDistanceMin. For example, 2 px down with
				// CamDistanceMin 1 gives 1.1^2 = 1.21, so a distance of 10 becomes 12.1.
				if (parentForm.ShiftKey || buttons == MouseButtons.Right) 
				{
					CamDistance = CamDistance * 
						(float) Math.Pow((MouseY - e.Y < 0) ? 
						1.1f : 0.9090909f, 
						Math.Abs(MouseY - e.Y) * CamDistanceMin);
				}
				else
				{
					// Example: OrigCamYaw 10 and dx 30 give (10 - 30 + 360) % 360 = 340. The added
					// 360 keeps moderate negative results in range, since C# % keeps the sign of
					// the left operand.
					this.CamYaw = (OrigCamYaw - dx + 360) % 360;
					// Pitch is clamped to -90..90 below, so the camera cannot flip over the pole.
					this.CamPitch = (OrigCamPitch - dy); 
					if (CamPitch > 90) 
					{
						CamPitch = 90;
					}
					if (CamPitch < -90) 
					{
						CamPitch = -90;
					}

					CamPitchSprite.SetOrientationDgr(CamPitch, 0, 0);
					CamYawSprite.SetOrientationDgr(0, CamYaw, 0);
            
					// The axes sprites get the negated angles, which counter-rotates the axes
					// indicator against the camera.
					AxesPitchSprite.SetOrientationDgr(-CamPitch, 0, 0);
					AxesYawSprite.SetOrientationDgr(0, -CamYaw, 0);

					// After the rotation, each axis sprite is moved to the world position of its
					// matching Pos sprite.
					Axes.SpriteX.WorldPosition = Axes.PosSpriteX.WorldPosition;
					Axes.SpriteY.WorldPosition = Axes.PosSpriteY.WorldPosition;
					Axes.SpriteZ.WorldPosition = Axes.PosSpriteZ.WorldPosition;
				}
			}

			// The last position is updated every move, so the next zoom step uses only the new
			// delta.
			MouseX = e.X;
			MouseY = e.Y;
		}
		//---------------------------------------------------------------------------
		private void xViewportPanelMouseUp(object sender, MouseEventArgs e)
		{
			((XViewportPanel) sender).Capture = false;
			
			MouseButtons buttons = e.Button;

			if (buttons == MouseButtons.Left || buttons == MouseButtons.Right)
			{
				// Releasing the left or right button selects whatever sprite is currently aimed
				// at.
				this.SelectedSprite = this.AimedSprite;
				// The context menu opens only for a right click without a drag, shifted up-left by
				// (10, 20) from the cursor.
				if (buttons == MouseButtons.Right && !MouseMoved)
				{
					this.PanelContextMenu.Show((Control) sender, 
						new Point(e.X - 10, e.Y - 20));
				}
			}

			if (buttons == MouseButtons.Middle || 
				(buttons == MouseButtons.Left && this.parentForm.ShiftKey))
			{
				// Middle click, or Shift plus left click, without a drag moves the camera target
				// to the clicked point.
				if (!MouseMoved)
				{
					SetNewCameraTarget(sender, e);
				}
			}

			if (buttons == MouseButtons.Left || buttons == MouseButtons.Right)
			{
				if (AimedSprite != null)
				{
					AdjustMaxCamDistance();
				}
			}
		}
		//---------------------------------------------------------------------------
		#endregion - Events Handling -

		//---------------------------------------------------------------------------
		public void DrawStatusBarPanels()
		{ 
			// This panel shows no face, vertex or sprite counts, so the status texts are emptied.
			this.parentForm.StatusBarPanelFacesText = String.Empty; 
			this.parentForm.StatusBarPanelVerticesText = String.Empty; 
			this.parentForm.StatusBarPanelSpriteName = String.Empty; 
		} 

        #region Environment

		//---------------------------------------------------------------------------
		// Обработка матрицы всей модели
        //--------------------------------------------------------------------------
		protected override void ResetEnvironment()
		{
			// The old root and model sprites are detached from the world before the references are
			// dropped.
			if (EditedScene != null && EditedScene.RootSprite != null)
			{
				EditedScene.RootSprite.Remove();
			}
			if (ModelSprite != null)
			{
				ModelSprite.Remove();
				ModelSprite = null;
			}
			if (AimedSprite != null)
			{
				AimedSprite = null;
			}
			if (EditedModel != null)
			{
				EditedModel = null;
			}

			this.parentForm.Text = this.parentForm.TitleTemplate;

			// Every toolbar button except open and import is disabled, and toggle buttons are
			// released.
			foreach (ToolBarButton button in this.PanelToolBar.Buttons)
			{
				if (button != TbbOpenModel && button != TbbImportModel)
				{
					button.Enabled = false;
				}
				if (button.Style == ToolBarButtonStyle.ToggleButton)
				{
					button.Pushed = false;
				}
			}
			// The combo and tree are emptied so that SetEnvironment refills them without
			// duplicates.
			this.comboAnimations.Items.Clear();
			this.treeView.Nodes.Clear();

			this.IsAnimated = false;
			this.ModelChanged = false;
		}
        //--------------------------------------------------------------------------
		protected override void SetEnvironment()
		{

			// For example, TitleTemplate "Editor" with "model.x" gives "Editor - model.x".
			parentForm.Text = parentForm.TitleTemplate + " - " + ModelFileName;
			AdjustMaxCamDistance();
			ResetCameras();
            //---------------------------

			if (ModelSprite != null && ModelSprite is XAnimationMeshSprite)
			{
				// Заполняем список названий анимаций
				for (int i = 0; i < AnimationMeshSprite.AnimationCount; i++)
				{
					// Names are added in index order, so a combo index equals an animation index;
					// the combo handler and RefreshAnimInfo rely on this.
					this.comboAnimations.Items.Add(
						((XAnimationMeshSprite) ModelSprite).Animations[i].Name);
				}

				//--------------------------------------------
				hModel = new HierarchicalModel(this.PanelWorld, 
					(XAnimationMeshSprite) (ModelSprite.Clone()),
					(XAnimationMeshSprite) (ModelSprite), 
					Path.GetFileName(ModelFileName));
			
				//--------------------------------------------
				this.ShowBoneTree(hModel);				
			}

			// Устанавливаем и активизируем первую анимацию
			if (this.comboAnimations.Items.Count > 0)
			{
				// Moving from -1 to 0 raises SelectedIndexChanged, which selects and rewinds the
				// first animation.
				this.comboAnimations.SelectedIndex = 0;
			}

			// The side panel stays hidden from InitializeComponent until the first environment
			// setup.
			this.panelGroup.Visible = true;
		}
		//---------------------------------------------------------------------------
		// Раскладываем все по дереву
		private void ShowBoneTree(HierarchicalModel h)
		{
			// Очищаем древо
			this.treeView.Nodes.Clear();
			// Выделяем в нем корневую частицу			
			TreeNode rootNode = new TreeNode(h.RootBone.Name);
			// The Bone is kept in Tag so treeView_AfterSelect can find its sprite.
			rootNode.Tag = h.RootBone;
			this.treeView.Nodes.Add(rootNode);
			// Двигаем ветку вниз
			this.AddBonesNodes(h.RootBone, rootNode);

			this.treeView.ExpandAll();
			// The tree starts fully expanded with nothing selected, so no bounding box is
			// highlighted.
			this.treeView.SelectedNode = null;
		}
		//---------------------------------------------------------------------------
		// recursive function - adds a childbones to treeView
		private void AddBonesNodes(Bone bone, TreeNode node)
		{
			// If bone has childs
			if (bone.Bones.Count > 0)
			{
				IEnumerator enumerator = 
					bone.Bones.GetEnumerator();
				while (enumerator.MoveNext())
				{
					// Выделяем с самого верха частицу
					Bone child = (Bone) enumerator.Current;

					// Calculate the name
					string s = child.Name;
					// Only the ".MeshContainer" part is replaced. For example,
					// "<Body.MeshContainer>" becomes "<Body" plus the localized text plus ">".
					if (child.Name.EndsWith(".MeshContainer>"))
					{
						s = child.Name.Replace(
							".MeshContainer", 
							LocalizationManager.GetString(
								"MELMEREN.ModelEditor.AnimModelEditorPanel.MeshContainer"));
					}

					// Create a new treenode
					TreeNode sn = new TreeNode(s);
					// Using Tag to save the seslected child bone
					sn.Tag = child;
					// Add node to the treeView
					node.Nodes.Add(sn);
					// Call recursive function
					AddBonesNodes(child, sn);
				}
			}
		}
		//---------------------------------------------------------------------------
		protected override void viewerViewerDeactived(object sender, EventArgs e)
		{
			// Restarts the render timers that toolBarButtonClick stopped before opening the
			// viewer; a model is loaded only if one was chosen.
			PanelWorld.Timer.Start();
			PanelWorldPreview.Timer.Start();
			if (Viewer.SelectedModel != null)
			{
				OpenModel();
			}
		}
        #endregion Environment

        /// <summary>
		/// CurrentModel property
		/// </summary>
		/// <remarks>Activates the object when assigned</remarks>
		public override MELMEREN.XSpace.XModel CurrentModel
		{
			get { return base.CurrentModel; }
			set 
			{ 
				base.CurrentModel = value;

				// A new model starts in the playing state: pause icon, pause tooltip and the
				// slider hidden.
				buttonStartStop.Image = 
					this.service.Icons.GetBitmap("Animation.Pause");
				buttonStartStop.ToolTip = LocalizationManager.GetString(
					"MELMEREN.ModelEditor.Animation.Pause");

				// Only an animated sprite can be paused, so the button is disabled for plain
				// meshes.
				buttonStartStop.Enabled = AnimationMeshSprite != null;

				trackBar.Visible = false;

				// AnimationMeshSprite is null for a non-animated model, so it is checked before
				// its animations are read.
				if (this.AnimationMeshSprite != null
					&& this.AnimationMeshSprite.Animations != null 
					&& this.AnimationMeshSprite.Animations.Length > 0)
				{
					// The first animation's period seeds the slider mapping until the combo
					// handler replaces it.
					animPeriod = this.AnimationMeshSprite.Animations[0].Period;
				}
				else
				{
					animPeriod = 0;
				}
				// The timer runs even for a plain mesh; its ticks then do nothing, because
				// RefreshAnimInfo skips a null AnimationMeshSprite.
				timer.Start();
				// A full refresh also updates visibility, index and duration.
				RefreshAnimInfo(false);
			}
		}
		//-----------------------------------------------------------------------
		protected override void SaveModel(bool saveTextures)
		{
			// Nothing is written; the call only reports the function as unavailable, and
			// saveTextures is unused.
			IDemoUnavailableFunctionNotifierService ntyfierService = 
				(IDemoUnavailableFunctionNotifierService) 
				XServiceManager.Services[
				typeof (IDemoUnavailableFunctionNotifierService)];
			ntyfierService.ReportUnavailableFunction();
		}

		#region - Controls Event Handling -
		//-----------------------------------------------------------------------
		private void checkGridCheckedChanged(object sender, EventArgs e)
		{
			if (GridBoxSprite != null)
			{
				GridBoxSprite.Visible = CheckGrid.Checked;
			}
		}
		//-----------------------------------------------------------------------
		private void toolBarButtonClick(object sender, 
			ToolBarButtonClickEventArgs e)
		{
			// Toggle buttons behave like radio buttons: only the clicked one stays pushed.
			if (e.Button.Style == ToolBarButtonStyle.ToggleButton)
			{
				foreach (ToolBarButton button in this.PanelToolBar.Buttons)
				{
					if (button.Style == ToolBarButtonStyle.ToggleButton)
					{
						button.Pushed = (button == e.Button);
					}
				}
			}

			if (e.Button == TbbOpenModel)
			{
				// Both render timers stop while the viewer is open; viewerViewerDeactived restarts
				// them.
				PanelWorld.Timer.Stop();
				PanelWorldPreview.Timer.Stop();
                Viewer.ActivateViewer(this.parentForm, XModelFilter.Mesh);
			}
		}
		//-----------------------------------------------------------------------
		private void panelControlsSizeChanged(object sender, EventArgs e)
		{
			// Fills the height below the toolbar; for example, 547 - 28 = 519.
			this.panelGroup.Height = this.PanelControls.Height - 
				this.panelGroup.Location.Y;
		}
		//-----------------------------------------------------------------------
		private void panelGroupSizeChanged(object sender, EventArgs e)
		{
			// Leaves 5 px at the bottom; for example, 519 - (148 + 5) = 366.
			this.groupHierarchy.Height = this.panelGroup.Height - (
				this.groupHierarchy.Location.Y + 5);
		}
		//-----------------------------------------------------------------------
		private void comboAnimationsSelectedIndexChanged(object sender, 
			EventArgs e)
		{
			if (AnimationMeshSprite != null)
			{
				// The combo index is used directly as the animation index. Time is reset on the
				// sprite, on the slider and on track 0 of the controller.
				AnimationMeshSprite.Animation = this.comboAnimations.SelectedIndex;
				AnimationMeshSprite.AnimationTime = 0;
				// If this changes the value, trackBarValueChanged runs, but at value 0 it sets
				// time 0 whatever animPeriod holds, so updating animPeriod afterwards does no
				// harm.
				trackBar.Value = 0;
				animPeriod = this.AnimationMeshSprite.Animations[
					this.comboAnimations.SelectedIndex].Period;
				AnimationMeshSprite.AnimationController.SetTrackPosition(
					0, 0);
				AnimationMeshSprite.UpdateAnimation();
			}
			// Runs even without an animated sprite, so the info control gets hidden.
			this.RefreshAnimInfo(false);
		}
		//-----------------------------------------------------------------------
		private void RefreshAnimInfo(bool timeOnly)
		{
			// Visibility changes only on a full refresh, never on timer ticks.
			if(!timeOnly)
			{
				this.animationInfoControl.Visible = 
					(this.AnimationMeshSprite != null);
			}
			if (this.AnimationMeshSprite != null && this.comboAnimations.SelectedIndex >= 0)
			{
				// Wraps the elapsed time into one period so the label shows the position within
				// the current cycle rather than total time played. Indexes Animations with the
				// combo's SelectedIndex, so a sprite with no animations or an unselected combo
				// (index -1) skips this block.
				this.animationInfoControl.AnimationTime = FormatTime( 
					this.AnimationMeshSprite.AnimationTime % 
					this.AnimationMeshSprite.Animations[
					this.comboAnimations.SelectedIndex].Period);
				if(!timeOnly)
				{
					// Shows the sprite's own current animation index as text in the UI culture.
					this.animationInfoControl.AnimationIndex = 
						((XAnimationMeshSprite)this.ModelSprite).Animation.ToString(
						CultureInfo.CurrentUICulture);
					this.animationInfoControl.AnimationDuration = FormatTime(
						this.AnimationMeshSprite.Animations[
						this.comboAnimations.SelectedIndex].Period);
				}
			}
		}
		//----------------------------------------------------------------------
		private string FormatTime(double time)
		{
			// Formats through the localized FormatTimeMS pattern, with time as its argument.
			return LocalizationManager.GetString(
				"MELMEREN.ModelEditor.AnimModelEditorPanel.FormatTimeMS", time);
		}
		//-----------------------------------------------------------------------
		private XAnimationMeshSprite AnimationMeshSprite
		{
			// Returns null for a non-animated model sprite. The start/stop and slider handlers use
			// it unchecked and are reached through controls that are enabled or shown only for an
			// animated sprite.
			get{return ModelSprite as XAnimationMeshSprite;}
		}
		//-----------------------------------------------------------------------
		private void groupHierarchySizeChanged(object sender, EventArgs e)
		{
			// Leaves 8 px below the tree inside its group box.
			this.treeView.Height = this.groupHierarchy.Height - 
				(this.treeView.Location.Y + 8);
		}
		//-----------------------------------------------------------------------
		private void buttonStartStopClick(object sender, EventArgs e)
		{
			// Matching the Pause tooltip means the animation is playing and should now pause.
			if (this.buttonStartStop.ToolTip == LocalizationManager.GetString(
				"MELMEREN.ModelEditor.Animation.Pause"))
			{
				// Speed 0 freezes the animation; the slider is shown and the label timer stopped,
				// so only scrubbing moves the time.
				this.AnimationMeshSprite.AnimationSpeed = 0;
				this.buttonStartStop.Image = 
					this.service.Icons.GetBitmap("Animation.Start");
				this.buttonStartStop.ToolTip = LocalizationManager.GetString(
					"MELMEREN.ModelEditor.Animation.Start");

				// Maps the current time onto the 0..Maximum track range when pausing, so the
				// slider starts where playback stopped. Example: period 2.0, time 5.0 gives 5.0 %
				// 2.0 = 1.0, then 1.0 / 2.0 * 200 = 100. With animPeriod 0 the slider is set to 0.
				this.trackBar.Value = animPeriod <= 0 ? 0 :
					(int) ((AnimationMeshSprite.AnimationTime % 
					animPeriod) / animPeriod * trackBar.Maximum);
				trackBar.Visible = true;
				timer.Stop();
			}
			else
			{
				// Resuming continues from whatever time the slider last set, hides the slider and
				// restarts the label timer.
				this.AnimationMeshSprite.AnimationSpeed 
					= 1;
				this.buttonStartStop.Image = 
					this.service.Icons.GetBitmap("Animation.Pause");
				this.buttonStartStop.ToolTip = LocalizationManager.GetString(
					"MELMEREN.ModelEditor.Animation.Pause");
				trackBar.Visible = false;
				timer.Start();
			}
		}
		//-----------------------------------------------------------------------
		private void trackBarValueChanged(object sender, EventArgs e)
		{
			// This is the inverse of the pause mapping: time = animPeriod / Maximum × Value. For
			// example, period 2.0 and value 50 give 0.5. The same time goes to controller track 0
			// before UpdateAnimation.
			this.AnimationMeshSprite.AnimationTime = 
				(double) (animPeriod / ((TrackBar) sender).Maximum 
				* ((TrackBar) sender).Value);
			AnimationMeshSprite.AnimationController.SetTrackPosition(
				0, animPeriod / 
				((TrackBar) sender).Maximum * 
				((TrackBar) sender).Value);
			AnimationMeshSprite.UpdateAnimation();
			RefreshAnimInfo(true);
		}
		//-----------------------------------------------------------------------
		private void SplitterControls_SplitterMoved(object sender, 
			System.Windows.Forms.SplitterEventArgs e)
		{
			// For example, e.X 230 and splitter width 5 give Left 235 and width 944 - 235 = 709,
			// matching the initial layout.
			this.ViewportPanel.Left = e.X + this.SplitterControls.Width;
			this.ViewportPanel.Width = Width - (e.X + this.SplitterControls.Width);
		}
		#endregion - Controls Event Handling -

		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The previous bone's bounding box is hidden before a new one is chosen.
			if (this.selectedSprite != null)
			{
				this.selectedSprite.BoundingVolumeLineBox.Visible = false;
			}
			this.selectedSprite = null;
			if (e.Node != null)
			{
				Bone bone = e.Node.Tag as Bone;
				// A bone without a SourceSprite leaves nothing highlighted.
				if (bone != null && bone.SourceSprite != null)
				{
					this.selectedSprite = bone.SourceSprite;
					this.selectedSprite.BoundingVolumeLineBox.Visible = true;
				}
			}
		}
		/// <summary>
		/// The sprite highlighted from the bone tree; it is kept apart from the SelectedSprite that
		/// viewport clicks set.
		/// </summary>
		private XSprite selectedSprite = null;

	}
}
