/*
 * Hosts a 3D model editor view with three worlds. The main world holds the model, the grid box and
 * an orbit camera rig. An overlay world shows orientation axes in a corner viewport, and a preview
 * world renders thumbnails. Init3DEnvironment builds all of this and needs the axes, grid
 * decorators and viewport panels assigned first. Mouse wheel, click and key handlers move the rig,
 * with the camera distance held between a floor and a ceiling that AdjustMaxCamDistance derives
 * from the model's bounds. SavePreview and FinallySaveModel write a thumbnail next to the model
 * file and refresh the pooled model and the window title.
 */
#region Imports
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using MELMEREN.XUtility;
using MELMEREN.XSpace;
using MELMEREN.Windows.Forms;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Controls;
using MELMEREN.Localization;
#endregion

namespace MELMEREN.ModelEditor
{
	public partial class ModelEditorPanel : Panel, ILocalizationChangedSlot
	{
		#region Fields
		/// <summary>
		/// Hard limits that the CamDistance setter applies before the model-derived bounds;
		/// CamDistanceMin also serves as the axes camera's near plane and the initial
		/// minCamDistance.
		/// </summary>
		protected const float CamDistanceMin = .1f;
		protected const float CamDistanceMax = 700f;
		/// <summary>
		/// Its Text gets a trailing "*" from ModelChanged and is rewritten by FinallySaveModel, so
		/// it must be set before either runs.
		/// </summary>
		internal ModelEditorForm parentForm;
		//
		private MELMEREN.XSpace.XWorld panelWorld;
		private MELMEREN.XSpace.XWorld panelWorldPreview;
		private MELMEREN.XSpace.XWorld axesWorld;
		//
		private MELMEREN.XSpace.XCameraViewport viewport;
		private MELMEREN.XSpace.XCameraViewport viewportPreview;
		private MELMEREN.XSpace.XCameraViewport viewportAxes;
		//
		private MELMEREN.XSpace.XCamera camera;
		private MELMEREN.XSpace.XCamera cameraPreview;
		private MELMEREN.XSpace.XCamera cameraAxes;
		//
		private MELMEREN.XSpace.XDirectionalLight light;
		private MELMEREN.XSpace.XDirectionalLight lightPreview;
		//
		private MELMEREN.XSpace.XSprite modelSprite;
		private MELMEREN.XSpace.XSprite aimedSprite;
		private MELMEREN.XSpace.XSprite selectedSprite;
		private MELMEREN.XSpace.XSprite previewModelSprite;
		private MELMEREN.XSpace.XSprite gridBoxSprite;
		/// <summary>
		/// Orbit rig: camYawSprite sits in panelWorld, camPitchSprite is its child and the camera
		/// is the pitch sprite's child. Moving camYawSprite shifts the orbit centre, and rotating
		/// the two sprites swings the camera around it.
		/// </summary>
		private MELMEREN.XSpace.XSprite camPitchSprite;
		private MELMEREN.XSpace.XSprite camYawSprite;
		/// <summary>
		/// Parents of the overlay axes, given the negated camera angles by ResetCameras.
		/// </summary>
		private MELMEREN.XSpace.XSprite axesPitchSprite;
		private MELMEREN.XSpace.XSprite axesYawSprite;
		//
		private MELMEREN.XSpace.XScene editedScene;
		private MELMEREN.XSpace.XModel editedModel;
		private string modelFileName;
		//
		private bool mouseMoved;
		private bool isAnimated;
		private bool modelChanged;
		//
		private int mouseX;
		private int mouseY;
		private int mouseDownX;
		private int mouseDownY;
		//
		private float minCamDistance;
		private float maxCamDistance;
		private float camDistance;
		private float camPitch;
		private float camYaw;
		private float origCamPitch;
		private float origCamYaw;
		//
		private SpriteGridBox decoratorGridBox;
		private XLineSpriteDecorator decoratorGridBoxAxisX;
		private XLineSpriteDecorator decoratorGridBoxAxisY;
		private XLineSpriteDecorator decoratorGridBoxAxisZ;
		private AxesSprite axes;
		//
		private System.Windows.Forms.ToolTip panelToolTip;
		private XViewportInputPanel viewportPanel;
		private XViewportInputPanel viewportPanelPreview;
		private System.Windows.Forms.ContextMenu panelContextMenu;
		private MELMEREN.Windows.Forms.MenuExtender panelMenuExtender;
		private System.Windows.Forms.ImageList imgListToolBar;
		//
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar panelToolBar;
		private System.Windows.Forms.ToolBarButton tbbOpenModel;
		private System.Windows.Forms.ToolBarButton tbbImportModel;
		private System.Windows.Forms.ToolBarButton tbbSaveModel;
		private System.Windows.Forms.ToolBarButton tbbSaveAsModel;
		private System.Windows.Forms.ToolBarButton tbbDeleteModel;
		private System.Windows.Forms.ToolBarButton tbbSep1;
		private System.Windows.Forms.Panel panelControls;
		private MELMEREN.Windows.Forms.Splitter splitterControls;
		private System.Windows.Forms.CheckBox checkGrid;
		private MELMEREN.XSpace.XModelViewer viewer;
		protected MELMEREN.Windows.Forms.Splitter SplitterControls
		{
			get
			{
				return this.splitterControls;
			}
			set
			{
				this.splitterControls = value;
			}
		}
		protected CheckBox CheckGrid
		{
			get
			{
				return this.checkGrid;
			}
			set
			{
				this.checkGrid = value;
			}
		}
		#region Properties
		/// <summary>
		/// Assigning goes through LoadModel rather than storing the value, while reading returns
		/// EditedModel.
		/// </summary>
		public virtual XModel CurrentModel
		{
			get { return EditedModel; }
			set { LoadModel(value); }
		}
		protected XModel EditedModel
		{
			get { return editedModel; }
			set { editedModel = value; }
		}
		protected Panel PanelControls
		{
			get { return this.panelControls; }
			set { this.panelControls = value; }
		}
		protected MenuExtender PanelMenuExtender
		{
			get { return this.panelMenuExtender; }
			set { this.panelMenuExtender = value; }
		}
		protected ContextMenu PanelContextMenu
		{
			get { return this.panelContextMenu; }
			set { this.panelContextMenu = value; }
		}
		protected ToolBarButton TbbSep1
		{
			get { return this.tbbSep1; }
			set { this.tbbSep1 = value; }
		}
		protected ToolBarButton TbbDeleteModel
		{
			get { return this.tbbDeleteModel; }
			set { this.tbbDeleteModel = value; }
		}
		protected ToolBarButton TbbSaveModel
		{
			get { return this.tbbSaveModel; }
			set { this.tbbSaveModel = value; }
		}
		protected ToolBarButton TbbSaveAsModel
		{
			get { return this.tbbSaveAsModel; }
			set { this.tbbSaveAsModel = value; }
		}
		protected ToolBarButton TbbImportModel
		{
			get { return this.tbbImportModel; }
			set { this.tbbImportModel = value; }
		}
		protected ToolBarButton TbbOpenModel
		{
			get { return this.tbbOpenModel; }
			set { this.tbbOpenModel = value; }
		}
		internal string ModelFileName
		{
			get { return modelFileName; }
			set { modelFileName = value; }
		}
		protected XViewportInputPanel ViewportPanel
		{
			get { return viewportPanel; }
			set { viewportPanel = value; }
		}
		protected XViewportInputPanel ViewportPanelPreview
		{
			get { return viewportPanelPreview; }
			set { viewportPanelPreview = value; }
		}
		protected ImageList ImgListToolBar
		{
			get { return imgListToolBar; }
			set { imgListToolBar = value; }
		}
		protected XScene EditedScene
		{
			get { return editedScene; }
			set { editedScene = value; }
		}
		protected XSprite GridBoxSprite
		{
			get { return gridBoxSprite; }
			set { gridBoxSprite = value; }
		}
		protected XSprite AxesYawSprite
		{
			get { return axesYawSprite; }
			set { axesYawSprite = value; }
		}
		protected XSprite AxesPitchSprite
		{
			get { return axesPitchSprite; }
			set { axesPitchSprite = value; }
		}
		protected XSprite CamYawSprite
		{
			get { return camYawSprite; }
			set { camYawSprite = value; }
		}
		protected XSprite CamPitchSprite
		{
			get { return camPitchSprite; }
			set { camPitchSprite = value; }
		}
		protected XSprite SelectedSprite
		{
			get { return selectedSprite; }
			set { selectedSprite = value; }
		}
		protected XSprite ModelSprite
		{
			get { return modelSprite; }
			set { modelSprite = value; }
		}
		protected XSprite AimedSprite
		{
			get { return aimedSprite; }
			set { aimedSprite = value; }
		}
		/// <summary>
		/// A direct cast: a null aimedSprite yields null, and a sprite that does not implement
		/// IXSpriteWithMesh throws InvalidCastException.
		/// </summary>
		protected IXSpriteWithMesh AimedSpriteWithMesh
		{
			get { return (IXSpriteWithMesh)aimedSprite; }
		}
		protected bool IsAnimated
		{
			get { return isAnimated; }
			set { isAnimated = value; }
		}
		protected bool MouseMoved
		{
			get { return mouseMoved; }
			set { mouseMoved = value; }
		}
		/// <summary>
		/// Keeps at most one trailing "*" on the parent form's title, because the EndsWith checks
		/// make repeated sets idempotent. For example, "Editor - a.x" becomes "Editor - a.x*" on
		/// true and returns to "Editor - a.x" on false.
		/// </summary>
		protected bool ModelChanged
		{
			get { return modelChanged; }
			set
			{
				modelChanged = value;
				if (modelChanged && !parentForm.Text.EndsWith("*"))
					parentForm.Text = parentForm.Text + "*";
				if (!modelChanged && parentForm.Text.EndsWith("*"))
					parentForm.Text = parentForm.Text.Substring(0, parentForm.Text.Length - 1);
			}
		}
		protected XCamera Camera
		{
			get { return camera; }
			set { camera = value; }
		}
		protected float CamYaw
		{
			get { return camYaw; }
			set { camYaw = value; }
		}
		protected float CamPitch
		{
			get { return camPitch; }
			set { camPitch = value; }
		}
		protected float OrigCamYaw
		{
			get { return origCamYaw; }
			set { origCamYaw = value; }
		}
		protected float OrigCamPitch
		{
			get { return origCamPitch; }
			set { origCamPitch = value; }
		}
		protected float MaxCamDistance
		{
			get { return maxCamDistance; }
			set { maxCamDistance = value; }
		}
		protected float CamDistance
		{
			get { return camDistance; }
			set 
			{
				// Two-stage clamp: first to the constants, then, once a camera exists, to the
				// model bounds. Setting 1000 with maxCamDistance 5 gives 700 and then 5. Before
				// Init3DEnvironment only the constant clamp applies.
				camDistance = Math.Min(CamDistanceMax, Math.Max(CamDistanceMin, value));            
				if (camera != null)
				{
					if (camDistance > maxCamDistance) camDistance = maxCamDistance;
					if (camDistance < minCamDistance) camDistance = minCamDistance;
					camera.Position = new Vector3(0 ,0, - camDistance);
					AdjustMaxCamDistance();
				} 
			}
		}
		protected XCameraViewport Viewport
		{
			get { return viewport; }
		}
		protected XCameraViewport ViewportAxes
		{
			get { return viewportAxes; }
			set { viewportAxes = value; }
		}
		protected ToolBar PanelToolBar
		{
			get { return panelToolBar; }
			set { panelToolBar = value; }
		}
		protected XWorld PanelWorld
		{
			get { return panelWorld; }
		}
		protected XWorld PanelWorldPreview
		{
			get { return panelWorldPreview; }
		}
		protected int MouseX
		{
			get { return mouseX; }
			set { mouseX = value; }
		}
		protected int MouseY
		{
			get { return mouseY; }
			set { mouseY = value; }
		}
		protected int MouseDownX
		{
			get { return mouseDownX; }
			set { mouseDownX = value; }
		}
		protected int MouseDownY
		{
			get { return mouseDownY; }
			set { mouseDownY = value; }
		}
		protected IContainer Components
		{
			get { return components; }
			set { components = value; }
		}	
		protected SpriteGridBox DecoratorGridBox
		{
			get { return decoratorGridBox; }
			set { decoratorGridBox = value; }
		}
		protected XLineSpriteDecorator DecoratorGridBoxAxisX
		{
			get { return decoratorGridBoxAxisX; }
			set { decoratorGridBoxAxisX = value; }
		}
		protected XLineSpriteDecorator DecoratorGridBoxAxisY
		{
			get { return decoratorGridBoxAxisY; }
			set { decoratorGridBoxAxisY = value; }
		}
		protected XLineSpriteDecorator DecoratorGridBoxAxisZ
		{
			get { return decoratorGridBoxAxisZ; }
			set { decoratorGridBoxAxisZ = value; }
		}
		protected AxesSprite Axes
		{
			get { return axes; }
			set { axes = value; }
		}
		protected System.Windows.Forms.ToolTip PanelToolTip
		{
			get { return panelToolTip; }
			set { panelToolTip = value; }
		}
		internal bool CheckGridChecked
		{
			get { return checkGrid.Checked; }
			set { checkGrid.Checked = value; }
		}
		#endregion//Properties
		#endregion//Fields

