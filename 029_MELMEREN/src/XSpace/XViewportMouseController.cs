/*
 * Turns mouse input on a viewport's input panel into an orbiting camera: two helper sprites, a yaw
 * sprite holding a pitch sprite, are placed between the camera and its former parent, so the
 * camera sits at a set distance behind the pitch sprite and circles the yaw sprite's position.
 * Mouse events reach the public handlers through IXMouseController and drive a small state machine
 * (Start, Rotating, Zooming, Moving). Each mode entered is pushed onto a stack, so pressing a
 * second button during a drag switches mode and releasing it returns to the mode before. A press
 * and release that never crosses the system drag size counts as a click, which retargets the orbit
 * center on the point under the pointer. Rig changes lock SyncRoot, and camera changes also lock
 * the camera's SyncRoot. State snapshots and the nested animator move center, distance and angles
 * over time, and Animate waits for the animator with mouse input turned off.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;

using Microsoft.DirectX;

namespace MELMEREN.XSpace
{
	public class XViewportMouseController : IXMouseController
	{
		public float CamDistanceMin
		{
			// Raising the minimum pulls the current distance up to it through Distance, which
			// clamps again against CamDistanceMax.
			set { camDistanceMin = value; if (Distance < camDistanceMin) Distance = camDistanceMin; }
			get { return camDistanceMin; }
		}

		public float CamDistanceMax
		{
			set { camDistanceMax = value; if (Distance > camDistanceMax) Distance = camDistanceMax; }
			get { return camDistanceMax; }
		}

		private bool enabled                   = true;
		private float camDistanceMin           = 0.2f;
		private float camDistanceMax           = 700f;

		/// <summary>
		/// The setter refreshes the cursor, so disabling puts back the panel's saved cursor and
		/// enabling shows the mode cursor again.
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; UpdateCursor(); }
		}

		private bool enableRotating            = true;
		private bool enableMoving              = true;
		private bool enableZooming             = true;

		/// <summary>
		/// Turning rotation off while a rotate drag is active ends that drag: MDFAMouseUpTransition
		/// with a null event pops one level of the state stack, without a click and without
		/// re-dispatching a release.
		/// </summary>
		public bool EnableRotating
		{
			get { return enableRotating; }

			set
			{
				if (value != enableRotating)
				{
					enableRotating = value;

					if (!value && mdfaState.State == MDFAState.Rotating)
						MDFAMouseUpTransition(null, MouseButtons.None);
				} // if (value != enableRotating)
			}
		}

		/// <summary>
		/// Same as EnableRotating: switching off during a move drag pops back to the previous mode.
		/// </summary>
		public bool EnableMoving
		{
			get { return enableMoving; }

			set
			{
				if (value != enableMoving)
				{
					enableMoving = value;

					if (!value && mdfaState.State == MDFAState.Moving)
						MDFAMouseUpTransition(null, MouseButtons.None);
				} // if (value != enableMoving)
			}
		}

		/// <summary>
		/// Same as EnableRotating: switching off during a zoom drag pops back to the previous mode.
		/// </summary>
		public bool EnableZooming
		{
			get { return enableZooming; }

			set
			{
				if (value != enableZooming)
				{
					enableZooming = value;

					if (!value && mdfaState.State == MDFAState.Zooming)
						MDFAMouseUpTransition(null, MouseButtons.None);
				} // if (value != enableZooming)
			}
		}

		/// <summary>
		/// Only called from the Viewport setter after it checked that viewport.Panel is an
		/// XViewportInputPanel, because panel is used below without a null check.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void Attach(XCameraViewport viewport)
		{
			if (viewport == null)
				throw new ArgumentNullException("viewport");

			this.viewport = viewport;
			panel = viewport.Panel as XViewportInputPanel;
			cam = viewport.Camera;

			lock (cam.SyncRoot)
			{
				// Splices the rig in as old parent, then camYaw, then camPitch, then the camera;
				// the lock keeps other users of the camera from seeing it half-moved.
				XSprite p = cam.Parent;

				cam.Parent    = camPitch;
				camYaw.Parent = p;

				// Watches for anyone else re-parenting the camera, so cam_ParentChanged can splice
				// the rig back in.
				cam.ParentChanged += new XSpriteParentChangedHandler(cam_ParentChanged);

				// Clears the camera's own offset and turn first, so its placement comes only from
				// the rig and from SetDistance inside ResetCamera.
				cam.ResetPosition();
				cam.ResetOrientation();
				ResetCamera();
			} // lock (cam.SyncRoot)

			panel.Attach(this);
			panel.ParentChanged += new EventHandler(panel_ParentChanged);

			UpdateCursor();
		}

		/// <summary>
		/// Undoes Attach; the handler is removed before the camera's parent is restored, otherwise
		/// cam_ParentChanged would see a parent other than camPitch and splice the rig straight
		/// back in.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void Detach()
		{
			panel.Detach(this);

			lock (cam.SyncRoot)
			{
				// A new delegate over the same target and method compares equal, so this removes
				// the one added in Attach.
				cam.ParentChanged -= new XSpriteParentChangedHandler(cam_ParentChanged);
				cam.Parent = camYaw.Parent;
				camYaw.Remove();
			} // lock (cam.SyncRoot)

			viewport = null;

			panel.ParentChanged -= new EventHandler(panel_ParentChanged);
			panel = null;
			cam   = null;

			ResetCursor();
		}

		/// <summary>
		/// The viewport, panel and cam fields are non-null only while attached; Detach clears all
		/// three.
		/// </summary>
		private XCameraViewport viewport;
		private XViewportInputPanel panel;
		private XCamera cam;
		/// <summary>
		/// camYaw's world position is the orbit center, and camPitch is its child at the same
		/// point; the camera hangs off camPitch.
		/// </summary>
		private XSprite camYaw;
		private XSprite camPitch;
		private float camDistance;
		/// <summary>
		/// Cached angles in radians, stored after NormalizeAngle; the getters return these fields
		/// instead of reading the sprites back.
		/// </summary>
		private float camYawAngle;
		private float camPitchAngle;
		private MouseEventHandler mouseUpHandler;
		private MouseEventHandler mouseDownHandler;
		private MouseEventHandler mouseMoveHandler;
		private MouseEventHandler mouseWheelHandler;
		private OptionFlags options            = OptionFlags.None;

		/// <summary>
		/// Of these, only ZoomWhenCenter is read here: after a click hits something, DoClick also
		/// changes the distance.
		/// </summary>
		[Flags]
		public enum OptionFlags
		{
			None           = 0,
			ForceControlKey= 0x001,
			ForceShiftKey  = 0x002,
			ZoomWhenCenter = 0x004,
		}

		/// <summary>
		/// The panel's own cursor, saved the first time UpdateCursor shows a controller cursor and
		/// put back by ResetCursor; null means nothing is saved.
		/// </summary>
		private Cursor panelSavCursor          = null;
		private Cursor zoomCursor;
		private Cursor targetCursor;
		private Cursor rotateCursor;
		private Cursor moveCursor;

		/// <summary>
		/// Shared by all instances and loaded once by the static constructor; each new controller
		/// copies them into its per-instance cursors.
		/// </summary>
		private static Cursor defaultZoomCursor;
		private static Cursor defaultTargetCursor;
		private static Cursor defaultRotateCursor;
		private static Cursor defaultMoveCursor;

		public static Cursor DefaultZoomCursor   { set { defaultZoomCursor   = value; } get { return defaultZoomCursor;   } }
		public static Cursor DefaultTargetCursor { set { defaultTargetCursor = value; } get { return defaultTargetCursor; } }
		public static Cursor DefaultRotateCursor { set { defaultRotateCursor = value; } get { return defaultRotateCursor; } }
		public static Cursor DefaultMoveCursor   { set { defaultMoveCursor   = value; } get { return defaultMoveCursor;   } }

		/// <summary>
		/// Each setter refreshes the panel at once, so a new cursor shows even in the middle of a
		/// drag.
		/// </summary>
		public Cursor ZoomCursor   { set { zoomCursor   = value; UpdateCursor(); } get { return zoomCursor;   } }
		public Cursor TargetCursor { set { targetCursor = value; UpdateCursor(); } get { return targetCursor; } }
		public Cursor RotateCursor { set { rotateCursor = value; UpdateCursor(); } get { return rotateCursor; } }
		public Cursor MoveCursor   { set { moveCursor   = value; UpdateCursor(); } get { return moveCursor;   } }

		/// <summary>
		/// Loads the four default cursors from resources embedded in the executing assembly.
		/// </summary>
		static XViewportMouseController()
		{
			defaultZoomCursor   = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Zoom.cur"));
			defaultTargetCursor = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Target.cur"));
			defaultRotateCursor = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Rotate.cur"));
			defaultMoveCursor   = new Cursor(Assembly.GetExecutingAssembly().GetManifestResourceStream("RENSANIA.Images.Move.cur"));
		}

		/// <summary>
		/// The rig must exist before Viewport is assigned, because Attach re-parents the camera
		/// into camYaw and camPitch.
		/// </summary>
		public XViewportMouseController(XCameraViewport viewport)
		{
			zoomCursor   = DefaultZoomCursor;
			targetCursor = DefaultTargetCursor;
			rotateCursor = DefaultRotateCursor;
			moveCursor   = DefaultMoveCursor;

			mouseUpHandler    = new MouseEventHandler(OnMouseUpEvent);
			mouseDownHandler  = new MouseEventHandler(OnMouseDownEvent);
			mouseMoveHandler  = new MouseEventHandler(OnMouseMoveEvent);
			mouseWheelHandler = new MouseEventHandler(OnMouseWheelEvent);

			camYaw = new XSprite();
			camYaw.Name = "camYaw";

			camPitch = new XSprite();
			camPitch.Name = "camPitch";
			// Keeps the pitch pivot exactly at the orbit center, so pitching turns the camera
			// around the center and does not shift it.
			camPitch.Position = Vector3.Empty;

			camYaw.Add(camPitch);

			Viewport = viewport;

			// With no viewport Attach never runs, so this call is what sets the starting distance,
			// angles and center.
			ResetCamera();
		}

		public XViewportMouseController()
			: this(null)
		{
		}

		private readonly object syncObject            = new object();
		public object SyncRoot { get { return syncObject; } }

		/// <summary>
		/// The getter takes a consistent snapshot under the lock. The setter applies center,
		/// distance, yaw and then pitch through the normal setters, so distance is clamped and
		/// angles are normalized; a state read back may differ from the one written.
		/// </summary>
		public XViewportMouseControllerState State
		{
			get
			{
				XViewportMouseControllerState state;

				lock (SyncRoot)
				{
					state = new XViewportMouseControllerState{
						Center            = Center,
						Distance          = Distance,
						YawAngle          = YawAngle,
						PitchAngle        = PitchAngle,
					};
				}

				return state;
			}

			set
			{
				lock (SyncRoot)
				{
					Center              = value.Center;
					Distance            = value.Distance;
					YawAngle            = value.YawAngle;
					PitchAngle          = value.PitchAngle;
				} // lock(SyncRoot)
			}
		}
		
		[DefaultValue(OptionFlags.None)]
		public OptionFlags Options
		{
			get { return options; }

			set
			{
				lock (SyncRoot) options = value;
			}
		}

		/// <summary>
		/// When true, the public mouse handlers always return false, and modes entered from Start
		/// carry the flag, so releasing that mode's button reports the event as not handled.
		/// </summary>
		private bool clickSending                     = true;

		/// <summary>
		/// mdfaState is the current mode; the stack holds the modes to return to, with the Start
		/// entry at the bottom during any drag.
		/// </summary>
		private MDFAStateInfo mdfaState               = new MDFAStateInfo(MDFAState.Start);
		private Stack mdfaStateStack                  = new Stack(3);

		/// <summary>
		/// Pointer position of the last processed event; mdfaMouseMoved turns true once the drag
		/// threshold is crossed, and it decides whether a release counts as a click.
		/// </summary>
		private int mdfaMouseX;
		private int mdfaMouseY;
		private bool mdfaMouseMoved;
		/// <summary>
		/// Button roles fixed at the first press; a later press of the zoom or move button switches
		/// mode within the same drag.
		/// </summary>
		private MouseButtons mdfaRotateBtn;
		private MouseButtons mdfaZoomBtn;
		private MouseButtons mdfaMoveBtn;

		public XCameraViewport Viewport
		{
			get { return viewport; }

			// Always detaches from the old viewport. A viewport whose panel is not an
			// XViewportInputPanel is dropped to null, and ViewportChanged fires even when the
			// value did not change.
			set
			{
				lock (SyncRoot)
				{
					if (viewport != null)
						Detach();

					viewport = value;

					if (viewport != null && viewport.Panel is XViewportInputPanel)
						Attach(viewport);
					else
						viewport = null;

					if (ViewportChanged != null)
						ViewportChanged(this, EventArgs.Empty);
				} // lock(SyncRoot)
			}
		}

		/// <summary>
		/// Synchronized accessors lock the instance while handlers are added or removed.
		/// </summary>
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event EventHandler ViewportChanged;

		/// <summary>
		/// When true, a press in Start first switches the controller to the camera viewport under
		/// the pointer.
		/// </summary>
		private bool viewportAutoSelect = true;

		public void CenterAt(Vector3 point, float yaw, float pitch, bool resetDistance)
		{
			lock (SyncRoot)
			{
				CenterAt(point, resetDistance);
				YawAngle   = yaw;
				PitchAngle = pitch;
			} // lock(SyncRoot)
		}

		/// <summary>
		/// With resetDistance the full ResetCamera runs, which also sets distance 10, yaw 45
		/// degrees and pitch 15 degrees and clears auto rotation; otherwise only the orbit center
		/// moves.
		/// </summary>
		public void CenterAt(Vector3 point, bool resetDistance)
		{
			lock (SyncRoot)
			{
				if (resetDistance)
					ResetCamera(point);
				else
					camYaw.WorldPosition = point;
			} // lock(SyncRoot)
		}

		[TypeConverter(typeof(MELMEREN.XSpace.Design.Vector3Converter))]
		public Vector3 Center
		{
			set { lock (SyncRoot) CenterAt(value, false); }
			get { return camYaw.WorldPosition; }
		}

		/// <summary>
		/// Only the yaw sprite turns, so the camera circles the center while keeping its pitch and
		/// distance.
		/// </summary>
		public float YawAngle
		{
			set
			{
				lock (SyncRoot)
				{
					camYawAngle = XUtility.XMath.NormalizeAngle(value);
					camYaw.SetOrientation(0, camYawAngle, 0);
				} // lock(SyncRoot)
			}
			get { return camYawAngle; }
		}

		/// <summary>
		/// Degree view of YawAngle; the value is always stored in radians.
		/// </summary>
		public float YawAngleDgr
		{
			set { YawAngle = XUtility.XMath.DegreeToRadian(value); }
			get { return XUtility.XMath.RadianToDegree(YawAngle); }
		}

		/// <summary>
		/// Only the pitch sprite turns. Mouse rotation clamps the value to plus or minus 90
		/// degrees, but this setter only normalizes it.
		/// </summary>
		public float PitchAngle
		{
			set
			{
				lock (SyncRoot)
				{
					camPitchAngle = XUtility.XMath.NormalizeAngle(value);
					camPitch.SetOrientation(camPitchAngle, 0, 0);
				} // lock(SyncRoot)
			}
			get { return camPitchAngle; }
		}

		public float PitchAngleDgr
		{
			set { PitchAngle = XUtility.XMath.DegreeToRadian(value); }
			get { return XUtility.XMath.RadianToDegree(PitchAngle); }
		}

		/// <summary>
		/// Values outside CamDistanceMin to CamDistanceMax are clamped by SetDistance.
		/// </summary>
		public float Distance
		{
			set { lock (SyncRoot) SetDistance(value); }
			get { return camDistance; }
		}

		public bool ViewportAutoSelect
		{
			get { return viewportAutoSelect; }
			set { viewportAutoSelect = value; }
		}

		/// <summary>
		/// Off the UI thread it queues itself with BeginInvoke and returns at once, so the cursor
		/// is put back later, on the panel's thread.
		/// </summary>
		private void ResetCursor()
		{
			if (panel != null && panelSavCursor != null)
			{
				if (panel != null && panel.IsHandleCreated && !panel.IsDisposed && panel.InvokeRequired)
				{
					panel.BeginInvoke(new MethodInvoker(ResetCursor));
					return;
				}

				panel.Cursor = panelSavCursor;
			}

			panelSavCursor = null;
		}

		/// <summary>
		/// Chooses the cursor by mode: the mode cursor during a drag. In Start it shows the target
		/// cursor, unless manual click handling is on; then it shows the saved panel cursor. With
		/// no viewport it also shows the saved panel cursor. A disabled controller, a panel without
		/// a parent or design mode puts back the saved cursor.
		/// </summary>
		private void UpdateCursor()
		{
			if (panel == null)
			{
				panelSavCursor = null;
				return;
			}

			if (panel != null && panel.IsHandleCreated && !panel.IsDisposed && panel.InvokeRequired)
			{
				panel.BeginInvoke(new MethodInvoker(UpdateCursor));
				return;
			}

			if (Enabled && panel.Parent != null && !panel.InDesignMode)
			{
				// Saves the panel's cursor only once, so a mode cursor set by this method is never
				// saved by mistake.
				if (panelSavCursor == null)
					panelSavCursor = panel.Cursor;

				Cursor cursor = panelSavCursor;

				if (viewport != null)
				{
					switch (mdfaState.State)
					{
					case MDFAState.Moving  : cursor = moveCursor;   break;
					case MDFAState.Rotating: cursor = rotateCursor; break;
					case MDFAState.Zooming : cursor = zoomCursor;   break;
					default: if (!manualClickHandling) cursor = targetCursor; break;
					} // switch (mdfaState.State)
				}

				panel.Cursor = cursor;
			}
			else
				ResetCursor();
		}

		/// <summary>
		/// Clamps and then places the camera. With the default limits 0.2 and 700, a value of 1000
		/// becomes 700 and 0.05 becomes 0.2.
		/// </summary>
		private void SetDistance(float value)
		{
			camDistance = Math.Min(CamDistanceMax, Math.Max(CamDistanceMin, value));

			if (cam != null)
			{
				lock (cam.SyncRoot)
				{
					if (cam.AutoPlaneUpdating)
					{
						cam.ZFarPlane = CamDistanceMax;
						// The near plane is the distance over 200 but never below 0.1: distance 10
						// gives 0.05, so 0.1; distance 100 gives 0.5.
						cam.ZNearPlane = camDistance / 200.0f > 0.1f ? camDistance / 200.0f : 0.1f;
						// Assigned true again after writing both planes, so automatic plane
						// updates stay on.
						cam.AutoPlaneUpdating = true;
					}
				} // lock (cam.SyncRoot)

				// The camera sits behind camPitch on its local z axis, so the distance is how far
				// the camera is from the orbit center.
				cam.SetPosition(0, 0, -camDistance);
			}
		}

		/// <summary>
		/// If the camera was moved under some other parent, the rig is moved there instead and the
		/// camera goes back under camPitch. The assignment to camPitch fires this handler again,
		/// and the parent check stops that second call from doing anything.
		/// </summary>
		private void cam_ParentChanged(XSprite sender, XSprite oldParent, XSprite newParent)
		{
			// Attention! cam and camYaw synchronization need!
			lock (SyncRoot)
			lock (camYaw.SyncRoot)
			{
				if (cam.Parent != camPitch)
				{
					XSprite p = cam.Parent;

					camYaw.Reset();
					camPitch.Reset();

					cam.Parent   = camPitch;
					camYaw.Parent = p;
				}
			} // lock
		}

		/// <summary>
		/// Sets the distance first. That writes the far plane as CamDistanceMax, and the next step
		/// widens it to 1.4 times the maximum: with 700 it becomes 980. Any later SetDistance sets
		/// it back to the maximum.
		/// </summary>
		private void ResetCamera(Vector3 initPos)
		{
			SetDistance(10);

			if (cam != null)
				lock (cam.SyncRoot)
					if (cam.AutoPlaneUpdating)
					{
						cam.ZFarPlane = CamDistanceMax * 1.4f;
						cam.AutoPlaneUpdating = true;
					}

			camYaw.WorldPosition = initPos;

			// The default view is 45 degrees of yaw and 15 degrees of pitch around the new center.
			YawAngleDgr   = 45;
			PitchAngleDgr = 15;

			ResetAutoRotation();
		}

		private void ResetCamera()
		{
			ResetCamera(Vector3.Empty);
		}

		/// <summary>
		/// Auto rotation lives on camYaw and is kept apart from camYawAngle; SetCameraTarget
		/// subtracts AutoRotationAngle for that reason.
		/// </summary>
		public float AutoRotationSpeed
		{
			set { camYaw.AutoRotationSpeed = value; }
			get { return camYaw.AutoRotationSpeed; }
		}

		public float AutoRotationSpeedDgr
		{
			set { camYaw.AutoRotationSpeedDgr = value; }
			get { return camYaw.AutoRotationSpeedDgr; }
		}

		public bool AutoRotationPaused
		{
			set { camYaw.AutoRotationPaused = value; }
			get { return camYaw.AutoRotationPaused; }
		}

		public float AutoRotationAngle
		{
			set { camYaw.AutoRotationAngle = value; }
			get { return camYaw.AutoRotationAngle; }
		}

		public float AutoRotationAngleDgr
		{
			set { camYaw.AutoRotationAngleDgr = value; }
			get { return camYaw.AutoRotationAngleDgr; }
		}

		public void ResetAutoRotation()
		{
			lock (SyncRoot)
			{
				AutoRotationSpeed  = 0;
				AutoRotationPaused = false;
				AutoRotationAngle  = 0;
			}
		}

		/// <summary>
		/// Moves the orbit center onto a world point while the camera stays about where it is.
		/// Pitch steeper than 1.3962634 rad (80 degrees) takes the first branch, which keeps the
		/// angles and the camera height. The other branch builds a new view direction, where a
		/// nearly vertical direction would make the cross product with the y axis degenerate.
		/// </summary>
		private void SetCameraTarget(Vector3 worldPosition)
		{
			lock (cam.SyncRoot)
			{
				if (PitchAngle >= 1.3962634f || PitchAngle <= -1.3962634f)
				{
					// in this direction we can't see, so we just rotate the camera around axis y.
					float camy = cam.WorldPosition.Y;
					camYaw.WorldPosition = worldPosition;
					XRay r = new XRay(camYaw.WorldPosition, cam.WorldPosition - camYaw.WorldPosition);
					// The distance is measured with GetYDistance along the ray from the new center
					// toward the old camera position, at the camera's old height.
					SetDistance(r.GetYDistance(camy));
				}
				else
				{
					// in this direction we can see, so we rotate both around y and z axes.
					Vector3 v = cam.WorldPosition;
					Vector3 p = worldPosition;

					Vector3 d = p - v;

					SetDistance(d.Length());
					d.Normalize();

					// ax and ay form, with the view direction d, an orthonormal frame with no
					// roll, built around the world y axis.
					Vector3 ax = Vector3.Cross(XSpaceUtility.AxisY, d);
					ax.Normalize();
					
					Vector3 ay = Vector3.Cross(d, ax);
					ay.Normalize();

					Quaternion orient = cam.DirectionOrientation * XSpaceUtility.QuaternionFromAxes(ax, ay, d);

					float yaw, pitch, roll;
					// The current yaw is passed as a reference for the conversion.
					XSpaceUtility.QuaternionToYawPitchRoll(orient, out yaw, out pitch, out roll, YawAngle);

					// camYaw's auto rotation adds to its orientation, so the yaw it already
					// applies is taken off here.
					YawAngle = yaw - AutoRotationAngle;
					PitchAngle = pitch;

					camYaw.WorldPosition = worldPosition;
				}
			} // lock
		}

		/// <summary>
		/// Casts a ray through the pixel, first converting panel coordinates to viewport
		/// coordinates. It returns true only when a non-transparent sprite is hit, honoring the
		/// camera's cull mode, and in that case retargets on the hit point.
		/// </summary>
		private bool SetCameraTarget(int eX, int eY)
		{
			if (cam.World == null)
				return false;

			XRay ray = viewport.GetWorldRay(viewport.PointFromPanel(new Point(eX, eY)));

			XSpriteRayIntersectionInfo rinfo;
			if (cam.World.RootSprite.WorldRayIntersect(ray, out rinfo, XSpriteRayIntersectFlags.DefaultNonTransparent, cam.CullMode))
			{
				SetCameraTarget(rinfo.WorldPosition);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Fallback when no sprite is hit. It builds the plane through the orbit center facing the
		/// camPitch minus-z axis and retargets on the point where the ray crosses that plane. If
		/// there is no crossing, nothing changes.
		/// </summary>
		private void SetCameraCenter(int eX, int eY)
		{
			if (cam.World == null)
				return;

			XRay ray = viewport.GetWorldRay(viewport.PointFromPanel(new Point(eX, eY)));

			XPlane plane = new XPlane(XSpaceUtility.AxisMinusZ, Vector3.Empty);
			plane.Transform(camPitch.WorldTransformation);

			Vector3 p = Vector3.Empty;
			if (plane.Intersect(ray, ref p))
				SetCameraTarget(p);
		}

		public bool ClickSending
		{
			get { return clickSending; }

			set
			{
				lock (SyncRoot)
				{
					clickSending   = value;
					// Also updates the current state entry, so a drag already in progress follows
					// the new setting on release.
					mdfaState.ClickSending = clickSending;
					UpdateCursor();
				} // lock(SyncRoot)
			}
		}

		/// <summary>
		/// When true, a release without dragging never calls DoClick, and in Start the saved panel
		/// cursor is shown instead of the target cursor.
		/// </summary>
		private bool manualClickHandling;

		public bool ManualClickHandling
		{
			get { return manualClickHandling; }
			set { manualClickHandling = value; }
		}

		/// <summary>
		/// Returns true when the press started or switched a mode. In Start the first press picks
		/// the mode and the button roles; in a drag mode, pressing one of the other two mapped
		/// buttons pushes the current mode and enters the new one.
		/// </summary>
		private bool MDFAMouseDown(MouseEventArgs e)
		{
			bool handled = false;

			switch (mdfaState.State)
			{
			/// when no mouse buttons are pressed - waiting for other action
			case MDFAState.Start:

				// A left or middle press starts rotating. With left, zoom is right and move is
				// middle; with middle, move becomes left.
				if (e.Button == MouseButtons.Left ||
				    (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Control) ||
				    (e.Button == MouseButtons.Middle) )
				{
					if (enableRotating)
					{
						mdfaRotateBtn = e.Button;
						mdfaZoomBtn = MouseButtons.Right;
						mdfaMoveBtn = e.Button == MouseButtons.Left ? MouseButtons.Middle : MouseButtons.Left;

						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Rotating, clickSending);

						UpdateCursor();

						StartRotating(e);
						handled = true;
					}
				}
				else
				if (e.Button == MouseButtons.Right ||
				    (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.Shift)   )
				{
					if (enableZooming)
					{
						mdfaRotateBtn = e.Button == MouseButtons.Left ? MouseButtons.Right : MouseButtons.Left;
						mdfaZoomBtn = e.Button;
						mdfaMoveBtn = MouseButtons.Middle;

						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Zooming, clickSending);

						UpdateCursor();

						StartZooming(e);
						handled = true;
					}
				}
				else
				if (e.Button == MouseButtons.Right &&
				     Control.ModifierKeys == Keys.Control)
				{
					if (enableMoving)
					{
						mdfaRotateBtn = MouseButtons.Left;
						mdfaZoomBtn = MouseButtons.Middle;
						mdfaMoveBtn = e.Button;

						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Moving, clickSending);

						UpdateCursor();

						StartMoving(e);
						handled = true;
					}
				}

				// Captures the mouse so releases outside the panel still arrive, and records the
				// press point as the origin for the drag threshold.
				if (handled && mdfaState.State != MDFAState.Start)
				{
					panel.Capture     = true;

					mdfaMouseX = e.X;
					mdfaMouseY = e.Y;
					mdfaMouseMoved = false;
				}

				break;
				/// end (const MDFAState.Start:) */

			/// when user presses buttons in Rotating state
			case MDFAState.Rotating:

				// Nested modes use the one-argument constructor, so ClickSending is false and
				// releasing their button reports the event as handled.
				if (e.Button == mdfaZoomBtn)
				{
					if (enableZooming)
					{
						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Zooming); // clickSending on UP handling

						UpdateCursor();

						StartZooming(e);
						handled = true;
					}
				}
				else
				if (e.Button == mdfaMoveBtn)
				{
					if (enableMoving)
					{
						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Moving); // clickSending on UP handling

						UpdateCursor();

						StartMoving(e);
						handled = true;
					}
				}

				break;
				/// end (const MDFAState.Rotating:) */

			/// when user presses buttons in Zooming state
			case MDFAState.Zooming:

				if (e.Button == mdfaRotateBtn)
				{
					if (enableRotating)
					{
						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Rotating); // clickSending on UP handling

						UpdateCursor();

						StartRotating(e);
						handled = true;
					}
				}
				else
				if (e.Button == mdfaMoveBtn)
				{
					if (enableMoving)
					{
						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Moving); // clickSending on UP handling

						UpdateCursor();

						StartMoving(e);
						handled = true;
					}
				}

				break;
				/// end (const MDFAState.Zooming:) */

			/// when user presses buttons in Moving state
			case MDFAState.Moving:

				if (e.Button == mdfaRotateBtn)
				{
					if (enableRotating)
					{
						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Rotating); // clickSending on UP handling

						UpdateCursor();

						StartRotating(e);
						handled = true;
					}
				}
				else
				if (e.Button == mdfaZoomBtn)
				{
					if (enableZooming)
					{
						mdfaStateStack.Push(mdfaState);
						mdfaState = new MDFAStateInfo(MDFAState.Zooming); // clickSending on UP handling

						UpdateCursor();

						StartZooming(e);
						handled = true;
					}
				}

				break;
				/// end (const MDFAState.Moving:) */

			/// error situation, we must nver be in this state
			default: throw new InvalidOperationException();
			} // switch (mdfaState.State)

			return handled;
		}

		/// <summary>
		/// If the released button is the one that owns the current mode, this may click and then
		/// pops one level. Otherwise it pops first and passes the release on to the mode below,
		/// which can unwind further. For example, press left to rotate, add right to zoom, then
		/// release left: zoom does not match, rotate does, so both modes end. A null event only
		/// pops once.
		/// </summary>
		private bool MDFAMouseUpTransition(MouseEventArgs e, MouseButtons endButton)
		{
			bool handled = false;

			if (e != null && e.Button == endButton)
			{
				handled = true; // button that is being relesed has the endButton

				if (mdfaState.ClickSending)
					handled = false; // control flow: we return to previous state

				if(!manualClickHandling && !mdfaMouseMoved)
					DoClick(e);

				mdfaState = (MDFAStateInfo)mdfaStateStack.Pop(); // return to previous state
				UpdateCursor();
			}
			else
			{
				mdfaState = (MDFAStateInfo)mdfaStateStack.Pop(); // return to previous state
				UpdateCursor();

				if (e != null)
					handled = MDFAMouseUp(e);
			}

			// Back at Start the drag is over: mouse capture is released and MouseControlFinished
			// is raised.
			if (mdfaState.State == MDFAState.Start)
			{
				panel.Capture = false;

				OnMouseControlFinished(EventArgs.Empty);
			} // if ()

			return handled;
		}

		/// <summary>
		/// Runs the mode's end hook and then the transition for that mode's button; the jumps to
		/// Start only exit the switch.
		/// </summary>
		private bool MDFAMouseUp(MouseEventArgs e)
		{
			bool handled = false;

			switch (mdfaState.State)
			{
			/// Rotating state, user decides to end by releasing mouse button.
			case MDFAState.Rotating:
				EndRotating(e);
				handled = MDFAMouseUpTransition(e, mdfaRotateBtn);
				goto case MDFAState.Start;
				/// end (case MDFAState.Rotating:)

			/// Zooming state, user decides to end by releasing mouse button.
			case MDFAState.Zooming:
				EndZooming(e);
				handled = MDFAMouseUpTransition(e, mdfaZoomBtn);
				goto case MDFAState.Start;
				/// end (case MDFAState.Zooming:)

			/// Moving state, user decides to end by releasing mouse button.
			case MDFAState.Moving:
				EndMoving(e);
				handled = MDFAMouseUpTransition(e, mdfaMoveBtn);
				goto case MDFAState.Start;
				/// end (case MDFAState.Moving:)

			case MDFAState.Start: break;

			/// error situation, we must never be in this state
			default: throw new InvalidOperationException();
			} // switch (mdfaState.State)

			return handled;
		}

		/// <summary>
		/// Nothing moves until the pointer leaves the drag area around the press point, so a small
		/// jitter still counts as a click. With a 4 by 4 drag size, a press at x 100 and a move to
		/// x 107 gives a delta of 7, which is at least 4, so the drag starts. Since 7 is greater
		/// than 4 the delta becomes 0, so there is no jump at the start.
		/// </summary>
		private bool MDFAMouseMove(MouseEventArgs e)
		{
			bool handled = false;

			switch (mdfaState.State)
			{
			case MDFAState.Rotating:
			case MDFAState.Zooming:
			case MDFAState.Moving:

				// Takes the capture again if it was lost during the drag.
				if (!panel.Capture)
					panel.Capture = true;

				int lastX = e.X - mdfaMouseX;
				int lastY = e.Y - mdfaMouseY;

				if (!mdfaMouseMoved)
				{
					Size ss = SystemInformation.DragSize;
					if (Math.Abs(lastX) >= ss.Width || Math.Abs(lastY) >= ss.Height)
					{
						mdfaMouseMoved = true;

						if (lastX >= 0)
							lastX = lastX > ss.Width ? 0 : lastX - ss.Width;
						else
							lastX = lastX < -ss.Width ? 0 : lastX + ss.Width;

						if (lastY >= 0)
							lastY = lastY > ss.Height ? 0 : lastY - ss.Height;
						else
							lastY = lastY < -ss.Height ? 0 : lastY + ss.Height;

						mdfaMouseX = e.X - lastX;
						mdfaMouseY = e.Y - lastY;
					}
				}

				if (!mdfaMouseMoved)
					goto case MDFAState.Start;

				switch (mdfaState.State)
				{
				case MDFAState.Rotating: DoRotating(e, lastX, lastY); handled = true; break;
				case MDFAState.Zooming : DoZooming (e, lastX, lastY); handled = true; break;
				case MDFAState.Moving  : DoMoving  (e, lastX, lastY); handled = true; break;
				} // switch (mdfaState.State)

				// Later deltas are measured from the last event, not from the press point.
				mdfaMouseX = e.X;
				mdfaMouseY = e.Y;

				goto case MDFAState.Start;
				/// end (case MDFAState.Rotating: case MDFAState.Zooming: case MDFAState.Moving:)

			case MDFAState.Start: break;

			/// error situation, we must never be in this state.
			default: throw new InvalidOperationException();
			} // switch (mdfaState.State)

			return handled;
		}

		/// <summary>
		/// Multiplies the distance by exponent to the power of the absolute delta; a negative delta
		/// uses the reciprocal. At distance 10 and speed 0.75 the exponent is 1 + 0.04 times (1 -
		/// 1/8.5), about 1.0353, so delta 3 gives about 11.10. Near zero distance the exponent
		/// approaches 1, so steps shrink; far away it approaches 1.04.
		/// </summary>
		private void SetDistancePow(double delta, double speed)
		{
			double exponent = 1 + 0.04 * (1 - 1 / (camDistance * speed + 1.0));
			SetDistance((float)(camDistance * Math.Pow(delta > 0.0 ? exponent : 1 / exponent, Math.Abs(delta))));
		}

		private void SetDistancePow(double delta)
		{
			SetDistancePow(delta, 0.75);
		}

		private float rotCamYawStart;
		private float rotCamPitchStart;

		private void StartRotating(MouseEventArgs e)
		{
			rotCamYawStart = camYawAngle;
			rotCamPitchStart = camPitchAngle;
		}

		/// <summary>
		/// One pixel of drag turns the camera by one degree. Pitch is clamped to plus or minus
		/// 1.5707964 rad (90 degrees), so it cannot pass over the pole: 85 degrees plus a 10 pixel
		/// drag becomes 90 degrees.
		/// </summary>
		private void DoRotating(MouseEventArgs e, int dx, int dy)
		{
			lock (cam.SyncRoot)
			{
				float yaw   = YawAngle   + XUtility.XMath.DegreeToRadian(dx);
				float pitch = XUtility.XMath.NormalizeAngle(PitchAngle + XUtility.XMath.DegreeToRadian(dy));

				if (pitch > 1.5707964f)  pitch = 1.5707964f;
				else if (pitch < -1.5707964f) pitch = -1.5707964f;

				YawAngle = yaw;
				PitchAngle = pitch;
			} // lock
		}

		private void EndRotating(MouseEventArgs e)
		{
		}

		private void StartZooming(MouseEventArgs e)
		{
		}

		/// <summary>
		/// Only vertical motion zooms; dragging down, a positive dy, moves the camera away.
		/// </summary>
		private void DoZooming(MouseEventArgs e, int dx, int dy)
		{
			SetDistancePow(dy);
		}

		private void EndZooming(MouseEventArgs e)
		{
		}

		private void StartMoving(MouseEventArgs e)
		{
		}

		private void DoMoving(MouseEventArgs e, int dx, int dy)
		{
		}

		private void EndMoving(MouseEventArgs e)
		{
		}

		/// <summary>
		/// A hit retargets on the picked surface; ZoomWhenCenter then applies SetDistancePow(10),
		/// which at distance 10 gives about 14.15. A miss falls back to the plane through the
		/// current center. In both cases the pointer then jumps to the middle of the viewport.
		/// </summary>
		private void DoClick(MouseEventArgs e)
		{
			if (SetCameraTarget(e.X, e.Y))
			{
				if ((options & OptionFlags.ZoomWhenCenter) != OptionFlags.None)
					SetDistancePow(10);
			}
			else
				SetCameraCenter(e.X, e.Y);

			ResetMousePosition();
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void ResetMousePosition()
		{
			Cursor.Position = panel.PointToScreen(viewport.PointToPanel(new Point(viewport.Width / 2, viewport.Height / 2)));
		}

		/// <summary>
		/// During a drag, presses go straight to the state machine, even when the controller is
		/// disabled. In Start they are handled only when enabled. With clickSending set the caller
		/// always gets false, while LastMouseEventHandled keeps the real result.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual bool OnMouseDown(object sender, MouseEventArgs e)
		{
			bool b = false;

			lock (SyncRoot)
			{
				if (mdfaState.State != MDFAState.Start)
				{
					b = MDFAMouseDown(e);
				}
				else
				if (enabled)
				{
					if (ViewportAutoSelect && panel != null)
					{
						XViewport vp = viewport; // default

						lock(panel.viewports)
						{
							// Scans from the end of the list and takes the first camera viewport
							// on an input panel that is selectable and contains the point.
							for (int i = panel.viewports.Count - 1; i >= 0; i--)
							{
								XViewport xvp = panel.viewports[i];
								if (xvp.Contains(e.X, e.Y) && xvp is XCameraViewport && xvp.Panel is XViewportInputPanel
									&& xvp.MouseSelectable)
								{
									// An overlay viewport is chosen only when the pointer is over
									// one of its sprites; otherwise the scan goes on to the
									// viewports behind it.
									if (xvp.IsOverlay)
									{
										XSprite s;
										float t;
										((XCameraViewport)xvp).Convert2DTo3D(e.X, e.Y, out s, out t);
										if (s == null) continue;
										vp = xvp;
										break;
									}
									else
									{
										vp = xvp;
										break;
									}
								} // if ()
							} // for (i)
						} // lock (viewports)

						// Switching the Viewport detaches from the old camera and attaches to the
						// new one before the press is handled.
						if (vp != viewport)
							Viewport = (XCameraViewport)vp;
					} // if (ViewportAutoSelect && panel != null)

					b = MDFAMouseDown(e);
				}
			} // lock(SyncRoot)

			lastMouseEventHandled = b;

			if(clickSending)
				return false;

			return b;
		}

		private bool lastMouseEventHandled = false;

		public bool LastMouseEventHandled { get { return lastMouseEventHandled; } }

		/// <summary>
		/// The On*Event wrappers throw away the result so they fit the MouseEventHandler signature.
		/// </summary>
		private void OnMouseDownEvent(object sender, MouseEventArgs e)
		{
			OnMouseDown(sender, e);
		}

		/// <summary>
		/// The interface methods forward to the virtual ones, so overrides in subclasses also
		/// receive panel events.
		/// </summary>
		bool IXMouseController.OnMouseDown(object sender, MouseEventArgs e)
		{
			return OnMouseDown(sender, e);
		}

		/////////////

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual bool OnMouseUp(object sender, MouseEventArgs e)
		{
			bool b = false;

			lock (SyncRoot)
			{
				if(mdfaState.State != MDFAState.Start)
					b = MDFAMouseUp(e);
			} // lock(SyncRoot)

			lastMouseEventHandled = b;

			if (clickSending)
				return false;

			return b;
		}

		private void OnMouseUpEvent(object sender, MouseEventArgs e)
		{
			OnMouseUp(sender, e);
		}

		bool IXMouseController.OnMouseUp(object sender, MouseEventArgs e)
		{
			return OnMouseUp(sender, e);
		}

		/////////////

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual bool OnMouseMove(object sender, MouseEventArgs e)
		{
			bool b = false;

			lock (SyncRoot)
			{
				if (mdfaState.State != MDFAState.Start)
				{
					if(!enabled)
					{
						while (mdfaStateStack.Count > 0)
							mdfaState = (MDFAStateInfo)mdfaStateStack.Pop();

						UpdateCursor();
						panel.Capture = false;
						OnMouseControlFinished(EventArgs.Empty);

						lastMouseEventHandled = b;

						if (clickSending)
							return false;

						return b;
					}

					b = MDFAMouseMove(e);
				}
			} // lock(SyncRoot)

			lastMouseEventHandled = b;

			if (clickSending)
				return false;

			return b;
		}

		private void OnMouseMoveEvent(object sender, MouseEventArgs e)
		{
			OnMouseMove(sender, e);
		}

		bool IXMouseController.OnMouseMove(object sender, MouseEventArgs e)
		{
			return OnMouseMove(sender, e);
		}

		/////////////

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual bool OnMouseWheel(object sender, MouseEventArgs e)
		{
			bool b = false;

			lock (SyncRoot)
			{
				if (enabled && enableZooming)
				{
					SetDistancePow(e.Delta > 0 ? -1 : 1, 1.5);
					b = true;
				}
			} // lock(SyncRoot)

			lastMouseEventHandled = b;

			if (clickSending)
				return false;

			return b;
		}

		private void OnMouseWheelEvent(object sender, MouseEventArgs e)
		{
			OnMouseWheel(sender, e);
		}

		bool IXMouseController.OnMouseWheel(object sender, MouseEventArgs e)
		{
			return OnMouseWheel(sender, e);
		}

		/// <summary>
		/// Raised whenever the state machine returns to Start after a drag.
		/// </summary>
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event EventHandler MouseControlFinished;

		protected virtual void OnMouseControlFinished(EventArgs e)
		{
			if (MouseControlFinished != null)
				MouseControlFinished(this, e);
		}

		/// <summary>
		/// Animates the controller itself: the animator is attached to camYaw, and each frame
		/// writes center, distance and angles through the controller's setters.
		/// </summary>
		public sealed class XStateAnimator : XSpriteAnimator
		{
			internal XViewportMouseController _controller;

			internal XViewportMouseControllerState _from;
			internal XViewportMouseControllerState to;

			internal bool normalized;

			public bool AngleNormalized { get { return normalized; } set { normalized = value; } }

			public XViewportMouseControllerState From       { get { return _from; } }
			public XViewportMouseController Controller      { get { return _controller; } }
			public XViewportMouseControllerState To         { get { return to; } }

			public XStateAnimator(XViewportMouseController controller, XViewportMouseControllerState from,
				XViewportMouseControllerState to)
			{
				if (controller == null)
					throw new ArgumentNullException("controller");

				_controller   = controller;
				Sprite        = _controller.camYaw;

				_from = from; this.to = to;
			}

			[EditorBrowsable(EditorBrowsableState.Advanced)]
			protected override void OnAnimate(double relativeTime, double frameRelativeTime, bool backward)
			{
				// The two ends assign the stored states exactly, so the last frame lands on the
				// target without interpolation error.
				if (relativeTime == 0.0)
					_controller.State = _from;
				else
				if (relativeTime == 1.0)
					_controller.State = to;
				else
				lock (_controller.SyncRoot)
				{
					// AngleNormalized chooses InterpolateAngleNormalized over InterpolateAngle for
					// yaw and pitch; center and distance are interpolated the same way in both
					// cases.
					if (normalized)
					{
						_controller.Center     = Vector3.Lerp(_from.Center, to.Center, (float)relativeTime);
						_controller.Distance   = XUtility.XMath.Interpolate(_from.Distance, to.Distance, relativeTime);
						_controller.YawAngle   = XUtility.XMath.InterpolateAngleNormalized(_from.YawAngle, to.YawAngle, relativeTime);
						_controller.PitchAngle = XUtility.XMath.InterpolateAngleNormalized(_from.PitchAngle, to.PitchAngle, relativeTime);
					}
					else
					{
						_controller.Center     = Vector3.Lerp(_from.Center, to.Center, (float)relativeTime);
						_controller.Distance   = XUtility.XMath.Interpolate(_from.Distance, to.Distance, relativeTime);
						_controller.YawAngle   = XUtility.XMath.InterpolateAngle(_from.YawAngle, to.YawAngle, relativeTime);
						_controller.PitchAngle = XUtility.XMath.InterpolateAngle(_from.PitchAngle, to.PitchAngle, relativeTime);
					}
				} // if (relativeTime) else ... lock
			}
		} // class XStateAnimator

		/// <summary>
		/// Starts the animator after the delay and returns it while it is still running.
		/// </summary>
		private XStateAnimator BeginAnimate(XViewportMouseControllerState from,
			XViewportMouseControllerState to, double duration, double delay, bool normalized)
		{
			XStateAnimator a = new XStateAnimator(this, from, to);
			a.AngleNormalized = normalized;
			a.Duration        = duration;

			a.Start(delay);

			return a;
		}

		/// <summary>
		/// Turns off mouse control for the whole run and waits on the animator's Join. The finally
		/// block restores the previous Enabled value even if the animation throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState from, XViewportMouseControllerState to,
			double duration, double delay, bool normalized)
		{
			bool savEnabled;

			lock (SyncRoot)
			{
				savEnabled = Enabled;
				Enabled    = false;
			}

			try
			{
				XStateAnimator a = BeginAnimate(from, to, duration, delay, normalized);
				a.Join();
			}
			finally
			{
				Enabled = savEnabled;
			}
		}

		/// <summary>
		/// The shorter overloads default to normalized angle interpolation, no delay, and the
		/// current State as the start.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState from, XViewportMouseControllerState to,
			double duration, double delay)
		{
			Animate(from, to, duration, delay, true);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState from, XViewportMouseControllerState to, double duration)
		{
			Animate(from, to, duration, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState to, double duration, double delay)
		{
			Animate(State, to, duration, delay);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState to, double duration)
		{
			Animate(to, duration, 0);
		}

		/// <summary>
		/// The target is from plus change, computed with the state's + operator, and the angles use
		/// the non-normalized interpolation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AnimateRelative(XViewportMouseControllerState from,
		    XViewportMouseControllerState change, double duration, double delay)
		{
			Animate(from, from + change, duration, delay, false);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AnimateRelative(XViewportMouseControllerState from,
		    XViewportMouseControllerState change, double duration)
		{
			AnimateRelative(from,  change, duration, 0);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AnimateRelative(XViewportMouseControllerState change, double duration,
		    double delay)
		{
			AnimateRelative(State, change, duration, delay);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void AnimateRelative(XViewportMouseControllerState change, double duration)
		{
			AnimateRelative(change, duration, 0);
		}

		/// <summary>
		/// A NaN argument leaves that value alone. In absolute mode the target starts from `from`;
		/// with Rel it starts from a new state that is added to `from` at the end. Dgr converts
		/// yaw, pitch and auto rotation from degrees, and ms divides the times by 1000, so 500
		/// becomes 0.5.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState from, XVMCAnimate prms,
		    float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
			double duration, double delay, bool normalized)
		{
			bool relative = (prms & XVMCAnimate.Rel) != 0;
			float _autoRotation = 0;
			XViewportMouseControllerState to = relative ? new XViewportMouseControllerState() : from;

			if (!float.IsNaN(x      )) to.center.X = x;
			if (!float.IsNaN(y      )) to.center.Y = y;
			if (!float.IsNaN(z      )) to.center.Z = z;
			if (!float.IsNaN(distance)) to.Distance = distance;

			if ((prms & XVMCAnimate.Dgr) != 0)
			{
				if (!float.IsNaN(yaw    )) to.YawAngle = XUtility.XMath.DegreeToRadian(yaw);
				if (!float.IsNaN(pitch  )) to.PitchAngle = XUtility.XMath.DegreeToRadian(pitch);
				if (!float.IsNaN(autoRotation)) _autoRotation = XUtility.XMath.DegreeToRadian(autoRotation);
			}
			else
			{
				if (!float.IsNaN(yaw    )) to.YawAngle = yaw;
				if (!float.IsNaN(pitch  )) to.PitchAngle = pitch;
				if (!float.IsNaN(autoRotation)) _autoRotation = autoRotation;
			}

			if ((prms & XVMCAnimate.ms) != 0)
			{
				duration /= 1000;
				delay    /= 1000;
			}

			// Applied before the animation starts; a NaN autoRotation leaves _autoRotation at 0
			// and stops any auto rotation.
			AutoRotationSpeed = _autoRotation;
			Animate(from, relative ? (from + to) : to, duration, delay, normalized);
		}

		/// <summary>
		/// Passes every component of `to` on; these are NaN only if the state itself holds NaN.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XViewportMouseControllerState from, XVMCAnimate prms,
		    XViewportMouseControllerState to, float autoRotation, double duration, double delay, bool normalized)
		{
			Animate(from, prms, to.Center.X, to.Center.Y, to.Center.Z, to.Distance, to.YawAngle,
				to.PitchAngle, autoRotation, duration, delay, normalized);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Animate(XVMCAnimate prms,
		    float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
			double duration, double delay, bool normalized)
		{
			Animate(State, prms, x, y, z, distance, yaw, pitch, autoRotation, duration, delay, normalized);
		}

		/// <summary>
		/// Degrees and milliseconds; relative adds Rel, and the shorter overloads default to plain
		/// angle interpolation and no delay.
		/// </summary>
		public void AnimateDgrMs(bool relative, float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
		    double duration, double delay, bool normalized)
		{
			XVMCAnimate prms = XVMCAnimate.msDgr;
			if(relative)
				prms |= XVMCAnimate.Rel;

			Animate(prms, x, y, z, distance, yaw, pitch, autoRotation, duration, delay, normalized);
		}

		public void AnimateDgrMs(bool relative, float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
		    double duration, double delay)
		{
			AnimateDgrMs(relative, x, y, z, distance, yaw, pitch, autoRotation, duration, delay, false);
		}

		public void AnimateDgrMs(bool relative, float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
		    double duration)
		{
			AnimateDgrMs(relative, x, y, z, distance, yaw, pitch, autoRotation, duration, 0.0);
		}

		/// <summary>
		/// No unit flags, so angles are in radians and times in seconds.
		/// </summary>
		public void Animate(bool relative, float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
		    double duration, double delay, bool normalized)
		{
			XVMCAnimate prms = 0;
			if (relative)
				prms |= XVMCAnimate.Rel;

			Animate(prms, x, y, z, distance, yaw, pitch, autoRotation, duration, delay, normalized);
		}

		public void Animate(bool relative, float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
		    double duration, double delay)
		{
			Animate(relative, x, y, z, distance, yaw, pitch, autoRotation, duration, delay, false);
		}

		public void Animate(bool relative, float x, float y, float z, float distance, float yaw, float pitch, float autoRotation,
		    double duration)
		{
			Animate(relative, x, y, z, distance, yaw, pitch, autoRotation, duration, 0.0);
		}

		/// <summary>
		/// One named constant of XVMCAnimate, with its declaration order and its value as bits.
		/// </summary>
		private class XVMCAnimateFlagsInfo
		{
			public int Index;
			public uint Flags;
			public string Name;

			public XVMCAnimateFlagsInfo(int index, string name, uint flags)
			{
				Index = index;
				Flags = flags;
				Name  = name;
			}
		} // class XVMCAnimateFlagsInfo

		/// <summary>
		/// Sorts constants with more set bits first, and equal bit counts by declaration order.
		/// Combined flags like msDgr therefore come before single flags, and a zero-valued constant
		/// sorts last.
		/// </summary>
		private class XVMCAnimateFlagsInfoComparer : IComparer
		{
			private int CountBits(uint flags)
			{
				int c = 0;
				for (; flags != 0; flags >>= 1)
				{
					if ((flags & 1) != 0)
						c++;
				}

				return c;
			}

			public int Compare(object x, object y)
			{
				XVMCAnimateFlagsInfo info1 = (XVMCAnimateFlagsInfo)x;
				XVMCAnimateFlagsInfo info2 = (XVMCAnimateFlagsInfo)y;

				int cx = CountBits(info2.Flags) - CountBits(info1.Flags);
				if (cx == 0)
					return info1.Index - info2.Index;
				else
					return cx;
			}
		} // class XVMCAnimateFlagsInfoComparer '<<' IComparer

		private static XVMCAnimateFlagsInfo[] xvmcAnimateFlagsInfo;

		/// <summary>
		/// Builds the sorted constant table once under a lock on the type, then breaks the value
		/// into constant names. If no name is produced the result is {"0"}.
		/// </summary>
		public static string[] AnimateParametersToStrings(XVMCAnimate prms)
		{
			lock (typeof(XViewportMouseController))
			{
				if (xvmcAnimateFlagsInfo == null)
				{
					ArrayList p_list = new ArrayList();

					Type pt = typeof(XVMCAnimate);
					FieldInfo[] fi = pt.GetFields();

					int index = 0;
					foreach (FieldInfo f in fi)
					{
						// IsLiteral keeps only the enum constants and skips the enum's instance
						// value field that GetFields also returns.
						if (f.IsLiteral)
							p_list.Add(new XVMCAnimateFlagsInfo(index++, pt.Name + "." + f.Name, Convert.ToUInt32(f.GetValue(null), System.Globalization.CultureInfo.InvariantCulture)));
					} // foreach (FieldInfo f in typeof(XVMCAnimate))

					xvmcAnimateFlagsInfo = (XVMCAnimateFlagsInfo[])p_list.ToArray(typeof(XVMCAnimateFlagsInfo));
					Array.Sort(xvmcAnimateFlagsInfo, new XVMCAnimateFlagsInfoComparer());
				} // if (xvmcAnimateFlagsInfo == null)

				ArrayList list = new ArrayList();

				__AddFlags((uint)prms, list);

				return list.Count <= 0 ? new string[]{"0"} : (string[])list.ToArray(typeof(string));
			} // lock(typeof(XViewportMouseController))
		}

		/// <summary>
		/// Greedy decomposition: the first, widest constant whose bits are all set is added, its
		/// bits are removed, and the rest is processed recursively. For zero it adds the last table
		/// entry's name only if that entry's value is zero.
		/// </summary>
		private static void __AddFlags(uint flags, ArrayList list)
		{
			if (xvmcAnimateFlagsInfo.Length == 0)
				return;

			if (flags == 0)
			{
				XVMCAnimateFlagsInfo info = xvmcAnimateFlagsInfo[xvmcAnimateFlagsInfo.Length - 1];
				if (info.Flags == 0)
					list.Add(info.Name);
				return;
			} // if (flags == 0)

			foreach (XVMCAnimateFlagsInfo info in xvmcAnimateFlagsInfo)
			{
				if ((flags & info.Flags) == info.Flags)
				{
					flags &= ~info.Flags;
					list.Add(info.Name);
					__AddFlags(flags, list);
					return;
				} // if ()
			} // foreach (XVMCAnimateFlagsInfo info in xvmcAnimateFlagsInfo)

			// Reached when no constant matches the remaining bits.
			Trace.WriteLine("AnimateParametersToStrings: no such flag");
		}

		/// <summary>
		/// Start means no drag is active; the other three are the drag modes.
		/// </summary>
		protected enum MDFAState
		{
			Start,
			Rotating,
			Zooming,
			Moving,
		}

		/// <summary>
		/// One stack entry: the mode plus its own ClickSending flag, which is read when that mode's
		/// button is released.
		/// </summary>
		protected class MDFAStateInfo
		{
			public MDFAStateInfo(MDFAState state, bool clickSending)
			{
				State         = state;
				ClickSending  = clickSending;
			}

			public MDFAStateInfo(MDFAState state) : this(state, false)
			{
			}

			public MDFAState State;
			public bool      ClickSending;
		}

		/// <summary>
		/// UpdateCursor shows controller cursors only when the panel has a parent, so a parent
		/// change has to refresh it.
		/// </summary>
		private void panel_ParentChanged(object sender, EventArgs e)
		{
			UpdateCursor();
		}
	}
}
