/*
 * Builds a Windows Forms panel for putting library models together into a group scene in a 3D
 * viewport, where the user can move, rotate, scale, clone, drop and remove the placed sprites.
 * Viewport mouse events decide between camera control and editing the selected sprite. Editing
 * deltas go to the current IGroupMode strategy, which writes the sprite transform directly during
 * the drag. On mouse up, reset or drop, the change is recorded as a command in a CommandManager so
 * it can be undone, and that manager's change event drives the Undo and Redo buttons. Adding and
 * opening models both go through the shared model viewer; when it closes, the panel either calls
 * OpenModel or adds a sprite, depending on isNew.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.IDE;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Controls;
using MELMEREN.Baltie;
using MELMEREN.Windows;
using MELMEREN.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Resources;

namespace MELMEREN.ModelEditor
{
	/// <summary>
	/// Summary description for GroupModelEditorPanel.
	/// </summary>
	public class GroupModelEditorPanel : ModelEditorPanel
	{
		#region Local fields
		/// <summary>
		/// Conjure configuration for the group; ResetEnvironment sets it back to the default Baltie
		/// conjure configuration.
		/// </summary>
		private XModelConfig modelCFG;

		/// <summary>
		/// isNew makes the next viewer deactivation open a model (true) or add one to the group
		/// (false). isCloning is set from Ctrl at mouse down and asks for one clone on the first
		/// whole drag step. isHold keeps hovering from changing the aimed sprite until the next
		/// mouse down or up. canBeSaved stays true once CanBeSaved finds the scene savable, until
		/// ResetEnvironment clears it.
		/// </summary>
		private bool
			isNew,
			isCloning,
			isHold,
			canBeSaved;

		/// <summary>
		/// Current editing strategy. Mouse drags on the selected sprite are forwarded to it, and
		/// its runtime type also picks which command MouseUp records and what the reset button
		/// does.
		/// </summary>
		private IGroupMode groupMode;
		/// <summary>
		/// Step sizes set by the radio buttons: metres for movement, degrees for rotation and an
		/// additive scale increment. origScaleXYZ is the selected sprite's uniform scale captured
		/// at mouse down or reset.
		/// </summary>
		private float
			stepSizeMov,
			stepSizeOr,
			stepSizeScale,
			origScaleXYZ;
		/// <summary>
		/// origPos is the selected sprite's local position at mouse down, at reset, or when a new
		/// sprite is put on hold. origOr is the rotation in degrees already applied during the
		/// current drag; it is zeroed at mouse down so RotateMode applies only the remaining
		/// difference.
		/// </summary>
		private Microsoft.DirectX.Vector3
			origPos,
			origOr;
		/// <summary>
		/// World orientation captured at mouse down or reset; MouseUp compares against it to decide
		/// whether a rotate command is recorded.
		/// </summary>
		private Microsoft.DirectX.Quaternion origWorldOrientation;

		/// <summary>
		/// Character sprite that InitBaltie adds to the world, hidden.
		/// </summary>
		private Baltie.Baltie baltie;
		/// <summary>
		/// Undo and redo history. SetEnvironment disposes it and creates a new one, so history from
		/// an earlier scene is dropped.
		/// </summary>
		private CommandManager cmdManager;
		#endregion
		#region Declare controls
		/// <summary>
		/// Viewport context menu entries; MouseUp enables miModelRemove only when a sprite is
		/// selected.
		/// </summary>
		private MenuItem miAddModelContext;
		private MenuItem miModelRemove;
		private MenuItem miContextSep;
		/// <summary>
		/// panelGroup holds the step, rotation and scale group boxes, stacked at the same spot.
		/// Only the box for the current mode is made visible, and groupDimensions is shown below
		/// the scale box.
		/// </summary>
		private Panel panelGroup;
		private GroupBox groupStep;
		private GroupBox groupStepScale;
		private GroupBox groupDimensions;
		private GroupBox groupStepRotation;
		private RadioButton radio01mm;
		private RadioButton radio1mm;
		private RadioButton radio1cm;
		private RadioButton radio10cm;
		private RadioButton radio1m;
		private RadioButton radioScale0001;
		private RadioButton radioScale001;
		private RadioButton radioScale01;
		private RadioButton radioScale1;
		private RadioButton radioRotStep90;
		private RadioButton radioRotStep45;
		private RadioButton radioRotStep5;
		private RadioButton radioRotStep1;
		private Label lblDimensionZ;
		private Label lblDimensionY;
		private Label lblDimensionX;
		/// <summary>
		/// tbbNewModel lives on PanelToolBar; the undo, redo, mode, reset and drop buttons live on
		/// panelToolBar2.
		/// </summary>
		private ToolBarButton tbbNewModel;
		private ToolBarButton tbbModeMovement;
		private ToolBarButton tbbModeRotate;
		private ToolBarButton tbbModeScale;
		private ToolBarButton tbbSep2;
		private ToolBarButton tbbReset;
		private ToolBarButton tbbUndo;
		private ToolBarButton tbbRedo;
		private ToolBarButton tbbSep3;
		private ToolBarButton tbbDropDown;
		private FlatButton btnAddModel;
		private ToolBar panelToolBar2;
		private ImageList imgListToolBar2;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates the group model editor panel for the given editor form.
		/// </summary>
		public GroupModelEditorPanel(ModelEditorForm form)
		{
			// Set before InitializeComponent and Init because Init ends with NewModel, which
			// writes the parent form's title.
			base.parentForm = form;

			// Initializes the controls
			this.InitializeComponent();
			// Initializes our own fields and properties
			this.Init();
		}

		#region Initialize editor panel
		/// <summary>
		/// Builds the control tree: a left column with two toolbars above panelGroup, the main
		/// viewport filling the rest, a small preview viewport, a grid check box and an add button
		/// over the viewport, and the viewport context menu. Layout is suspended while the controls
		/// are created and resumed at the end.
		/// </summary>
		private void InitializeComponent()
		{
			this.Components = new Container();
			ResourceManager resources = new ResourceManager(typeof(ModelEditorForm));

			this.ImgListToolBar = new ImageList(this.Components);
			this.imgListToolBar2 = new ImageList(this.Components);
			this.PanelToolTip = new System.Windows.Forms.ToolTip(this.Components);
			this.ViewportPanelPreview = new XViewportInputPanel();
			this.PanelContextMenu = new ContextMenu();
			this.miModelRemove = new MenuItem();
			this.miContextSep = new MenuItem();
			this.miAddModelContext = new MenuItem();
			this.PanelMenuExtender = new MenuExtender(this.Components);
			this.PanelControls = new Panel();
			this.PanelToolBar = new ToolBar();
			this.panelToolBar2 = new ToolBar();
			this.TbbOpenModel = new ToolBarButton();
			this.TbbSaveModel = new ToolBarButton();
			this.TbbSaveAsModel = new ToolBarButton();
			this.TbbDeleteModel = new ToolBarButton();
			this.TbbSep1 = new ToolBarButton();
			this.ViewportPanel = new XViewportInputPanel();
			this.CheckGrid = new CheckBox();
			this.panelGroup = new Panel();
			this.groupStep = new GroupBox();
			this.radio01mm = new RadioButton();
			this.radio1mm = new RadioButton();
			this.radio1cm = new RadioButton();
			this.radio10cm = new RadioButton();
			this.radio1m = new RadioButton();
			this.groupDimensions = new GroupBox();
			this.lblDimensionZ = new Label();
			this.lblDimensionY = new Label();
			this.lblDimensionX = new Label();
			this.groupStepScale = new GroupBox();
			this.radioScale0001 = new RadioButton();
			this.radioScale001 = new RadioButton();
			this.radioScale01 = new RadioButton();
			this.radioScale1 = new RadioButton();
			this.groupStepRotation = new GroupBox();
			this.radioRotStep90 = new RadioButton();
			this.radioRotStep45 = new RadioButton();
			this.radioRotStep5 = new RadioButton();
			this.radioRotStep1 = new RadioButton();
			this.tbbNewModel = new ToolBarButton();
			this.tbbModeMovement = new ToolBarButton();
			this.tbbModeRotate = new ToolBarButton();
			this.tbbModeScale = new ToolBarButton();
			this.tbbSep2 = new ToolBarButton();
			this.tbbReset = new ToolBarButton();
			this.tbbSep3 = new ToolBarButton();
			this.tbbDropDown = new ToolBarButton();
			this.tbbUndo = new ToolBarButton();
			this.tbbRedo = new ToolBarButton();
			this.btnAddModel = new FlatButton();
			this.panelGroup.SuspendLayout();
			this.groupStep.SuspendLayout();
			this.groupDimensions.SuspendLayout();
			this.groupStepScale.SuspendLayout();
			this.groupStepRotation.SuspendLayout();
			this.PanelControls.SuspendLayout();
			this.SuspendLayout();
			
			// 
			// ImgListToolBar
			// 
			this.ImgListToolBar.ColorDepth = ColorDepth.Depth32Bit;
			this.ImgListToolBar.ImageSize = new Size(16, 16);
			this.ImgListToolBar.TransparentColor = Color.Transparent;
			// 
			// imgListToolBar2
			// 
			this.imgListToolBar2.ColorDepth = ColorDepth.Depth32Bit;
			this.imgListToolBar2.ImageSize = new Size(16, 16);
			this.imgListToolBar2.TransparentColor = Color.Transparent;
			// 
			// PanelToolTip
			// 
			this.PanelToolTip.ShowAlways = true;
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
			// PanelContextMenu
			// 
			this.PanelContextMenu.MenuItems.AddRange(new MenuItem[] {
																		this.miModelRemove,
																		this.miContextSep,
																		this.miAddModelContext});
			// 
			// miModelRemove
			// 
			this.PanelMenuExtender.SetExtEnable(this.miModelRemove,true);
			this.PanelMenuExtender.SetImageIndex(this.miModelRemove,-1);
			this.miModelRemove.Index = 0;
			this.miModelRemove.OwnerDraw = true;
			this.miModelRemove.Text = "&Remove model from group";
			this.miModelRemove.Click += new EventHandler(miModelRemoveClick);
			// 
			// miContextSep
			// 
			this.miContextSep.Index = 1;
			this.miContextSep.Text = "-";
			// 
			// miAddModelContext
			// 
			this.PanelMenuExtender.SetExtEnable(this.miAddModelContext,true);
			this.PanelMenuExtender.SetImageIndex(this.miAddModelContext,-1);
			this.miAddModelContext.Index = 2;
			this.miAddModelContext.OwnerDraw = true;
			this.miAddModelContext.Text = "&Add model from library...";
			this.miAddModelContext.Click += new EventHandler(miAddModelContextClick);
			// 
			// PanelMenuExtender
			// 
			this.PanelMenuExtender.Font = null;
			this.PanelMenuExtender.SystemFont = true;
			// 
			// ViewportPanel
			// 
			this.ViewportPanel.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.ViewportPanel.BackColor = Color.Gray;
			this.ViewportPanel.FullScreen = false;
			this.ViewportPanel.FullScreenSize = new Size(0, 0);
			this.ViewportPanel.Location = new Point(230, 0);
			this.ViewportPanel.Name = "ViewportPanel";
			this.ViewportPanel.Size = new Size(714, 547);
			this.ViewportPanel.TabIndex = 1;
			this.ViewportPanel.KeyUp += new KeyEventHandler(this.xViewportPanelKeyUp);
			this.ViewportPanel.MouseDown += new MouseEventHandler(this.xViewportPanelMouseDown);
			this.ViewportPanel.MouseEnter += new EventHandler(this.xViewportPanelMouseEnter);
			this.ViewportPanel.MouseLeave += new EventHandler(this.xViewportPanelMouseLeave);
			this.ViewportPanel.MouseMove += new MouseEventHandler(this.xViewportPanelMouseMove);
			this.ViewportPanel.MouseUp += new MouseEventHandler(this.xViewportPanelMouseUp);
			this.ViewportPanel.MouseWheel += new MouseEventHandler(this.xViewportPanelMouseWheel);
			// 
			// PanelControls
			// 
			this.PanelControls.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left);
			this.PanelControls.BackColor = SystemColors.Control;
			this.PanelControls.Controls.Add(this.PanelToolBar);
			this.PanelControls.Controls.Add(this.panelToolBar2);
			this.PanelControls.Controls.Add(this.panelGroup);
			this.PanelControls.Location = new Point(0, 0);
			this.PanelControls.Name = "PanelControls";
			this.PanelControls.Size = new Size(230, 547);
			this.PanelControls.TabIndex = 2;
			// 
			// PanelToolBar
			// 
			this.PanelToolBar.Buttons.AddRange(new ToolBarButton[] {
																	   this.tbbNewModel,
																	   this.TbbOpenModel,
																	   this.TbbSaveModel,
																	   this.TbbSaveAsModel,
																	   this.TbbDeleteModel});
			this.PanelToolBar.ButtonSize = new Size(16, 16);
			this.PanelToolBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right;
			this.PanelToolBar.Dock = DockStyle.None;
			this.PanelToolBar.DropDownArrows = true;
			this.PanelToolBar.ImageList = this.ImgListToolBar;
			this.PanelToolBar.Location = new Point(0, 0);
			this.PanelToolBar.Name = "PanelToolBar";
			this.PanelToolBar.ShowToolTips = true;
			this.PanelToolBar.Size = new Size(230, 28);
			this.PanelToolBar.TabIndex = 16;
			this.PanelToolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBarButtonClick);
			// 
			// panelToolBar2
			// 
			this.panelToolBar2.Buttons.AddRange(new ToolBarButton[] {
																		this.tbbUndo,
																		this.tbbRedo,
																		this.TbbSep1,
																		this.tbbModeMovement,
																		this.tbbModeRotate,
																		this.tbbModeScale,
																		this.tbbSep2,
																		this.tbbReset,
																		this.tbbSep3,
																		this.tbbDropDown});
			this.panelToolBar2.ButtonSize = new Size(16, 16);
			this.panelToolBar2.Anchor = (AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right;
			this.panelToolBar2.Dock = DockStyle.None;
			this.panelToolBar2.DropDownArrows = true;
			this.panelToolBar2.ImageList = this.imgListToolBar2;
			this.panelToolBar2.Location = new Point(0, 26);
			this.panelToolBar2.Name = "panelToolBar2";
			this.panelToolBar2.ShowToolTips = true;
			this.panelToolBar2.Size = new Size(230, 28);
			this.panelToolBar2.TabIndex = 17;
			this.panelToolBar2.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar2ButtonClick);
			// 
			// panelGroup
			// 
			this.panelGroup.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.panelGroup.BackColor = SystemColors.Control;
			this.panelGroup.Controls.Add(this.groupStep);
			this.panelGroup.Controls.Add(this.groupDimensions);
			this.panelGroup.Controls.Add(this.groupStepScale);
			this.panelGroup.Controls.Add(this.groupStepRotation);
			this.panelGroup.Location = new Point(0, 54);
			this.panelGroup.Name = "panelGroup";
			this.panelGroup.Size = new Size(230, 616);
			this.panelGroup.TabIndex = 18;
			this.panelGroup.Visible = false;
			// 
			// groupStep
			// 
			this.groupStep.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.groupStep.Controls.Add(this.radio01mm);
			this.groupStep.Controls.Add(this.radio1mm);
			this.groupStep.Controls.Add(this.radio1cm);
			this.groupStep.Controls.Add(this.radio10cm);
			this.groupStep.Controls.Add(this.radio1m);
			this.groupStep.FlatStyle = FlatStyle.System;
			this.groupStep.Location = new Point(5, 0);
			this.groupStep.Name = "groupStep";
			this.groupStep.Size = new Size(218, 130);
			this.groupStep.TabIndex = 10;
			this.groupStep.TabStop = false;
			this.groupStep.Text = "Step size of movement";
			// 
			// radio01mm
			// 
			this.radio01mm.FlatStyle = FlatStyle.System;
			this.radio01mm.Location = new Point(20, 100);
			this.radio01mm.Name = "radio01mm";
			this.radio01mm.Size = new Size(150, 24);
			this.radio01mm.TabIndex = 14;
			this.radio01mm.Text = "0.1 mm";
			this.radio01mm.CheckedChanged += new EventHandler(this.radio01mmCheckedChanged);
			// 
			// radio1mm
			// 
			this.radio1mm.FlatStyle = FlatStyle.System;
			this.radio1mm.Location = new Point(20, 80);
			this.radio1mm.Name = "radio1mm";
			this.radio1mm.Size = new Size(150, 24);
			this.radio1mm.TabIndex = 13;
			this.radio1mm.Text = "1 mm";
			this.radio1mm.CheckedChanged += new EventHandler(this.radio1mmCheckedChanged);
			// 
			// radio1cm
			// 
			this.radio1cm.FlatStyle = FlatStyle.System;
			this.radio1cm.Location = new Point(20, 60);
			this.radio1cm.Name = "radio1cm";
			this.radio1cm.Size = new Size(150, 24);
			this.radio1cm.TabIndex = 12;
			this.radio1cm.Text = "1 cm";
			this.radio1cm.CheckedChanged += new EventHandler(this.radio1cmCheckedChanged);
			// 
			// radio10cm
			// 
			this.radio10cm.Checked = true;
			this.radio10cm.FlatStyle = FlatStyle.System;
			this.radio10cm.Location = new Point(20, 40);
			this.radio10cm.Name = "radio10cm";
			this.radio10cm.Size = new Size(150, 24);
			this.radio10cm.TabIndex = 11;
			this.radio10cm.TabStop = true;
			this.radio10cm.Text = "10 cm";
			this.radio10cm.CheckedChanged += new EventHandler(this.radio10cmCheckedChanged);
			// 
			// radio1m
			// 
			this.radio1m.FlatStyle = FlatStyle.System;
			this.radio1m.Location = new Point(20, 20);
			this.radio1m.Name = "radio1m";
			this.radio1m.Size = new Size(150, 24);
			this.radio1m.TabIndex = 10;
			this.radio1m.Text = "1 m";
			this.radio1m.CheckedChanged += new EventHandler(this.radio1mCheckedChanged);
			// 
			// groupDimensions
			// 
			this.groupDimensions.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.groupDimensions.Controls.Add(this.lblDimensionZ);
			this.groupDimensions.Controls.Add(this.lblDimensionY);
			this.groupDimensions.Controls.Add(this.lblDimensionX);
			this.groupDimensions.FlatStyle = FlatStyle.System;
			this.groupDimensions.Location = new Point(5, 110);
			this.groupDimensions.Name = "groupDimensions";
			this.groupDimensions.Size = new Size(218, 80);
			this.groupDimensions.TabIndex = 14;
			this.groupDimensions.TabStop = false;
			this.groupDimensions.Text = "Dimensions of model";
			this.groupDimensions.Visible = false;
			// 
			// lblDimensionZ
			// 
			this.lblDimensionZ.Location = new Point(20, 56);
			this.lblDimensionZ.Name = "lblDimensionZ";
			this.lblDimensionZ.Size = new Size(160, 16);
			this.lblDimensionZ.TabIndex = 12;
			this.lblDimensionZ.Text = "Z: 1";
			// 
			// lblDimensionY
			// 
			this.lblDimensionY.Location = new Point(20, 37);
			this.lblDimensionY.Name = "lblDimensionY";
			this.lblDimensionY.Size = new Size(160, 16);
			this.lblDimensionY.TabIndex = 11;
			this.lblDimensionY.Text = "Y: 1";
			// 
			// lblDimensionX
			// 
			this.lblDimensionX.Location = new Point(20, 18);
			this.lblDimensionX.Name = "lblDimensionX";
			this.lblDimensionX.Size = new Size(160, 16);
			this.lblDimensionX.TabIndex = 10;
			this.lblDimensionX.Text = "X: 1";
			// 
			// groupStepScale
			// 
			this.groupStepScale.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.groupStepScale.Controls.Add(this.radioScale0001);
			this.groupStepScale.Controls.Add(this.radioScale001);
			this.groupStepScale.Controls.Add(this.radioScale01);
			this.groupStepScale.Controls.Add(this.radioScale1);
			this.groupStepScale.FlatStyle = FlatStyle.System;
			this.groupStepScale.Location = new Point(5, 0);
			this.groupStepScale.Name = "groupStepScale";
			this.groupStepScale.Size = new Size(218, 110);
			this.groupStepScale.TabIndex = 13;
			this.groupStepScale.TabStop = false;
			this.groupStepScale.Text = "Step size of scaling";
			this.groupStepScale.Visible = false;
			// 
			// radioScale0001
			// 
			this.radioScale0001.FlatStyle = FlatStyle.System;
			this.radioScale0001.Location = new Point(20, 80);
			this.radioScale0001.Name = "radioScale0001";
			this.radioScale0001.Size = new Size(150, 24);
			this.radioScale0001.TabIndex = 13;
			this.radioScale0001.Text = "0.001";
			this.radioScale0001.CheckedChanged += new EventHandler(this.radioScale0001CheckedChanged);
			// 
			// radioScale001
			// 
			this.radioScale001.FlatStyle = FlatStyle.System;
			this.radioScale001.Location = new Point(20, 60);
			this.radioScale001.Name = "radioScale001";
			this.radioScale001.Size = new Size(150, 24);
			this.radioScale001.TabIndex = 12;
			this.radioScale001.Text = "0.01";
			this.radioScale001.CheckedChanged += new EventHandler(this.radioScale001CheckedChanged);
			// 
			// radioScale01
			// 
			this.radioScale01.Checked = true;
			this.radioScale01.FlatStyle = FlatStyle.System;
			this.radioScale01.Location = new Point(20, 40);
			this.radioScale01.Name = "radioScale01";
			this.radioScale01.Size = new Size(150, 24);
			this.radioScale01.TabIndex = 11;
			this.radioScale01.TabStop = true;
			this.radioScale01.Text = "0.1";
			this.radioScale01.CheckedChanged += new EventHandler(this.radioScale01CheckedChanged);
			// 
			// radioScale1
			// 
			this.radioScale1.FlatStyle = FlatStyle.System;
			this.radioScale1.Location = new Point(20, 20);
			this.radioScale1.Name = "radioScale1";
			this.radioScale1.Size = new Size(150, 24);
			this.radioScale1.TabIndex = 10;
			this.radioScale1.Text = "1";
			this.radioScale1.CheckedChanged += new EventHandler(this.radioScale1CheckedChanged);
			// 
			// groupStepRotation
			// 
			this.groupStepRotation.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.groupStepRotation.Controls.Add(this.radioRotStep90);
			this.groupStepRotation.Controls.Add(this.radioRotStep45);
			this.groupStepRotation.Controls.Add(this.radioRotStep5);
			this.groupStepRotation.Controls.Add(this.radioRotStep1);
			this.groupStepRotation.FlatStyle = FlatStyle.System;
			this.groupStepRotation.Location = new Point(5, 0);
			this.groupStepRotation.Name = "groupStepRotation";
			this.groupStepRotation.Size = new Size(218, 110);
			this.groupStepRotation.TabIndex = 12;
			this.groupStepRotation.TabStop = false;
			this.groupStepRotation.Text = "Step size of rotation";
			this.groupStepRotation.Visible = false;
			// 
			// radioRotStep90
			// 
			this.radioRotStep90.FlatStyle = FlatStyle.System;
			this.radioRotStep90.Location = new Point(20, 80);
			this.radioRotStep90.Name = "radioRotStep90";
			this.radioRotStep90.Size = new Size(150, 24);
			this.radioRotStep90.TabIndex = 13;
			this.radioRotStep90.Text = "1 degree";
			this.radioRotStep90.CheckedChanged += new EventHandler(this.radioRotStep90CheckedChanged);
			// 
			// radioRotStep45
			// 
			this.radioRotStep45.FlatStyle = FlatStyle.System;
			this.radioRotStep45.Location = new Point(20, 60);
			this.radioRotStep45.Name = "radioRotStep45";
			this.radioRotStep45.Size = new Size(150, 24);
			this.radioRotStep45.TabIndex = 12;
			this.radioRotStep45.TabStop = true;
			this.radioRotStep45.Text = "5 degrees";
			this.radioRotStep45.CheckedChanged += new EventHandler(this.radioRotStep45CheckedChanged);
			// 
			// radioRotStep5
			// 
			this.radioRotStep5.Checked = true;
			this.radioRotStep5.FlatStyle = FlatStyle.System;
			this.radioRotStep5.Location = new Point(20, 40);
			this.radioRotStep5.Name = "radioRotStep5";
			this.radioRotStep5.Size = new Size(150, 24);
			this.radioRotStep5.TabIndex = 11;
			this.radioRotStep5.Text = "45 degrees";
			this.radioRotStep5.CheckedChanged += new EventHandler(this.radioRotStep5CheckedChanged);
			// 
			// radioRotStep1
			// 
			this.radioRotStep1.FlatStyle = FlatStyle.System;
			this.radioRotStep1.Location = new Point(20, 20);
			this.radioRotStep1.Name = "radioRotStep1";
			this.radioRotStep1.Size = new Size(150, 24);
			this.radioRotStep1.TabIndex = 10;
			this.radioRotStep1.Text = "90 degrees";
			this.radioRotStep1.CheckedChanged += new EventHandler(this.radioRotStep1CheckedChanged);
			// 
			// tbbModeMovement
			// 
			this.tbbModeMovement.Style = ToolBarButtonStyle.ToggleButton;
			// 
			// tbbModeRotate
			// 
			this.tbbModeRotate.Style = ToolBarButtonStyle.ToggleButton;
			// 
			// tbbModeScale
			// 
			this.tbbModeScale.Style = ToolBarButtonStyle.ToggleButton;
			// 
			// tbbSep2
			// 
			this.tbbSep2.Style = ToolBarButtonStyle.Separator;
			// 
			// tbbReset
			// 
			this.tbbReset.Style = ToolBarButtonStyle.PushButton;
			// 
			// tbbSep3
			// 
			this.tbbSep3.Style = ToolBarButtonStyle.Separator;
			// 
			// tbbDropDown
			// 
			this.tbbDropDown.Style = ToolBarButtonStyle.PushButton;
			// 
			// tbbUndo
			// 
			this.tbbUndo.Style = ToolBarButtonStyle.PushButton;
			// 
			// tbbRedo
			// 
			this.tbbRedo.Style = ToolBarButtonStyle.PushButton;
			// 
			// TbbSep1
			// 
			this.TbbSep1.Style = ToolBarButtonStyle.Separator;
			// 
			// btnAddModel
			// 
			this.btnAddModel.BackColor = Color.Gray;
			this.btnAddModel.Flat = false;
			this.btnAddModel.FlatStyle = FlatStyle.Flat;
			this.btnAddModel.HelpKeyword = null;
			this.btnAddModel.Location = new Point(240, 40);
			this.btnAddModel.Name = "btnAddModel";
			this.btnAddModel.Size = new Size(40, 40);
			this.btnAddModel.TabIndex = 14;
			this.btnAddModel.Click += new EventHandler(this.btnAddModelClick);
			// 
			// CheckGrid
			// 
			this.CheckGrid.BackColor = Color.Gray;
			this.CheckGrid.Checked = true;
			this.CheckGrid.CheckState = CheckState.Checked;
			this.CheckGrid.FlatStyle = FlatStyle.System;
			this.CheckGrid.ForeColor = Color.White;
			this.CheckGrid.Location = new Point(240, 10);
			this.CheckGrid.Name = "CheckGrid";
			this.CheckGrid.Size = new Size(95, 20);
			this.CheckGrid.TabIndex = 12;
			this.CheckGrid.Text = "Grid 2x2x2m";
			this.CheckGrid.CheckedChanged += new EventHandler(this.checkGridCheckedChanged);
			// 
			// groupModelEditorPanel
			// 
			this.Controls.Add(this.btnAddModel);
			this.Controls.Add(this.CheckGrid);
			this.Controls.Add(this.PanelControls);
			this.Controls.Add(this.ViewportPanel);
			this.Controls.Add(this.ViewportPanelPreview);
			this.Location = new Point(0, 0);
			this.Dock = DockStyle.Fill;
			this.Name = "groupModelEditorPanel";
			this.Size = new Size(944, 547);
			this.PanelControls.ResumeLayout(false);
			this.panelGroup.ResumeLayout(false);
			this.groupStep.ResumeLayout(false);
			this.groupDimensions.ResumeLayout(false);
			this.groupStepScale.ResumeLayout(false);
			this.groupStepRotation.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Creates the character sprite hidden, places it at (0, -1, -2), turns it 180 degrees
		/// about Y, starts its Conjure animation at speed 1 and adds it to PanelWorld. PanelWorld
		/// must already exist from Init3DEnvironment.
		/// </summary>
		private void InitBaltie()
		{
			this.baltie = new Baltie.Baltie();
			this.baltie.Visible = false;
			this.baltie.Sprite.SetPosition(0, -1f, -2f);
			this.baltie.Sprite.RotateDgr(0, 180f, 0);
			this.baltie.Sprite.Animation = baltie.Sprite.GetAnimationIndex("Conjure");
			this.baltie.Sprite.AnimationSpeed = 1f;

			PanelWorld.Add(baltie.Sprite);
		}

		/// <summary>
		/// Prepares editor state after the controls exist. Init3DEnvironment runs before InitBaltie
		/// because InitBaltie adds to PanelWorld, and groupMode is created before its ImageIndex is
		/// copied to tbbReset. NewModel runs last because it depends on everything set here.
		/// </summary>
		private void Init()
		{
			// Initializes all local fields
			this.EditedModel = null;
			this.AimedSprite = null;
			this.MouseMoved = false;
			this.IsAnimated = false;
			this.ModelChanged = false;
			this.ModelFileName = string.Empty;
			this.cmdManager = new CommandManager();
			this.DecoratorGridBox = new SpriteGridBox("GridBox");
			this.DecoratorGridBoxAxisX = new XLineSpriteDecorator("GridBoxAxisX");
			this.DecoratorGridBoxAxisY = new XLineSpriteDecorator("GridBoxAxisY");
			this.DecoratorGridBoxAxisZ = new XLineSpriteDecorator("GridBoxAxisZ");
			this.Axes = new AxesSprite("Axes");
			this.Init3DEnvironment();

			// Initializes all local fields
			this.isNew = true;
			this.isHold = false;
			// The step fields are set directly because the designer checks radio10cm, radioScale01
			// and radioRotStep5 before attaching their CheckedChanged handlers. Those handlers
			// therefore never run for the defaults, and these values must match them.
			this.stepSizeMov = CamDistanceMin;
			this.stepSizeOr = 5f;
			this.stepSizeScale = CamDistanceMin;
			this.groupMode = new MoveMode(this);

			this.InitBaltie();

			// Load images
			this.btnAddModel.Image = new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.AddModel.png"));
			// The menu extender draws from the icon service's shared image list, so the add-model
			// strip is registered in that list before its index is looked up for the context menu.
			IMenuIconService iconService = (IMenuIconService)XServiceManager.Services.GetService(typeof(IMenuIconService));
			this.PanelMenuExtender.ImageList = iconService.Icons.ImageList;
			iconService.Icons.AddImageStrip(
				new String[] {"Model.Add"},
				new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.AddModelMenuIcon.png")));
			this.PanelMenuExtender.SetImageIndex(this.miAddModelContext, iconService.Icons.GetImageIndex("Model.Add"));
			this.PanelMenuExtender.SetImageIndex(this.miModelRemove, iconService.Icons.GetImageIndex("Edit.Delete"));

			// Images are added in button order, so each ImageIndex below is the position of its
			// Add: 0 new, 1 open, 2 save, 3 save as, 4 delete all.
			this.ImgListToolBar.Images.Clear();
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("File.New"));
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("File.Open"));
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("File.Save"));
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("File.SaveAs"));
			this.ImgListToolBar.Images.Add(iconService.Icons.GetBitmap("Edit.DeleteAll"));

			this.tbbNewModel.ImageIndex = 0;
			this.TbbOpenModel.ImageIndex = 1;
			this.TbbSaveModel.ImageIndex = 2;
			this.TbbSaveAsModel.ImageIndex = 3;
			this.TbbDeleteModel.ImageIndex = 4;

			// The second toolbar uses the same scheme: 0 undo, 1 redo, 2 to 4 the three modes, 5
			// to 7 the three reset images, 8 drop down. tbbReset takes its index from the current
			// mode instead of a fixed one.
			this.imgListToolBar2.Images.Clear();
			this.imgListToolBar2.Images.Add(iconService.Icons.GetBitmap("Edit.Undo"));
			this.imgListToolBar2.Images.Add(iconService.Icons.GetBitmap("Edit.Redo"));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.MovementMode.png")));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.RotateMode.png")));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.ScaleMode.png")));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.ResetMovement.png")));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.ResetRotate.png")));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.ResetScale.png")));
			this.imgListToolBar2.Images.Add(new Bitmap(
				typeof(ModelEditorForm).Assembly.GetManifestResourceStream(
				"MELMEREN.ModelEditor.Images.DropDown.png")));
			this.tbbUndo.ImageIndex = 0;
			this.tbbRedo.ImageIndex = 1;
			this.tbbModeMovement.ImageIndex = 2;
			this.tbbModeRotate.ImageIndex = 3;
			this.tbbModeScale.ImageIndex = 4;
			this.tbbReset.ImageIndex = this.groupMode.ImageIndex;
			this.tbbDropDown.ImageIndex = 8;

			// Show the panel in parent window
			this.Show();
			// Of course, we need a new model
			this.NewModel();
		}
		#endregion

		#endregion

		#region Dimensions
		/// <summary>
		/// Shows the aimed sprite's extent in metres as bounding-volume size times its uniform
		/// scale, formatted for the UI culture. For example, a size of 2 x 1 x 0.5 at scale 1.5
		/// shows X: 3 m, Y: 1.5 m, Z: 0.75 m. With no aimed sprite the labels keep only their axis
		/// letters.
		/// </summary>
		private void ShowDimensions()
		{
			if(AimedSprite != null)
			{
				AimedSprite.InvalidateBoundingVolume();
				this.lblDimensionX.Text = "X: " + (AimedSprite.BoundingVolume.Size.X * AimedSprite.ScaleXYZ).
					ToString(LocalizationManager.CurrentUICulture) +
					" m";
				this.lblDimensionY.Text = "Y: " + (AimedSprite.BoundingVolume.Size.Y * AimedSprite.ScaleXYZ).
					ToString(LocalizationManager.CurrentUICulture) +
					" m";
				this.lblDimensionZ.Text = "Z: " + (AimedSprite.BoundingVolume.Size.Z * AimedSprite.ScaleXYZ).
					ToString(LocalizationManager.CurrentUICulture) +
					" m";
			}
			else
			{
				this.lblDimensionX.Text = "X:";
				this.lblDimensionY.Text = "Y:";
				this.lblDimensionZ.Text = "Z:";
			}
		}
		#endregion

		#region Preview
		/// <summary>
		/// Moves the hover highlight. It does nothing when the sprite is already aimed; otherwise
		/// it hides the old sprite's bounding box, shows the new one, refreshes the dimension
		/// labels in scale mode and puts the model resource name (empty for null) in the status
		/// bar.
		/// </summary>
		private void ShowAimedSpriteBoundingVolume(XSprite sprite)
		{
			if(sprite != this.AimedSprite)
			{
				if(AimedSprite != null)
				{
					this.AimedSprite.BoundingVolumeLineBox.Visible = false;
				}
				this.AimedSprite = sprite;
				if(AimedSprite != null)
				{
					this.AimedSprite.BoundingVolumeLineBox.Visible = true;
				}
				if(groupMode is ScaleMode)
				{
					this.ShowDimensions();
				}
				this.parentForm.StatusBarPanelSpriteName = (AimedSprite == null)?string.Empty:
					XModel.GetSpriteModel(this.AimedSprite).Resource.Name;
			}
		}

		#endregion

		#region Mouse operations
		/// <summary>
		/// Focuses the viewport on entry so keys such as Space reach xViewportPanelKeyUp, then aims
		/// whatever GetSpriteUnderCursor returns for (-1, -1).
		/// </summary>
		private void xViewportPanelMouseEnter(object sender, System.EventArgs e)
		{
			((XViewportPanel)sender).Focus();

			// While a newly added sprite is on hold, entering the viewport leaves the highlight on
			// it.
			if(!this.isHold)
				this.ShowAimedSpriteBoundingVolume(GetSpriteUnderCursor(-1, -1));
		}

		/// <summary>
		/// Clears the hover highlight when the cursor leaves, unless a newly added sprite is on
		/// hold.
		/// </summary>
		private void xViewportPanelMouseLeave(object sender, System.EventArgs e)
		{
			if(!this.isHold)
				this.ShowAimedSpriteBoundingVolume(null);
		}

		/// <summary>
		/// Starts a drag. It clears the hold and records the down point, from which all later
		/// deltas are measured. It captures the mouse so moves and the release still arrive outside
		/// the viewport, and it snapshots whatever the drag may change.
		/// </summary>
		private void xViewportPanelMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.isHold = false;
			MouseButtons mB = e.Button;
			this.MouseDownX = this.MouseX = e.X; this.MouseDownY = this.MouseY = e.Y;
			this.MouseMoved = false;
			((XViewportPanel)sender).Capture = true;
			if(mB == MouseButtons.Middle || mB == MouseButtons.Left)
			{
				// Saved for left and middle buttons because MouseMove rotates the camera relative
				// to these values.
				this.OrigCamYaw = this.CamYaw; this.OrigCamPitch = this.CamPitch;
			}
			// The hovered sprite becomes the selection. If it is null, left and right drags
			// control the camera instead of editing.
			this.SelectedSprite = this.AimedSprite;
			if(mB == MouseButtons.Left || mB == MouseButtons.Right)
			{
				if(this.SelectedSprite != null)
				{
					// MouseUp compares against this snapshot to decide whether to record a
					// command, and MoveMode and ScaleMode compute new values from it.
					this.origPos = this.SelectedSprite.Position;
					// Zeroed so RotateMode counts this drag's rotation from nothing.
					this.origOr = Microsoft.DirectX.Vector3.Empty;
					this.origWorldOrientation = this.SelectedSprite.WorldOrientation;
					this.origScaleXYZ = this.SelectedSprite.ScaleXYZ;
					// Ctrl at press time turns this drag into a clone operation; the drag handlers
					// perform it once the drag reaches a whole step.
					this.isCloning = this.parentForm.CtrlKey;
				}
			}
		}

		/// <summary>
		/// Clones the selected sprite and adds the copy through an undoable add command, then shows
		/// the original's bounding box again. isCloning is cleared so a drag yields only one clone.
		/// </summary>
		private void CreateClone()
		{
			// IMPORTANT TO REMOVE THE BOUNDING VOLUME VISUAL REPRESENTATION!!!
			SelectedSprite.BoundingVolumeLineBox.Visible = false;

			XSprite newSprite = this.SelectedSprite.Clone();
			AddRemoveModelCommand cmd = new AddRemoveModelCommand(this.cmdManager, this, newSprite, true, true);
			cmd.Execute();
			this.AdjustMaxCamDistance();

			this.SelectedSprite.BoundingVolumeLineBox.Visible = true;
			this.isCloning = false;
		}

		/// <summary>
		/// Converts the drag from the down point into whole 10-pixel steps, truncated toward zero.
		/// Down at x=100 and now at x=73 gives dX = 27/10 = 2; any move under 10 pixels gives 0.
		/// The first non-zero step creates the pending clone, and then the mode edits the selected
		/// sprite.
		/// </summary>
		private void SceneMouseMoveLeft(int x, int y)
		{
			int dX = (this.MouseDownX - x) / 10, dY = (this.MouseDownY - y) / 10;

			if(this.isCloning)
			{
				if(dX != 0 || dY != 0)
				{
					CreateClone();
				}
			}

			if(this.groupMode != null)
				this.groupMode.SceneOnMouseMoveLeft(x, y, dX, dY);
		}

		/// <summary>
		/// Uses the same 10-pixel steps as the left drag, but here a pending clone is created only
		/// once dY is non-zero.
		/// </summary>
		private void SceneMouseMoveRight(int x, int y)
		{
			int dY = (this.MouseDownY - y) / 10, dX = (this.MouseDownX - x) / 10;

			if(this.isCloning && dY != 0)
			{
				CreateClone();
			}

			if(this.groupMode != null)
				this.groupMode.SceneOnMouseMoveRight(x, y, dX, dY);
		}

		/// <summary>
		/// Handles every mouse move. It marks the mouse as moved once it leaves a 5-pixel dead zone
		/// and updates hover when no button is down. It then applies camera control (middle button,
		/// or left/right with Shift, Alt or nothing aimed) and sprite editing (left/right without
		/// Alt or Shift and with a selection).
		/// </summary>
		private void xViewportPanelMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MouseButtons mB = e.Button;
			// Pixel offsets from the down point, positive when the cursor moved left or up.
			int xD = this.MouseDownX - e.X, yD = this.MouseDownY - e.Y;

			if(Math.Abs(xD) > 5 || Math.Abs(yD) > 5) this.MouseMoved = true;

			if(mB == MouseButtons.None && !this.isHold)
				this.ShowAimedSpriteBoundingVolume(GetSpriteUnderCursor(e.X, e.Y));

			// Handle camera rotation, panning and zooming
			if(mB == MouseButtons.Middle || (
				(mB == MouseButtons.Left || mB == MouseButtons.Right) &&
				(this.parentForm.ShiftKey || this.parentForm.AltKey || AimedSprite == null)))
			{
				// Handle camera zooming
				if(this.parentForm.ShiftKey ||
					(mB == MouseButtons.Right && this.SelectedSprite == null))
				{
					// Zoom, chosen with Shift or a right drag with nothing selected. The distance
					// is multiplied by 1.1 or 1/1.1 raised to the vertical movement since the last
					// event, times CamDistanceMin. Moving down therefore enlarges the distance,
					// moving up shrinks it, and no vertical movement leaves it unchanged.
					this.CamDistance = this.CamDistance * (float)Math.Pow(
						(this.MouseY - e.Y < 0)?1.1f:1f / 1.1f,
						Math.Abs(this.MouseY - e.Y) * CamDistanceMin);
				}
				else
				{
					// Handle rotation
					this.CamYaw = (this.OrigCamYaw - xD + 360) % 360;
					// Yaw, set just above, wraps through 360: OrigCamYaw 10 with a 30-pixel drag
					// left (xD = 30) gives 340. Pitch follows the vertical drag and is clamped to
					// -90..90 degrees.
					this.CamPitch = this.OrigCamPitch - yD;
					if(this.CamPitch > 90f)
						this.CamPitch = 90f;
					if(this.CamPitch < - 90f)
						this.CamPitch = - 90f;

					// The camera pitch and yaw sprites take the angles; the axes pitch and yaw
					// sprites take the negated angles. The three axis markers are then placed at
					// their position sprites' world positions.
					this.CamPitchSprite.SetOrientationDgr(this.CamPitch, 0f, 0f);
					this.CamYawSprite.SetOrientationDgr(0f, this.CamYaw, 0f);
					this.AxesPitchSprite.SetOrientationDgr(-this.CamPitch, 0f, 0f);
					this.AxesYawSprite.SetOrientationDgr(0f, -this.CamYaw, 0f);
					Axes.SpriteX.WorldPosition = Axes.PosSpriteX.WorldPosition;
					Axes.SpriteY.WorldPosition = Axes.PosSpriteY.WorldPosition;
					Axes.SpriteZ.WorldPosition = Axes.PosSpriteZ.WorldPosition;
				}
			}

			// Handle movement transform
			if(!this.parentForm.AltKey && !this.parentForm.ShiftKey && this.SelectedSprite != null)
			{
				// A left drag goes to the mode's left handler, and a right drag to its right
				// handler below.
				if(mB == MouseButtons.Left)
					this.SceneMouseMoveLeft(e.X, e.Y);

				// Handle rotation
				if(mB == MouseButtons.Right)
					this.SceneMouseMoveRight(e.X, e.Y);
			}

			// Stored last so the next zoom step measures only the movement since this event.
			this.MouseX = e.X; this.MouseY = e.Y;
		}

		/// <summary>
		/// Ends a drag. If the current mode's property on the selected sprite differs from the
		/// mouse-down snapshot, one matching command is executed with the old value, so the whole
		/// drag becomes a single undo step. Only the current mode's property is compared.
		/// </summary>
		private void xViewportPanelMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(this.groupMode is MoveMode && this.SelectedSprite != null && this.SelectedSprite.Position != this.origPos)
			{
				MoveModelCommand cmd = new MoveModelCommand(this.cmdManager, this, this.SelectedSprite, this.origPos);
				cmd.Execute();
			}
			else
				if(this.groupMode is RotateMode && this.SelectedSprite != null && this.SelectedSprite.WorldOrientation != this.origWorldOrientation)
			{
				RotateModelCommand cmd = new RotateModelCommand(this.cmdManager, this, this.SelectedSprite, this.origWorldOrientation);
				cmd.Execute();
			}
			else
				if(this.groupMode is ScaleMode && this.SelectedSprite != null && this.SelectedSprite.ScaleXYZ != this.origScaleXYZ)
			{
				ScaleModelCommand cmd = new ScaleModelCommand(this.cmdManager, this, this.SelectedSprite, this.origScaleXYZ);
				cmd.Execute();
			}
			((XViewportPanel)sender).Capture = false;
			MouseButtons mB = e.Button;
			if(mB == MouseButtons.Left || mB == MouseButtons.Right)
			{
				// On release, the selection follows the hovered sprite.
				this.SelectedSprite = this.AimedSprite;
				// A right click that never left the dead zone opens the context menu slightly up
				// and left of the cursor, with Remove enabled only when something is selected.
				if(mB == MouseButtons.Right && !this.MouseMoved)
				{
					this.miModelRemove.Enabled = !(SelectedSprite == null);
					this.PanelContextMenu.Show((Control)sender, new System.Drawing.Point(e.X - 10, e.Y - 20));
				}
			}
			// A middle click, or a Shift+left click, without movement calls SetNewCameraTarget for
			// the release point.
			if(mB == MouseButtons.Middle || (mB == MouseButtons.Left && this.parentForm.ShiftKey))
				if(!this.MouseMoved)
					this.SetNewCameraTarget(sender, e);

			if(mB == MouseButtons.Left || mB == MouseButtons.Right)
				if(this.AimedSprite != null)
					this.AdjustMaxCamDistance();

			// Releasing any button also ends the hold on a newly added sprite.
			if(this.isHold)
				this.isHold = false;
		}

		/// <summary>
		/// Hides the base handler with new but calls it first, so the base key handling still runs;
		/// Space then drops the selected sprite. The designer subscribes this method rather than
		/// the base one.
		/// </summary>
		internal new void xViewportPanelKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			base.xViewportPanelKeyUp(sender, e);
			switch(e.KeyCode)
			{
				case Keys.Space:
					DropDownSelectedSprite();
					break;
			}
		}

		/// <summary>
		/// Drops the selected sprite straight down. A ray is cast along -Y from the bottom of its
		/// world bounds at its X/Z against terrain in the group, with the sprite itself passed to
		/// the test. The sprite is placed so its bounds bottom rests on the hit, or at Y = -1 when
		/// nothing is hit. For example, position Y 3 with a bounds bottom of 2.5 keeps an offset of
		/// 0.5, so a hit at Y 1 puts it at 1.5.
		/// </summary>
		private void DropDownSelectedSprite()
		{
			if(this.SelectedSprite == null)
				return;
			Microsoft.DirectX.Vector3 iPos = this.SelectedSprite.WorldPosition;
			Microsoft.DirectX.Vector3 iPosL = this.SelectedSprite.Position;
			XRay ray = new XRay(
				new Microsoft.DirectX.Vector3(iPos.X, this.SelectedSprite.WorldBoundingVolume.Minimum.Y, iPos.Z), XSpaceUtility.AxisMinusY);
			XSpriteRayIntersectionInfo info;
			Microsoft.DirectX.Vector3
				difference = iPos - this.SelectedSprite.WorldBoundingVolume.Minimum;
			if(this.ModelSprite.WorldRayIntersect(ray, out info, XSpriteRayIntersectFlags.Terrain, this.SelectedSprite))
				this.SelectedSprite.WorldPosition = new Microsoft.DirectX.Vector3(
					iPos.X, info.WorldPosition.Y + difference.Y, iPos.Z);
			else
				this.SelectedSprite.WorldPosition = new Microsoft.DirectX.Vector3(
					iPos.X, -1 + difference.Y, iPos.Z);

			// Compared in local space because the move command takes the local Position. A sprite
			// that already rests there records nothing.
			if(this.SelectedSprite.Position != iPosL)
			{
				MoveModelCommand cmd = new MoveModelCommand(this.cmdManager, this, this.SelectedSprite, iPosL);
				cmd.Execute();
			}
		}
		#endregion
		
		#region Save
		/// <summary>
		/// Save the scene that is being edited.
		/// </summary>
		private void SaveScene()
		{
			try
			{
				// Adds the .sgpg extension unless present (compared lowercased with the UI
				// culture), saves the scene and its preview, then writes the companion config file
				// named "<name>.sgpg.sgpmcfg" in the same folder.
				string fileName = ModelFileName;
				if(Path.GetExtension(fileName).ToLower(LocalizationManager.CurrentUICulture) != ".sgpg")
					fileName += ".sgpg";

				// Save the scene
				EditedScene.Save(fileName);
				// Save preview
				SavePreview();

				// Save model config file
				fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".sgpg.sgpmcfg");
				// Existing config entries are loaded first, so the save replaces only the Conjure
				// entry and keeps the others.
				XModelConfigs configs = XSceneModel.CreateConfigs();
				if(File.Exists(fileName))
					configs.Load(fileName);
				XModelConfig cfg = configs["MELMEREN.Baltie.Baltie.Conjure"];
				// Yes rebuilds the Conjure entry aligned to the model's north-bottom point. No
				// only resets an existing named entry to the default; an entry whose Name is null
				// leaves the file untouched.
				if(MessageBox.Show(
						this,
						LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.JustifyModelText"),
						LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.JustifyModelCaption"),
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					cfg = Baltie.Baltie.ConjureDefaultConfig;
					Microsoft.DirectX.Vector3 modelSize = ModelSprite.BoundingVolume.Size;
					cfg.AlignPoint = XRelativePoint.North | XRelativePoint.Bottom;
					// The X offset is half the difference between model width and cube width,
					// wrapped into [0, cube width) with Floor. Width 5 and cube 2 give 1.5 -
					// floor(0.75)*2 = 1.5; width 1 and cube 2 give -0.5 - floor(-0.25)*2 = 1.5.
					double distance = (modelSize.X - BaltieSpace.DefaultCubeSize.X) / 2d;
					cfg.Position = new Microsoft.DirectX.Vector3(
						(float)(distance - Math.Floor(distance / BaltieSpace.DefaultCubeSize.X) * BaltieSpace.DefaultCubeSize.X), 0, 0f);
					cfg.Rotation = Microsoft.DirectX.Vector3.Empty;
					cfg.Scale = XSpaceUtility.Scale1;
					configs["MELMEREN.Baltie.Baltie.Conjure"] = cfg;
					configs.Save(fileName);
				}
				else
					if(cfg.Name != null)
				{
					cfg = Baltie.Baltie.ConjureDefaultConfig;
					configs["MELMEREN.Baltie.Baltie.Conjure"] = cfg;
					configs.Save(fileName);
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
				// Thread abort and interrupt exceptions are rethrown so they keep propagating. Any
				// other exception is shown in the handled-exception dialog, and the save stops at
				// that point.
				throw;
			}
			catch(System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch(XThreadAbortException)
			{
				throw;
			}
			catch(Exception ex)
			{
				HandledExceptionForm.ShowHandledException(ex);
			}
		}

		/// <summary>
		/// Save the model or scene as a whole with the specified filename.
		/// </summary>
		/// <param name="saveTextures">Bool indicating to save textures also.</param>
		protected override void SaveModel(bool saveTextures)
		{
			// No file is written here; the call only reports the function as unavailable through
			// the notifier service.
			IDemoUnavailableFunctionNotifierService demoNotifier = (IDemoUnavailableFunctionNotifierService)
				XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
			demoNotifier.ReportUnavailableFunction();
		}
		#endregion

		#region InvalidateData
		/// <summary>
		/// Clear the statusbar panels.
		/// </summary>
		public void DrawStatusBarPanels()
		{
			// Blanks the faces, vertices and sprite-name panels of the parent form's status bar.
			this.parentForm.StatusBarPanelFacesText = string.Empty;
			this.parentForm.StatusBarPanelVerticesText = string.Empty;
			// Spritename
			this.parentForm.StatusBarPanelSpriteName = string.Empty;
		}
		#endregion

		#region Reset environment, restore environment
		/// <remarks>
		/// Reset the environment of the group model editor.
		/// </remarks>
		protected override void ResetEnvironment()
		{
			// Detaches the current scene and model sprites from the world and forgets the edited
			// model, then returns every control to the empty-scene state. NewModel relies on this
			// running before a new scene is attached.
			if(EditedScene != null && EditedScene.RootSprite != null)
				EditedScene.RootSprite.Remove();
			if(ModelSprite != null)
			{
				ModelSprite.Remove();
				ModelSprite = null;
			}
			if(this.AimedSprite != null)
			{
				this.AimedSprite = null;
			}
			if(EditedModel != null)
				EditedModel = null;

			// Default conjure configuration
			this.modelCFG = MELMEREN.Baltie.Baltie.ConjureDefaultConfig;

			// Set parentwindow title to only the modeleditor version
			this.parentForm.Text = this.parentForm.TitleTemplate;

			// Hide the groupcontrols
			this.groupStep.Visible = false;
			this.groupStepRotation.Visible = false;
			this.groupStepScale.Visible = false;
			this.groupDimensions.Visible = false;

			// Disable the save-button and dimensions of controls
			foreach(ToolBarButton tbb in PanelToolBar.Buttons)
			{
				// On PanelToolBar only New, Open and Save As stay enabled, and toggle buttons are
				// released.
				if(tbb != this.tbbNewModel && tbb != this.TbbOpenModel && tbb != this.TbbSaveAsModel)
					tbb.Enabled = false;
				if(tbb.Style == ToolBarButtonStyle.ToggleButton)
					tbb.Pushed = false;
			}
			foreach(ToolBarButton tbb in panelToolBar2.Buttons)
			{
				// None of the exempted buttons are on panelToolBar2, so every button there, undo
				// and redo included, is disabled. SetEnvironment and cmdManager_CommandChanged
				// enable them again.
				if(tbb != this.tbbNewModel && tbb != this.TbbOpenModel && tbb != this.TbbSaveAsModel)
					tbb.Enabled = false;
				if(tbb.Style == ToolBarButtonStyle.ToggleButton)
					tbb.Pushed = false;
			}
			// Resetmode is moving
			this.groupMode = new MoveMode(this);
			// Back to move mode, with the reset button's image taken from the new mode.
			this.tbbReset.ImageIndex = this.groupMode.ImageIndex;
			// Disable menus
			this.miModelRemove.Enabled = false;
			this.miAddModelContext.Enabled = false;
			// A new scene or model is structured linear, without animations
			this.IsAnimated = false;
			// Set a bool indicating if the model has changed
			this.ModelChanged = false;
			// Disable the possibility to save the current model
			this.canBeSaved = false;
		}
		#endregion

		#region Localization
		/// <remarks>
		/// Localize texts in the Model- and Modelgroup-controls
		/// </remarks>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			// Re-reads every visible text from LocalizationManager after the base class has
			// localized its own parts. tbbReset gets the movement wording whatever mode is
			// current.
			base.OnLocalizationChanged (e);

			// Localize buttons, menuitems
			tbbReset.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ResetMovement");
			// Edit window title
			this.parentForm.Text = this.parentForm.TitleTemplate;
			// CheckControls
			this.CheckGrid.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.CheckGrid");
			// Buttons
			this.miModelRemove.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.miModelRemove");
			this.miAddModelContext.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.miModelAdd");
			// Groupboxes
			this.groupStep.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.groupStep");
			this.groupStepRotation.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.groupStepRotation");
			this.radioRotStep90.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.radioRotStep90");
			this.radioRotStep45.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.radioRotStep45");
			this.radioRotStep5.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.radioRotStep5");
			this.radioRotStep1.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.radioRotStep1");
			this.groupStepScale.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.groupStepScale");
			this.groupDimensions.Text = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.groupDimensions");

			// Buttons
			this.btnAddModel.ToolTip = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.miModelAdd");
			// ToolBarButtons
			this.tbbNewModel.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.NewModel");
			this.TbbOpenModel.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.OpenModel");
			this.TbbSaveModel.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.SaveModel");
			this.TbbSaveAsModel.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.SaveAsModel");
			this.TbbDeleteModel.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.DeleteModel");

			this.tbbUndo.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.Undo");
			this.tbbRedo.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.Redo");
			this.tbbModeMovement.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ModeMovement");
			this.tbbModeRotate.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ModeRotate");
			this.tbbModeScale.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ModeScale");
			this.tbbReset.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ResetMovement");
			this.tbbDropDown.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.DropDown");
		}
		#endregion

		#region Set environment
		/// <remarks>
		/// Set the environment in the model editor to support the model behaviour of the user.
		/// </remarks>
		protected override void 
			SetEnvironment()
		{
			// Prepares the UI for the scene just created or opened: title with the file name,
			// camera limits and reset, toolbars, a fresh command manager and the movement
			// controls. ModelSprite must be set, because Save As is enabled from its child count.
			this.parentForm.Text = this.parentForm.TitleTemplate + " - " + ModelFileName;
			this.AdjustMaxCamDistance();
			this.ResetCameras();

			if(EditedModel != null)
			{
				// Save and Delete are enabled only for a writable model. With EditedModel null, as
				// after NewModel, they stay as ResetEnvironment left them.
				if(!EditedModel.IsReadOnly)
				{
					this.TbbDeleteModel.Enabled = true;
					this.TbbSaveModel.Enabled = true;
				}

				foreach(ToolBarButton tbb in PanelToolBar.Buttons)
				{
					if(tbb.Style == ToolBarButtonStyle.ToggleButton)
						tbb.Enabled = true;
				}
				foreach(ToolBarButton tbb in panelToolBar2.Buttons)
				{
					if(tbb.Style == ToolBarButtonStyle.ToggleButton)
						tbb.Enabled = true;
				}
				this.tbbReset.Enabled = true;
				this.tbbDropDown.Enabled = true;
				this.tbbModeMovement.Pushed = true;
			}

			/// Create a new commandmanager and connect an event handler
			if(	this.cmdManager != null)
			{
				// The old manager is unhooked and disposed before it is replaced, so its events
				// stop updating these buttons.
				this.cmdManager.CommandChanged -= new EventHandler(this.cmdManager_CommandChanged);
				this.cmdManager.Dispose();
			}
			this.cmdManager = new CommandManager();
			this.cmdManager.CommandChanged += new EventHandler(this.cmdManager_CommandChanged);

			// Set bool indicating the scene can be saved as a different object if content is not empty
			this.TbbSaveAsModel.Enabled = (this.ModelSprite.Sprites.Count > 0);

			// Enable ModelMenu and the miAddModel in the ViewportPanel context menu
			this.miAddModelContext.Enabled = true;

			// Make groupcontrols visible
			this.panelGroup.Visible = true;
			this.groupStep.Visible = true;
			// Checking radio1m sets stepSizeMov to 1 through its handler, or leaves it at 1 if the
			// radio was already checked.
			this.radio1m.Checked = true;
			this.miModelRemove.Enabled = true;
		}
		#endregion

		#region Can be saved?
		/// <remarks>
		/// Return a boolean indicating that a model should be saved or not, depending on the Resource-name.
		/// </remarks>
		private bool CanBeSaved(string modelName)
		{
			// Decides whether Save and Delete should be enabled. The result is false with no
			// edited model, an empty group or a read-only model. Otherwise it is true when the
			// group does not contain the model named by the given file name. A true result sets
			// canBeSaved, and from then on any non-empty group returns true, even a read-only one,
			// until ResetEnvironment clears the flag.
			bool ret = false;
			if(this.EditedModel == null || this.ModelSprite.Sprites.Count == 0 || this.EditedModel.IsReadOnly)
				ret = false;
			else
			{
				try
				{
					ret = !XModel.SpriteContainsModel(
						this.ModelSprite, Path.GetFileName(modelName));
				}
				catch(System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch(System.Threading.ThreadInterruptedException)
				{
					throw;
				}
				catch(XThreadAbortException)
				{
					throw;
				}
				catch(Exception exception)
				{
					// A lookup that throws is reported and treated as not savable.
					HandledExceptionForm.ShowHandledException(exception);
					ret = false;
				}
			}
			if(ret)
				canBeSaved = true;
			if(canBeSaved && this.ModelSprite.Sprites.Count > 0)
				ret = true;
			return ret;
		}
		#endregion

		#region Set step by model dimensions
		/// <remarks>
		/// Set the step for movement by the boundingvolume size
		/// </remarks>
		private void SetStepByModelDimensions()
		{
			// Picks the movement step from the selected sprite's bounding radius. The radius is
			// tested against 1, CamDistanceMin, 0.01 and 0.001 in that order, and the radio of the
			// first threshold it reaches is checked, else the 0.1 mm one; a radius of 2.5 selects
			// 1 m. Each Checked change runs that radio's handler, which sets stepSizeMov.
			float radius = this.SelectedSprite.BoundingVolume.Radius;
			if(radius >= 1f)
				this.radio1m.Checked = true;
			else
				if(radius >= CamDistanceMin)
				this.radio10cm.Checked = true;
			else
				if(radius >= 0.01f)
				this.radio1cm.Checked = true;
			else
				if(radius >= 0.001f)
				this.radio1mm.Checked = true;
			else
				this.radio01mm.Checked = true;
		}
		#endregion

		#region Add model
		/// <remarks>
		/// Add a new model or transfer focus to an existing one (forward or backward in listview)
		/// Calls CanBeSaved()
		/// </remarks>
		internal void AddModel(XSprite sprite, bool creating, bool addAsClone)
		{
			/// Add or transfer
			SelectedSprite = sprite;
			/// Show that this is the aimed sprite
			this.ShowAimedSpriteBoundingVolume(sprite);

			/// Add only, PLUS!!, add config
			this.ModelSprite.Add(sprite);
			/// Adjust maximum camera distance
			AdjustMaxCamDistance();
			/// Move camera to watch at the object, if its new
			if(creating && !addAsClone)
				this.Camera.Position = new Microsoft.DirectX.Vector3(0, 0, -sprite.BoundingVolume.Radius * 2f);

			/// Enable save, saveAs and delete
			TbbDeleteModel.Enabled =
				CanBeSaved(ModelFileName);
			// Save follows Delete, and both follow CanBeSaved for the current file name. Save As,
			// reset and drop become available because the group now holds a sprite.
			TbbSaveModel.Enabled =
				TbbDeleteModel.Enabled;
			this.TbbSaveAsModel.Enabled = true;
			this.tbbReset.Enabled = true;
			this.tbbDropDown.Enabled = true;
			/// Enable two toolbars totally
			foreach(ToolBarButton tbb in PanelToolBar.Buttons)
			{
				if(tbb.Style == ToolBarButtonStyle.ToggleButton)
					tbb.Enabled = true;
			}
			foreach(ToolBarButton tbb in panelToolBar2.Buttons)
			{
				if(tbb.Style == ToolBarButtonStyle.ToggleButton)
					tbb.Enabled = true;
			}

			// A newly created sprite is put on hold in move mode. Only the step box is shown, and
			// toggles are released before movement is pushed again below. Clones keep the current
			// step, while fresh models get one sized from their radius.
			if(creating)
			{
				// Sprite should be moveable, because it is new!
				this.isHold = true;
				
				// Set movemode on
				this.groupStep.Visible = true;
				this.groupStepRotation.Visible = false;
				this.groupStepScale.Visible = false;
				this.groupDimensions.Visible = false;
				/// Press move toolgroup buttons
				foreach(ToolBarButton tbb in PanelToolBar.Buttons)
				{
					if(tbb.Style == ToolBarButtonStyle.ToggleButton)
						tbb.Pushed = false;
				}
				foreach(ToolBarButton tbb in panelToolBar2.Buttons)
				{
					if(tbb.Style == ToolBarButtonStyle.ToggleButton)
						tbb.Pushed = false;
				}
				this.groupMode = new MoveMode(this);
				this.tbbReset.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ResetMovement");
				this.tbbReset.ImageIndex = this.groupMode.ImageIndex;
				if(!addAsClone)
					this.SetStepByModelDimensions();

				// To move the model out of the hold
				if(!XKeyboardUtility.IsKeyPressed(Keys.ControlKey))
				{
					// Without Ctrl the cursor jumps to the viewport centre, which becomes the drag
					// origin; with Ctrl the current cursor position is used, converted to viewport
					// coordinates.
					Cursor.Position = this.ViewportPanel.PointToScreen(
						new Point(ViewportPanel.ClientSize.Width / 2, ViewportPanel.ClientSize.Height / 2));
					MouseDownX = this.ViewportPanel.ClientSize.Width / 2;
					MouseDownY = this.ViewportPanel.ClientSize.Height / 2;
				}
				else
				{
					Point localPos = Cursor.Position;
					localPos = this.ViewportPanel.PointToClient(localPos);

					MouseDownY = localPos.Y;
					MouseDownX = localPos.X;
				}

				// AimedSprite is the added sprite after the call above, which either switched to
				// it or already held it. Its position becomes the start for the next MouseUp
				// comparison.
				origPos = this.AimedSprite.Position;
			}

			// Move mode always
			this.tbbModeMovement.Pushed = true;
			/// Notify that the model has been changed
			ModelChanged = true;
		}
		#endregion

		#region viewerViewerDeactived
		/// <summary>
		/// Event handler for active model changes in model viewer
		/// </summary>
		protected override void viewerViewerDeactived(object sender, System.EventArgs e)
		{
			// Animation timer is started again, because the scene containing the
			// model is visible again.
			this.PanelWorld.Timer.Start();
			this.PanelWorldPreview.Timer.Start();

			// Runs when the model viewer closes. The world timers stopped when the viewer opened
			// are restarted. If a model was picked, it is either opened as the edited scene
			// (isNew) or turned into a fresh sprite and added through an undoable add command.
			if(Viewer.SelectedModel != null)
			{
				if(this.isNew)
					this.OpenModel();
				else
					if(Viewer.SelectedModel != null)
				{
					this.Cursor = Cursors.WaitCursor;
					try
					{
						XModel.ClearPool();
						Viewer.SelectedModel.Invalidate();
						Viewer.SelectedModel.InvalidatePreviewImage();
						SelectedSprite = Viewer.SelectedModel.CreateSprite();
						if(SelectedSprite != null && ModelSprite != null)
						{
							AddRemoveModelCommand cmd = 
								new AddRemoveModelCommand(this.cmdManager, this, SelectedSprite, true, false);
							cmd.Execute();
						}
					}
					finally
					{
						// Restored in finally, so an exception while loading still returns the
						// normal cursor.
						this.Cursor = Cursors.Arrow;
					}
				}
			}
		}
		#endregion

		#region Checkboxes
		private void checkGridCheckedChanged(object sender, System.EventArgs e)
		{
			// GridBoxSprite may be absent, in which case the check box has no effect.
			if(GridBoxSprite != null)
				GridBoxSprite.Visible = CheckGrid.Checked;
		}
		#endregion

		#region New, Add, Remove and Delete model
		/// <remarks>
		/// Create a new scene or model, including resetting the environment
		/// </remarks>
		private void NewModel()
		{
			// Starts an empty scene. ResetEnvironment detaches the old one and the model pool is
			// cleared. A new XScene's root sprite then becomes the group, the selection and the
			// aimed sprite at once, named with the localized Untitled text plus .sgpg.
			this.ResetEnvironment();
			XModel.ClearPool();
			EditedModel = null;
			EditedScene = new XScene();
			ModelSprite = SelectedSprite = AimedSprite = EditedScene.RootSprite;
			ModelFileName = LocalizationManager.GetString("MELMEREN.ModelEditor.ModelEditorForm.Untitled") + ".sgpg";

			this.IsAnimated = false;

			// Added to the world before SetEnvironment, which reads the group's child count.
			PanelWorld.Add(ModelSprite);
			SetEnvironment();
		}

		/// <remarks>
		/// Remove the current sprite from the rootsprite
		/// Call CanBeSaved()
		/// </remarks>
		internal void RemoveModel(XSprite sprite)
		{
			// A null sprite does nothing. Otherwise the sprite is detached from its parent and the
			// camera limits and Save/Delete are refreshed.
			if(sprite != null)
			{
				sprite.Remove();
				/// Adjust maximum camera distance
				AdjustMaxCamDistance();
				/// Enable save-button
				this.TbbDeleteModel.Enabled =
					CanBeSaved(ModelFileName);
				this.TbbSaveModel.Enabled =
					this.TbbDeleteModel.Enabled;

				// When the group becomes empty, every button on both toolbars except New and Open
				// is disabled and toggles are released; Save As, reset and drop are switched off
				// as well.
				if(ModelSprite.Sprites.Count == 0)
				{
					foreach(ToolBarButton tbb in PanelToolBar.Buttons)
					{
						if(tbb != this.tbbNewModel && tbb != this.TbbOpenModel)
							tbb.Enabled = false;
						if(tbb.Style == ToolBarButtonStyle.ToggleButton)
							tbb.Pushed = false;

						this.TbbSaveAsModel.Enabled = this.tbbReset.Enabled =
							this.tbbDropDown.Enabled = false;
					}
					foreach(ToolBarButton tbb in panelToolBar2.Buttons)
					{
						if(tbb != this.tbbNewModel && tbb != this.TbbOpenModel)
							tbb.Enabled = false;
						if(tbb.Style == ToolBarButtonStyle.ToggleButton)
							tbb.Pushed = false;

						this.TbbSaveAsModel.Enabled = this.tbbReset.Enabled =
							this.tbbDropDown.Enabled = false;
					}
				}
			}
		}
		#endregion

		#region Delete button, Send commands

		private void miModelRemoveClick(object sender, System.EventArgs e)
		{
			// Removal also goes through AddRemoveModelCommand, with the add flag false, so it can
			// be undone. It acts on SelectedSprite, which MouseUp set before showing this menu.
			AddRemoveModelCommand cmd = new AddRemoveModelCommand(this.cmdManager, this, SelectedSprite, false, false);
			cmd.Execute();
		}

		private void miAddModelContextClick(object sender, System.EventArgs e)
		{
			// World timers stop while the viewer is open and restart in viewerViewerDeactived.
			// isNew false makes that handler add the picked model instead of opening it.
			PanelWorld.Timer.Stop();
			this.PanelWorldPreview.Timer.Stop();

			this.isNew = false;
			Viewer.ActivateViewer(this.parentForm);
		}

		#endregion

		#region Step value movement
		/// <summary>
		/// Each movement radio sets stepSizeMov in metres only when it becomes checked, ignoring
		/// the unchecked event of the radio it replaced; radio10cm uses CamDistanceMin.
		/// </summary>
		private void radio1mCheckedChanged(object sender, System.EventArgs e)
		{
			if(radio1m.Checked)
			{
				this.stepSizeMov = 1f;
			}
		}

		private void radio10cmCheckedChanged(object sender, System.EventArgs e)
		{
			if(radio10cm.Checked)
			{
				this.stepSizeMov = CamDistanceMin;
			}
		}

		private void radio1cmCheckedChanged(object sender, System.EventArgs e)
		{
			if(radio1cm.Checked)
			{
				this.stepSizeMov = 0.01f;
			}
		}

		private void radio1mmCheckedChanged(object sender, System.EventArgs e)
		{
			if(radio1mm.Checked)
			{
				this.stepSizeMov = 0.001f;
			}
		}

		private void radio01mmCheckedChanged(object sender, System.EventArgs e)
		{
			if(radio01mm.Checked)
			{
				this.stepSizeMov = 0.0001f;
			}
		}
		#endregion

		#region Save and Save As
		private void FileSaveClick()
		{
			// Notify that this is a enhanced feature
			IDemoUnavailableFunctionNotifierService demoNotifier = (IDemoUnavailableFunctionNotifierService)
				(XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)]);
			// The toolbar Save only reports the function as unavailable.
			demoNotifier.ReportUnavailableFunction();
		}
		#endregion

		#region Delete
		internal void DeleteModel()
		{
			// Are you sure?
			DialogResult dR;
			// Asks for confirmation, defaulting to No, then deletes the model file and separately
			// offers to delete its preview image and its config file. Each step has its own try,
			// so a failure is reported and the next step still runs.
			dR = MessageBox.Show(
				this,
				LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.DeleteModelText"),
				LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.DeleteModelCaption"),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Exclamation,
				MessageBoxDefaultButton.Button2);
			if(dR == DialogResult.Yes)
			{
				try
				{
					if(File.Exists(this.ModelFileName))
						File.Delete(this.ModelFileName);
				}
				catch(System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch(System.Threading.ThreadInterruptedException)
				{
					throw;
				}
				catch(XThreadAbortException)
				{
					throw;
				}
				catch(Exception ex)
				{
					HandledExceptionForm.ShowHandledException(ex);
				}
				// Try to delete previewbitmap
				string buffer = ModelFileName + ".preview.png";

				try
				{
					if(File.Exists(buffer))
					{
						Image bitmap = Image.FromFile(buffer);
						using(ImageDialogForm pImgDialog = new ImageDialogForm())
						{
							pImgDialog.SetDialog(LocalizationManager.
								GetString("MELMEREN.ModelEditor.GroupModelEditor.PreviewFound"),
								LocalizationManager.
								GetString("MELMEREN.ModelEditor.ModelEditorForm.DeletePreview"),
								(Bitmap)bitmap);
							dR = pImgDialog.ShowDialog(this);
							// Disposed before File.Delete, because an Image loaded with
							// Image.FromFile keeps its file locked until it is disposed.
							bitmap.Dispose();
							if(dR == DialogResult.Yes)
								File.Delete(buffer);
						}
					}
				}
				catch(System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch(System.Threading.ThreadInterruptedException)
				{
					throw;
				}
				catch(XThreadAbortException)
				{
					throw;
				}
				catch(Exception ex)
				{
					HandledExceptionForm.ShowHandledException(ex);
				}

				// Try to delete modelconfig
				try
				{
					// The config path is the model file name with .sgpmcfg appended, in the same
					// folder.
					buffer = Path.Combine(Path.GetDirectoryName(this.ModelFileName),
						Path.GetFileName(this.ModelFileName) + ".sgpmcfg");
					if(File.Exists(buffer))
					{
						dR = MessageBox.Show(this,
							LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ConfigFound"),
							LocalizationManager.GetString("MELMEREN.ModelEditor.ModelEditorForm.DeleteConfig"),
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Information,
							MessageBoxDefaultButton.Button2);
						if(dR == DialogResult.Yes)
							File.Delete(buffer);
					}
				}
				catch(System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch(System.Threading.ThreadInterruptedException)
				{
					throw;
				}
				catch(XThreadAbortException)
				{
					throw;
				}
				catch(Exception ex)
				{
					HandledExceptionForm.ShowHandledException(ex);
				}
				// A new empty model is started only once the user confirmed the deletion.
				XModel.ClearPool();
				this.NewModel();
			}
		}
		#endregion

		#region Context menu ToolBar
		/// <summary>
		/// Handles the file toolbar. Toggle buttons act as a radio group, then New, Open, Save,
		/// Save As or Delete runs.
		/// </summary>
		private void toolBarButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button.Style == ToolBarButtonStyle.ToggleButton)
			{
				foreach(ToolBarButton tbb in PanelToolBar.Buttons)
				{
					if(tbb.Style == ToolBarButtonStyle.ToggleButton)
						tbb.Pushed = (tbb == e.Button);
				}
			}
			if(e.Button == tbbNewModel)
				this.NewModel();
			if(e.Button == TbbOpenModel)
			{
				this.PanelWorld.Timer.Stop();
				this.PanelWorldPreview.Timer.Stop();

				this.isNew = true;
				// Open sets isNew, so the viewer's deactivation opens the choice. The XOR clears
				// the model-sprite and scene-model flags when AcceptAll has them set.
				Viewer.ActivateViewer(this.parentForm, XModelFilter.AcceptAll ^ (XModelFilter.AcceptModelSprite | XModelFilter.AcceptSceneModel));
			}
			if(e.Button == TbbSaveModel)
				this.FileSaveClick();
			if(e.Button == TbbSaveAsModel)
				this.SaveAsModel(true);
			if(e.Button == TbbDeleteModel)
				this.DeleteModel();
		}
		#endregion

		#region Context menu ToolBar group
		/// <summary>
		/// Handles the group toolbar: exclusive toggles, undo and redo, switching modes with their
		/// step box and reset wording, resetting the selected sprite, and dropping it.
		/// </summary>
		private void toolBar2ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if(e.Button.Style == ToolBarButtonStyle.ToggleButton)
			{
				foreach(ToolBarButton tbb in panelToolBar2.Buttons)
				{
					if(tbb.Style == ToolBarButtonStyle.ToggleButton)
						tbb.Pushed = (tbb == e.Button);
				}
			}
			if(e.Button == tbbUndo)
			{
				// Undo and redo both mark the model as changed.
				cmdManager.Undo();
				this.ModelChanged = true;
			}
			if(e.Button == tbbRedo)
			{
				cmdManager.Redo();
				ModelChanged = true;
			}
			// Change the movemode
			if(e.Button == tbbModeMovement)
			{
				this.groupStepRotation.Visible = false;
				this.groupStep.Visible = true;
				this.groupStepScale.Visible = false;
				this.groupDimensions.Visible = false;

				// Each mode switch creates a new mode object and shows only that mode's step box.
				this.groupMode = new MoveMode(this);
				this.tbbReset.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ResetMovement");
				this.tbbReset.ImageIndex = this.groupMode.ImageIndex;
			}

			if(e.Button == tbbModeRotate)
			{
				this.groupStep.Visible = false;
				this.groupStepRotation.Visible = true;
				this.groupStepScale.Visible = false;
				this.groupDimensions.Visible = false;

				this.groupMode = new RotateMode(this);
				this.tbbReset.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ResetOrientation");
				this.tbbReset.ImageIndex = this.groupMode.ImageIndex;
			}

			if(e.Button == tbbModeScale)
			{
				this.groupStep.Visible = false;
				this.groupStepRotation.Visible = false;
				this.groupStepScale.Visible = true;
				// Dimensions are refreshed before the box is shown, so it opens with current
				// values.
				this.ShowDimensions();
				this.groupDimensions.Visible = true;

				this.groupMode = new ScaleMode(this);
				this.tbbReset.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ResetScale");
				this.tbbReset.ImageIndex = this.groupMode.ImageIndex;
			}
			/// Reset
			if(e.Button == tbbReset && SelectedSprite != null)
			{
				// Reset snapshots the current value, applies the default (zero position, zero
				// orientation or scale 1) and records a command only if something changed.
				// Resetting an already reset sprite therefore adds no undo step.
				if(groupMode is MoveMode)
				{
					this.origPos = this.SelectedSprite.Position;
					SelectedSprite.Position = Microsoft.DirectX.Vector3.Empty;
					if(SelectedSprite.Position != this.origPos)
					{
						MoveModelCommand cmd = new MoveModelCommand(this.cmdManager, this, SelectedSprite, this.origPos);
						cmd.Execute();
					}
				}
				if(groupMode is RotateMode)
				{
					this.origWorldOrientation = SelectedSprite.WorldOrientation;
					SelectedSprite.SetOrientation(Microsoft.DirectX.Vector3.Empty);
					if(SelectedSprite.WorldOrientation != this.origWorldOrientation)
					{
						RotateModelCommand cmd = new RotateModelCommand(this.cmdManager, this, SelectedSprite, this.origWorldOrientation);
						cmd.Execute();
					}

				}
				if(groupMode is ScaleMode)
				{
					this.origScaleXYZ = SelectedSprite.ScaleXYZ;
					SelectedSprite.SetScale(1f);
					if(SelectedSprite.ScaleXYZ != this.origScaleXYZ)
					{
						ScaleModelCommand cmd = new ScaleModelCommand(this.cmdManager, this, SelectedSprite, this.origScaleXYZ);
						cmd.Execute();
					}
				}
				this.ModelChanged = true;
			}
			// Drop
			if(e.Button == tbbDropDown)
				DropDownSelectedSprite();
		}

		#region Step value rotation
		/// <summary>
		/// Each rotation radio sets stepSizeOr in degrees only when it becomes checked.
		/// </summary>
		private void radioRotStep90CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioRotStep90.Checked)
			{
				this.stepSizeOr = 90f;
			}
		}

		private void radioRotStep45CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioRotStep45.Checked)
			{
				this.stepSizeOr = 45f;
			}
		}

		private void radioRotStep5CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioRotStep5.Checked)
			{
				this.stepSizeOr = 5f;
			}
		}

		private void radioRotStep1CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioRotStep1.Checked)
			{
				this.stepSizeOr = 1f;
			}
		}
		#endregion

		#region Step value scale
		/// <summary>
		/// Scale steps work the same way; radioScale01 uses CamDistanceMin.
		/// </summary>
		private void radioScale1CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioScale1.Checked)
			{
				this.stepSizeScale = 1f;
			}
		}

		private void radioScale01CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioScale01.Checked)
			{
				this.stepSizeScale = CamDistanceMin;
			}
		}

		private void radioScale001CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioScale001.Checked)
			{
				this.stepSizeScale = 0.01f;
			}
		}

		private void radioScale0001CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioScale0001.Checked)
			{
				this.stepSizeScale = 0.001f;
			}
		}
		#endregion

		#region Move-ToolGroup mode
		/// <summary>
		/// Base for the mode strategies. It holds the owning panel, and as nested classes the modes
		/// can read its private snapshots and step sizes and write the selected sprite.
		/// </summary>
		private abstract class AbstractGroupMode : IGroupMode
		{
			/// <remarks>
			/// The panelcontrol that this mode is above.
			/// </remarks>
			protected GroupModelEditorPanel panel;
			/// <summary>
			/// Base class constructor
			/// </summary>
			protected AbstractGroupMode(GroupModelEditorPanel panel)
			{
				this.panel = panel;
			}
			public abstract int ImageIndex{get;}
			public abstract void SceneOnMouseMoveLeft(int x, int y, int dx, int dy);
			public abstract void SceneOnMouseMoveRight(int x, int y, int dx, int dy);
			public GroupModelEditorPanel Panel{get{return this.panel;}}
		}

		private sealed class MoveMode : AbstractGroupMode
		{
			public MoveMode(GroupModelEditorPanel panel) : base(panel)
			{}
			/// <summary>
			/// Index into imgListToolBar2 that tbbReset shows while this mode is active.
			/// </summary>
			public override int ImageIndex{get{return 6;}}
			public override void SceneOnMouseMoveLeft(int x, int y, int dX, int dY)
			{
				if(this.panel.SelectedSprite != null)
				{
					// Moves in the horizontal plane from the position at mouse down, not
					// incrementally, and keeps the current Y. The camera yaw quadrant decides how
					// screen deltas map to X and Z. For example, yaw 0, step 1 and a 20-pixel drag
					// left (dX = 2) set X to start X - 2.
					Microsoft.DirectX.Vector3 newPosition = this.panel.SelectedSprite.Position,
						startPosition = this.panel.origPos;
					/// To look up/down  right correct now
					if(panel.CamYaw < 45f || panel.CamYaw >= 315f)
					{
						newPosition.X = startPosition.X - dX * panel.stepSizeMov;
						newPosition.Z = startPosition.Z + dY * panel.stepSizeMov;
					}
					if(panel.CamYaw >= 45f && panel.CamYaw < 135f)
					{
						newPosition.X = startPosition.X + dY * panel.stepSizeMov;
						newPosition.Z = startPosition.Z + dX * panel.stepSizeMov;
					}
					if(panel.CamYaw >= 135f && panel.CamYaw < 225f)
					{
						newPosition.X = startPosition.X + dX * panel.stepSizeMov;
						newPosition.Z = startPosition.Z - dY * panel.stepSizeMov;
					}
					if(panel.CamYaw >= 225f && panel.CamYaw < 315f)
					{
						newPosition.X = startPosition.X - dY * panel.stepSizeMov;
						newPosition.Z = startPosition.Z - dX * panel.stepSizeMov;
					}
					this.panel.SelectedSprite.Position = newPosition;
					// Adjust maximum camera distance
					this.panel.AdjustMaxCamDistance();
					/// Notify that the model has been changed
					this.panel.ModelChanged = true;
					// Setting MouseMoved keeps MouseUp from treating the drag as a click.
					this.panel.MouseMoved = true;
				}
			}

			public override void SceneOnMouseMoveRight(int x, int y, int dX, int dY)
			{
				if(this.panel.AimedSprite != null && this.panel.SelectedSprite != null)
				{
					// Only the height changes: Y is start Y plus dY steps, so an upward drag
					// raises it. X and Z are copied from the aimed sprite, which matches the
					// selection made at mouse down.
					Microsoft.DirectX.Vector3 newPosition = this.panel.AimedSprite.Position,
						startPosition = this.panel.origPos;
					newPosition.Y = startPosition.Y + dY * panel.stepSizeMov;
					this.panel.SelectedSprite.Position = newPosition;

					// Adjust maximum camera distance
					this.panel.AdjustMaxCamDistance();
					/// Notify that the model has been changed
					this.panel.ModelChanged = true;
					this.panel.MouseMoved = true;
				}
			}
		}
		#endregion

		#region Rotate-ToolGroup mode
		private sealed class RotateMode : AbstractGroupMode
		{
			public RotateMode(GroupModelEditorPanel panel) : base(panel)
			{}
			public override int ImageIndex{get{return 7;}}
			public override void SceneOnMouseMoveLeft(int x, int y, int dX, int dY)
			{
				if(this.panel.SelectedSprite != null)
				{
					// Tilts about X and Z by whole steps of stepSizeOr degrees, with the yaw
					// quadrant choosing which drag axis drives which angle. The target is measured
					// from mouse down, so origOr holds what was already applied and only the
					// difference is rotated: step 5 with dY going 1 then 2 rotates 5 and then
					// another 5.
					float rotX = 0f, rotZ = 0f;
					Microsoft.DirectX.Vector3 orOr = this.panel.origOr;
					/// To look up/down right correct now
					if(panel.CamYaw < 45f || panel.CamYaw >= 315f)
					{
						rotX = dY * panel.stepSizeOr - orOr.X;
						rotZ = dX * panel.stepSizeOr - orOr.Z;
					}
					if(panel.CamYaw >= 45f && panel.CamYaw < 135f)
					{
						rotX = dX * panel.stepSizeOr - orOr.X;
						rotZ = -1 * dY * panel.stepSizeOr - orOr.Z;
					}
					if(panel.CamYaw >= 135f && panel.CamYaw < 225f)
					{
						rotX = -1 * dY * panel.stepSizeOr - orOr.X;
						rotZ = -1 * dX * panel.stepSizeOr - orOr.Z;
					}
					if(panel.CamYaw >= 225f && panel.CamYaw < 315f)
					{
						rotX = -1 * dX * panel.stepSizeOr - orOr.X;
						rotZ = dY * panel.stepSizeOr - orOr.Z;
					}

					this.panel.SelectedSprite.RotateDgr(
						rotX, 0, rotZ);

					// Adjust maximum camera distance
					this.panel.AdjustMaxCamDistance();

					// Set origOr to new differences!
					orOr.X = orOr.X + rotX;
					orOr.Z = orOr.Z + rotZ;
					this.panel.origOr = orOr;

					/// Notify that the model has been changed
					this.panel.ModelChanged = true;
					this.panel.MouseMoved = true;
				}

			}

			public override void SceneOnMouseMoveRight(int x, int y, int dX, int dY)
			{
				if(this.panel.SelectedSprite != null)
				{
					Microsoft.DirectX.Vector3 orOr = this.panel.origOr;
					// A right drag turns about Y by dX steps, with the same applied-so-far
					// bookkeeping in origOr.Y.
					float rotY = dX * panel.stepSizeOr - orOr.Y;
					this.panel.SelectedSprite.RotateDgr(
						0, rotY, 0);

					// Adjust maximum camera distance
					this.panel.AdjustMaxCamDistance();

					// Set origOr to new differences!
					orOr.Y = orOr.Y + rotY;
					this.panel.origOr = orOr;

					/// Notify that the model has been changed
					this.panel.ModelChanged = true;
					this.panel.MouseMoved = true;
				}
			}
		}

		#endregion

		#region Scale-ToolGroup mode
		private sealed class ScaleMode : AbstractGroupMode
		{
			public ScaleMode(GroupModelEditorPanel panel) : base(panel)
			{}
			public override int ImageIndex{get{return 8;}}
			public override void SceneOnMouseMoveLeft(int x, int y, int dX, int dY)
			{
				if(this.panel.SelectedSprite != null)
				{
					// Scale is absolute from the mouse-down scale: scale 1, step 0.01 and a
					// 30-pixel upward drag (dY = 3) give 1.03. The value is applied only if at
					// least one scaled bounding-box side stays at 0.001 or more, so step 1 with dY
					// = -3 (scale -2) is not applied.
					float scale = this.panel.origScaleXYZ + dY * panel.stepSizeScale;
					float
						cScaleX = this.panel.SelectedSprite.BoundingVolume.Size.X * scale,
						cScaleY = this.panel.SelectedSprite.BoundingVolume.Size.Y * scale,
						cScaleZ = this.panel.SelectedSprite.BoundingVolume.Size.Z * scale;

					if(cScaleX >= 0.001f || cScaleY >= 0.001f || cScaleZ >= 0.001f)
						this.panel.SelectedSprite.ScaleXYZ = scale;

					// Adjust maximum camera distance
					this.panel.AdjustMaxCamDistance();
					// Show new dimensions
					this.panel.ShowDimensions();

					/// Notify that the model has been changed
					this.panel.ModelChanged = true;
					this.panel.MouseMoved = true;
				}


			}
			/// <summary>
			/// Right drags leave the sprite unchanged in scale mode.
			/// </summary>
			public override void SceneOnMouseMoveRight(int x, int y, int dx, int dy)
			{
			}
		}
		#endregion

		/// <summary>
		/// Contract the panel uses for the current mode: the reset button image, and handlers for
		/// left and right drags that receive the cursor position and the 10-pixel step counts.
		/// </summary>
		private interface IGroupMode
		{
			int ImageIndex{get;}
			void SceneOnMouseMoveLeft(int x, int y, int dx, int dy);
			void SceneOnMouseMoveRight(int x, int y, int dx, int dy);
		}
		#endregion

		#region Add button
		/// <summary>
		/// Same as the context menu's add entry: stops the world timers and opens the viewer for
		/// adding.
		/// </summary>
		private void btnAddModelClick(object sender, System.EventArgs e)
		{
			PanelWorld.Timer.Stop();
			this.PanelWorldPreview.Timer.Stop();

			this.isNew = false;
			Viewer.ActivateViewer(this.parentForm);
		}
		#endregion

		#region Command manager

		/// <summary>
		/// Mirrors the command manager on the Undo and Redo buttons. Each is enabled only when a
		/// command is available, and its tooltip then appends that command's Name.
		/// </summary>
		private void cmdManager_CommandChanged(object sender, EventArgs e)
		{
			// Enable or disable "Undo" tool button
			this.tbbUndo.Enabled = (this.cmdManager.UndoCommand != null);
			if(this.cmdManager.UndoCommand != null)
				this.tbbUndo.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.Undo") + " " + this.cmdManager.UndoCommand.Name;
			else
				this.tbbUndo.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.Undo");
			// Enable or disable "Redo" tool button
			this.tbbRedo.Enabled = (this.cmdManager.RedoCommand != null);
			if(this.cmdManager.RedoCommand != null)
				this.tbbRedo.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.Redo") + " " + this.cmdManager.RedoCommand.Name;
			else
				this.tbbRedo.ToolTipText = LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.Redo");
		}
		#endregion
	}
}