		#region Construction and Destruction
		public ModelEditorPanel()
		{
		}

		#region Dispose
		/// <summary>
		/// Disposes the designer component container before the base panel releases its own
		/// resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion//Dispose
		#endregion//Construction and Destruction

		#region Methods
		/// <summary>
		/// Empty hooks; subclasses supply the behaviour.
		/// </summary>
		protected virtual void ResetEnvironment()
		{
		}
		protected virtual void SetEnvironment()
		{
		}
		/// <summary>
		/// Clears the model pool and invalidates the selected model and its preview image, so the
		/// CurrentModel assignment (which calls LoadModel) reads fresh data. Nothing happens with
		/// no selection.
		/// </summary>
		protected void OpenModel()
		{
			if (Viewer.SelectedModel != null)
			{                
				XModel.ClearPool();
				Viewer.SelectedModel.Invalidate();
				Viewer.SelectedModel.InvalidatePreviewImage();
				CurrentModel = Viewer.SelectedModel;
			}
		}
		/// <summary>
		/// Does nothing here; subclasses override it.
		/// </summary>
		protected virtual void SaveModel(
			bool saveTextures
			)
		{
		}           
		/// <summary>
		/// Ignores isGroup, reports the function through the notifier service fetched from
		/// XServiceManager and always returns false.
		/// </summary>
		protected bool SaveAsModel(bool isGroup)
		{
			IDemoUnavailableFunctionNotifierService demoService =
				(IDemoUnavailableFunctionNotifierService)
				XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
			demoService.ReportUnavailableFunction();
			return false;
		}

		/// <summary>
		/// Needs the rig and both cameras created by Init3DEnvironment. With maxCamDistance 5 this
		/// gives camDistance 4, a far plane of 15 and a near plane of 0.03, keeping the far/near
		/// ratio at 500.
		/// </summary>
		protected void ResetCameras()
		{
			camDistance = maxCamDistance * .8f;
			camera.Position = new Vector3(0 ,0, - camDistance);
			camera.ZFarPlane = maxCamDistance * 3;
			camera.ZNearPlane = camera.ZFarPlane / 500f;

			// Moving the yaw sprite back to the origin undoes any retargeting done by
			// SetNewCameraTarget.
			camYawSprite.WorldPosition = new Vector3(0, 0, 0);
			camYaw = -20;
			camYawSprite.SetOrientationDgr(0, camYaw, 0);
			camPitch = 3;
			camPitchSprite.SetOrientationDgr(camPitch, 0, 0);

			// The overlay axes receive the negated yaw and pitch; the axis sprites get their
			// positions back from the PosSprite counterparts.
			if (axesPitchSprite != null)
				axesPitchSprite.SetOrientationDgr(-camPitch, 0, 0);
			if (axesYawSprite != null)
				axesYawSprite.SetOrientationDgr(0, -camYaw, 0);
			if (axes != null)
			{
				axes.SpriteX.WorldPosition = axes.PosSpriteX.WorldPosition;
				axes.SpriteY.WorldPosition = axes.PosSpriteY.WorldPosition;
				axes.SpriteZ.WorldPosition = axes.PosSpriteZ.WorldPosition;
			}


			// The preview camera orbits a pivot pushed back 400 times camDistance and is oriented
			// by a fixed sequence of rotations whose order affects the result. With camDistance 4
			// the pivot is at -1600, the far plane at 3200 and the near plane at 0.008.
			cameraPreview.Position = new Vector3(0,0,0);
			cameraPreview.SetPivotLocalPosition(0, 0, - (camDistance * 400));
			cameraPreview.ResetOrientation();
			cameraPreview.RotateDgr(0, 40, 0);
			cameraPreview.RotateDgr(15, 0, 0);
			cameraPreview.RotateDgr(0, 0, -45);
			cameraPreview.RotateDgr(10, 0, 0);
			cameraPreview.ZFarPlane = camDistance * 800;
			cameraPreview.ZNearPlane = camDistance / 500f;
		}
		/// <summary>
		/// Starts or resumes XSpace before adding worlds, so the new worlds join a running system.
		/// </summary>
		protected void Init3DEnvironment()
		{
			if (!XSpace.XSpace.IsRunning)
				XSpace.XSpace.StartAll();
			if (XSpace.XSpace.IsPaused)		
				XSpace.XSpace.ResumeAll();

			// Three separate worlds keep the model scene, the overlay axes and the thumbnail scene
			// from rendering into each other's viewports; collision detection is off in all of
			// them.
			panelWorld = new XWorld();
			panelWorld.EnableCollisionDetection = false;
			XSpace.XSpace.Add(panelWorld);
			axesWorld = new XWorld();
			axesWorld.EnableCollisionDetection = false;
			XSpace.XSpace.Add(axesWorld);
			panelWorldPreview = new XWorld();
			panelWorldPreview.EnableCollisionDetection = false;
			XSpace.XSpace.Add(panelWorldPreview);

			viewport = viewportPanel.CreateViewport(panelWorld);
			// The resize hook keeps the overlay anchored to the bottom-left corner.
			viewportPanel.Resize += new EventHandler(viewportPanel_Resize);
			viewportAxes = viewportPanel.CreateOverlayViewport(axesWorld);
			viewportAxes.BackColor = Color.Transparent;
			viewportAxes.BoundsMode = XViewportBoundsMode.Absolute;
			// A 60 by 80 box at the bottom-left; with a viewport height of 400 it starts at y =
			// 320.
			viewportAxes.Bounds = new RectangleF(0, viewport.Height - 80, 60, 80);
			viewportPreview = viewportPanelPreview.CreateViewport(panelWorldPreview);

			// Axes hang under yaw and pitch sprites placed 400 units ahead of the orthographic
			// axes camera, which is why its far plane of 800 covers them.
			axes.SetScale(30f);
			axesPitchSprite = new XSprite();
			axesYawSprite = new XSprite();
			axesYawSprite.Add(axes);
			axesPitchSprite.Add(axesYawSprite);
			axesPitchSprite.SetPosition(0, 0, 400);

			cameraAxes = viewportAxes.Camera;
			cameraAxes.UsingOrthogonalProjection = true;
			cameraAxes.ZFarPlane = 800;
			cameraAxes.ZNearPlane = CamDistanceMin;
			cameraAxes.Add(axesPitchSprite);

			// The three axis sprites attach straight to the axes camera, outside the pitch/yaw
			// sprites, so those rotations do not move them.
			axes.SpriteX.SetScale(30f);
			axes.SpriteY.SetScale(30f);
			axes.SpriteZ.SetScale(30f);
			cameraAxes.Add(axes.SpriteX);
			cameraAxes.Add(axes.SpriteY);
			cameraAxes.Add(axes.SpriteZ);

			camYawSprite = new XSprite();
			panelWorld.Add(camYawSprite);
			camPitchSprite = new XSprite();
			camYawSprite.Add(camPitchSprite);
			// The camera's local position (0, 0, -camDistance), set in ResetCameras and on every
			// zoom, is its distance from the orbit centre.
			camera = viewport.Camera;
			minCamDistance = CamDistanceMin;
			maxCamDistance = 5f;
			camPitchSprite.Add(camera);

			cameraPreview = viewportPreview.Camera;
			cameraPreview.UsingOrthogonalProjection = true;
			// Must follow creation of the rig and cameraPreview, because ResetCameras dereferences
			// all of them.
			ResetCameras();

			light = new XDirectionalLight();
			// Parenting the light to the camera makes the model lit from the viewing direction.
			camera.Add(light);

			panelWorldPreview.AmbientLight = Color.FromArgb(255, 40, 40, 40);
			lightPreview = new XDirectionalLight();
			lightPreview.Direction = new Vector3(-.6f, -1f, .7f);
			lightPreview.DiffuseColor = Color.FromArgb(255, 180, 180, 180);
			lightPreview.SpecularColor = Color.FromArgb(255, 140, 140, 140);
			lightPreview.AmbientColor = Color.FromArgb(255, 100, 100, 100);
			panelWorldPreview.Add(lightPreview);


			Vector3[] p;
			Vector3[] px, py, pz;

			// Corners of a ±1 cube: indices 0 to 3 have y = 1 and indices 4 to 7 have y = -1.
			p = new Vector3[8];
			p[0] = new Vector3(- 1f, 1f, 1f);
			p[1] = new Vector3(- 1f, 1f, -1f);
			p[2] = new Vector3(1f, 1f, -1f);
			p[3] = new Vector3(1f, 1f, 1f);
			p[4] = new Vector3(- 1f, - 1f, 1f);
			p[5] = new Vector3(- 1f, - 1f, -1f);
			p[6] = new Vector3(1f, - 1f, -1f);
			p[7] = new Vector3(1f, - 1f, 1f);
			// Three edges leaving the corner (-1, -1, -1) along +X, +Y and +Z, drawn as separate
			// coloured lines.
			px = new Vector3[2];
			px[0] = new Vector3(- 1f, - 1f, -1f);
			px[1] = new Vector3(1f, - 1f, -1f);
			py = new Vector3[2];
			py[0] = new Vector3(- 1f, - 1f, -1f);
			py[1] = new Vector3(- 1f, 1f, -1f);
			pz = new Vector3[2];
			pz[0] = new Vector3(- 1f, - 1f, -1f);
			pz[1] = new Vector3(- 1f, - 1f, 1f);

			DecoratorGridBox.SetVertices(p, 20);
			DecoratorGridBoxAxisX.SetVertices(px);
			DecoratorGridBoxAxisY.SetVertices(py);
			DecoratorGridBoxAxisZ.SetVertices(pz);

			MELMEREN.XSpace.XMaterial material;
			// The box material is set black on every channel with zero specular sharpness.
			material = DecoratorGridBox.BoxMaterial;
			material.AmbientColor = material.DiffuseColor =
				material.EmissiveColor = material.SpecularColor = Color.Black;
			material.SpecularSharpness = 0;
			MELMEREN.XSpace.XMaterial materialx = new MELMEREN.XSpace.XMaterial();
			// FromArgb(r, g, b): the X edge is emissive blue, Y red and Z green.
			materialx.EmissiveColor = Color.FromArgb(0, 0, 255);
			DecoratorGridBoxAxisX.Material = materialx;
			MELMEREN.XSpace.XMaterial materialy = new MELMEREN.XSpace.XMaterial();
			materialy.EmissiveColor = Color.FromArgb(255, 0, 0);
			DecoratorGridBoxAxisY.Material = materialy;
			MELMEREN.XSpace.XMaterial materialz = new MELMEREN.XSpace.XMaterial();
			materialz.EmissiveColor = Color.FromArgb(0, 255, 0);
			DecoratorGridBoxAxisZ.Material = materialz;


			gridBoxSprite = new XSprite();
			gridBoxSprite.AddDecorator(decoratorGridBox);
			gridBoxSprite.AddDecorator(decoratorGridBoxAxisX);
			gridBoxSprite.AddDecorator(decoratorGridBoxAxisY);
			gridBoxSprite.AddDecorator(decoratorGridBoxAxisZ);
			// checkGrid is read only here, so later visibility changes must be applied to
			// gridBoxSprite separately.
			gridBoxSprite.Visible = checkGrid.Checked;
			panelWorld.Add(gridBoxSprite);

			panelWorld.Timer.Start();
		}
		/// <summary>
		/// Casts a ray from the click. On a model hit it moves the orbit centre to the hit point,
		/// warps the cursor to the viewport centre and sets mouseY to that height. On a miss or no
		/// model, the camera resets or nothing happens, respectively.
		/// </summary>
		internal void SetNewCameraTarget(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			XRay ray;
			XSpriteRayIntersectionInfo info;

			if (modelSprite == null)
				return ;

			ray = viewport.GetWorldRay(e.X, e.Y);
			if (modelSprite.WorldRayIntersect(ray, out info,
				XSpriteRayIntersectFlags.DetermineWorldIntersectPoints))
			{
				camYawSprite.WorldPosition = info.WorldPosition;
				Cursor.Position = viewportPanel.PointToScreen(new System.Drawing.Point(
					viewportPanel.ClientSize.Width / 2,
					viewportPanel.ClientSize.Height / 2));
				mouseY = viewportPanel.ClientSize.Height / 2;
			}
			else
			{
				ResetCameras();
			}
		}
		/// <summary>
		/// Takes the largest of the model's bounding radius and, per child, position length plus
		/// pivot length plus twice its radius, then triples it. For example, radius 2 and one child
		/// with lengths 1 and 0 and radius 1.5 give 4, then 12, a far plane of 36 and a near plane
		/// of 0.072. Results under 5 use 5. It needs the camera whenever modelSprite is set.
		/// </summary>
		protected void AdjustMaxCamDistance()
		{
			if (modelSprite == null)
				return;

			float maxdistance, distance;
			XAxisAlignedBox bounding;

			bounding = modelSprite.BoundingVolume;
			maxdistance = bounding.Radius;
			foreach (XSprite sprite in modelSprite.Sprites)
			{
				distance = 
					sprite.Position.Length() + 
					sprite.PivotLocalPosition.Length() + 
					sprite.BoundingVolume.Radius * 2;
				if (distance > maxdistance)
					maxdistance = distance;
			}
			maxdistance *= 3;
			if (maxdistance < 5)
				maxCamDistance = 5;
			else
				maxCamDistance = maxdistance;
			if (camDistance > maxCamDistance)
				camDistance = maxCamDistance;
			camera.ZFarPlane = maxCamDistance * 3;
			camera.ZNearPlane = camera.ZFarPlane / 500f;
		}
		protected void SavePreview()
		{
			// The pause and the wait cursor are undone in finally, so an exception cannot leave
			// XSpace paused.
			this.Cursor = Cursors.WaitCursor;

			XSpace.XSpace.BeginPause();			
			try
			{														
				if (modelSprite != null)
				{
					// The clone is scaled so its bounding radius becomes 92 units before rendering
					// in the preview world; the original model is left untouched.
					previewModelSprite = modelSprite.Clone();
					previewModelSprite.SetPivotLocalPosition(XRelativePoint.UpperLeftFront);
					previewModelSprite.ScaleXYZ = 92 / previewModelSprite.BoundingVolume.Radius;
					panelWorldPreview.Add(previewModelSprite);
				}

				viewportPanelPreview.Refresh();							
				string tempName;
				// Saves the top-left 256 by 256 region of the rendered back buffer to a temporary
				// PNG beside the model file.
				using (Surface surface = viewportPanelPreview.Screen.Device.GetBackBuffer(0, 0, BackBufferType.Mono))
				{
					tempName = modelFileName + ".tempPreview.png";
					SurfaceLoader.Save(tempName, ImageFileFormat.Png, 
						surface, new Rectangle(0, 0, 256, 256));
				}
				// Each intermediate bitmap is disposed once its replacement exists: a 180 by 180
				// crop, then a 39 by 39 thumbnail. Disposing the bitmap from Image.FromFile also
				// releases its lock on the temporary file so it can be deleted below.
				Bitmap bmp, disposeBmp;
				bmp = (Bitmap)Image.FromFile(tempName);
				disposeBmp = bmp;
				bmp = bmp.Clone(new Rectangle(0, 0, 180, 180), bmp.PixelFormat);
				disposeBmp.Dispose();
				disposeBmp = bmp;
				bmp = (Bitmap)bmp.GetThumbnailImage(39, 39, null, new IntPtr(0));
				disposeBmp.Dispose();
				tempName = modelFileName + ".preview.png";
				bmp.Save(tempName, System.Drawing.Imaging.ImageFormat.Png);
				if (previewModelSprite != null)
					previewModelSprite.Remove();
				bmp.Dispose();
				Application.DoEvents();
				if (Viewer.SelectedModel != null)
					Viewer.SelectedModel.InvalidatePreviewImage();
				tempName = modelFileName + ".tempPreview.png";
				// A failed delete is shown to the user and not propagated, but the thread-abort
				// and interrupt exceptions are rethrown so the catch-all does not swallow them.
				try
				{
					System.IO.File.Delete(tempName);
				}
				catch (ThreadAbortException)
				{
					throw;
				}
				catch (ThreadInterruptedException)
				{
					throw;
				}
				catch (XThreadAbortException)
				{
					throw;
				}
				catch (Exception exp)
				{
					HandledExceptionForm.ShowHandledException(exp);
				}
			}
			finally
			{
				XSpace.XSpace.EndPause();
				this.Cursor = Cursors.Arrow;
			}
		}
		/// <summary>
		/// Created lazily, so the deactivation handler is attached only once.
		/// </summary>
		protected XModelViewer Viewer
		{
			get
			{
				if (viewer == null)
				{
					viewer = new XModelViewer();
					viewer.ViewerDeactived += 
						new EventHandler(
						viewerViewerDeactived);
				}
				return viewer;
			}
		}
		protected virtual void viewerViewerDeactived(
			object sender, 
			System.EventArgs e)
		{
		}
		/// <summary>
		/// Clears the pool and re-fetches the model by file name without directory into the
		/// sprite's XModel attribute. Errors are shown rather than thrown, and the buttons and
		/// title still update afterwards. The title drops any "*" and is rebuilt from the form's
		/// template and the full file name.
		/// </summary>
		protected void FinallySaveModel()
		{
			XModel.ClearPool();
			try
			{
				modelSprite.Attributes[typeof(XModel)] = XModel.Get(
					System.IO.Path.GetFileName(modelFileName));
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception exp)
			{
				HandledExceptionForm.ShowHandledException(exp);
			}
			tbbSaveModel.Enabled = tbbDeleteModel.Enabled =
				true;
			ModelChanged = false;
			parentForm.Text = parentForm.TitleTemplate + " - " + modelFileName;
			this.Cursor = Cursors.Arrow;
		}
		/// <summary>
		/// Walks from the hit sprite up to modelSprite and overwrites retSprite at each sprite from
		/// a model or animation mesh, so the outermost qualifying sprite below modelSprite wins.
		/// With none, modelSprite itself is returned, and a miss gives null.
		/// </summary>
		protected XSprite GetSpriteUnderCursor(int x, int y)
		{
			XSpriteRayIntersectionInfo info;
			XSprite retSprite = null, updateRetSprite;
			if (modelSprite == null)
				return null;
			XRay ray = viewport.GetWorldRay(x, y);
			if (modelSprite.WorldRayIntersect(ray, 
				out info,
				XSpriteRayIntersectFlags.DetermineWorldIntersectPoints))
			{
				updateRetSprite = info.Sprite;
				while (updateRetSprite != modelSprite)
				{
					if (XModel.IsSpriteFromModel(updateRetSprite) ||
						updateRetSprite is XAnimationMeshSprite)
					{
						retSprite = updateRetSprite;
					}
					updateRetSprite = updateRetSprite.Parent;
				}
				if (retSprite == null)
					retSprite = updateRetSprite;
			}
			return retSprite;
		}
		/// <summary>
		/// Refreshes the bounds first, then applies one step per 120-unit notch using integer
		/// division. Delta -240 gives two steps outward, turning 4 into 6.25, while Delta 60 gives
		/// no step.
		/// </summary>
		internal void xViewportPanelMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			AdjustMaxCamDistance();
			for (int i = 1; i <= Math.Abs(e.Delta / 120); i++)
			{
				//Scroll handled here 
				if (e.Delta < 0)
					camDistance *= 1.25f;
				else
					camDistance *= .8f;
			}
			if (camDistance > maxCamDistance)
				camDistance = maxCamDistance;
			if (camDistance < minCamDistance)
				camDistance = minCamDistance;
			camera.Position = new Vector3(0 ,0, - camDistance);
		}
		/// <summary>
		/// Escape or Home returns the orbit to its default view on key release.
		/// </summary>
		internal void xViewportPanelKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case System.Windows.Forms.Keys.Escape:
				case System.Windows.Forms.Keys.Home:
					ResetCameras();
					break;

			}
		}
		/// <summary>
		/// When min exceeds max, values below min return min and all others return max.
		/// </summary>
		protected int SetValueToRange(int v, int min, int max)
		{
			if (v < min) return min;
			if (v > max) return max;
			return v;
		}
		#endregion//Methods

		#region Event Handlers

		/// <summary>
		/// Re-anchors the overlay so its bottom edge stays at the panel's bottom after a resize.
		/// </summary>
		private void viewportPanel_Resize(object sender, EventArgs e)
		{
			viewportAxes.Bounds = new RectangleF(0, viewportPanel.Height - 80, 60, 80);
		}



		#endregion//Event Handlers

		#region ILocalization Members
		/// <summary>
		/// Raising the event once the handle exists lets subscribers apply localized text to the
		/// created controls.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			OnLocalizationChanged(e);
		}
		public event EventHandler LocalizationChanged;

		/// <summary>
		/// The explicit interface member forwards to the virtual method so subclasses can override
		/// it.
		/// </summary>
		void ILocalizationChangedSlot.OnLocalizationChanged(EventArgs e)
		{
			OnLocalizationChanged(e);
		}
		protected virtual void OnLocalizationChanged(EventArgs e)
		{
			if (LocalizationChanged != null)				
				LocalizationChanged(this, e);
		}
		#endregion
	}
}
