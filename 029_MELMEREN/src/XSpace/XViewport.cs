/*
 * Abstract base for a rectangular drawing region inside a panel. It turns its bounds, given as
 * absolute pixels, as fractions or as percentages of the panel size, into a pixel rectangle
 * clipped to the panel and stored in a Direct3D Viewport. Attaching a panel or resizing it calls
 * OnPanelSizeChanged, which recomputes that rectangle and the background quad vertices. Each frame
 * OnPanelRender sets the device viewport, clears, draws an optional gradient and texture
 * background, fills a reused render context and calls the subclass Render between BeginScene and
 * EndScene. Instance state is locked on the object itself, and the shared background material is
 * locked on the type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.DirectX.Direct3D;

using MELMEREN.DirectX.DirectMusic;

namespace MELMEREN.XSpace {
	public abstract class XViewport {		
		internal XViewportPanel panel;

		/// <summary>
		/// Corner colors in vertex order: top-left, top-right, bottom-left, bottom-right. At render
		/// time, Color.Empty in a slot means the panel's back color is used instead.
		/// </summary>
		private Color[] colors;
		/// <summary>
		/// True only after BackColors receives differing entries; the BackColor setter resets it.
		/// When true, OnPanelRender draws a colored quad over the cleared target.
		/// </summary>
		private bool useGradientColors;
		internal Texture backgroundTexture;
		/// <summary>
		/// Read according to mode: pixels for Absolute, fractions of the panel size for Relative,
		/// or percentages for RelativePercent.
		/// </summary>
		internal RectangleF bounds;
		
		/// <summary>The rectangle that defines the visible part of the viewpoert panel.</summary>
		internal Rectangle viewBounds;

		/// <summary>The DirectX viewport. It holds the actial rendering size and position.</summary>
		internal Viewport viewport;

		internal XViewportBoundsMode mode;
		/// <summary>
		/// When false, OnPanelRender returns false before it touches the device.
		/// </summary>
		internal bool visible;

		/// <summary>
		/// Shared by every instance and built on first use by BackgroundMaterial.
		/// </summary>
		private static XMaterial backgroundMaterial;

		internal string name = String.Empty;

		/*
		 * contructors
		 */

		/// <summary>Constructor for the base class XViewport.</summary>
		protected XViewport(RectangleF bounds, XViewportBoundsMode mode, Color backColor) {
			// A value cast from an integer can lie outside the enum; rejecting it here keeps
			// UpdateViewBounds out of its throwing default branch.
			if (!Enum.IsDefined(typeof(XViewportBoundsMode), mode))
				throw new InvalidEnumArgumentException("mode", (int)mode, typeof(XViewportBoundsMode));

			this.bounds = bounds;
			this.mode = mode;
			// All four corners get the same color, so there is no gradient. The shorter
			// constructors pass Color.Empty, which means the panel's color is inherited.
			this.colors = new Color[]{backColor, backColor, backColor, backColor};
			this.useGradientColors = false;

			// Only the depth range is set here; position and size are filled in by
			// UpdateViewBounds once a panel is attached.
			viewport = new Viewport();
			viewport.MinZ = 0;
			viewport.MaxZ = 1;

			visible = true;
		}
		
		/// <summary>Constructor for the base class XViewport.</summary>
		protected XViewport(RectangleF bounds, XViewportBoundsMode mode) : this(bounds, mode, Color.Empty) {
		}

		/// <summary>Constructor for the base class XViewport.</summary>
		protected XViewport(RectangleF bounds) : this(bounds, XViewportBoundsMode.Relative) {
		}

		/// <summary>Constructor for the base class XViewport.</summary>
		protected XViewport() : this(new RectangleF(0, 0, 1, 1)) {
		}

		/*
		 * methods
		 */

		/// <summary>Gets the bounds of the panel or the primary monitor if the viewport is not associated with a panel.</summary>
		/// <remarks>Warning! This metod should only be called within a synchronized context!</remarks>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected Rectangle GetPanelBounds() {
			// The origin is zero because bounds are panel-local. Full-screen panels report
			// FullScreenSize, and with no panel the primary monitor bounds are used.
			if (panel != null)
				return new Rectangle(Point.Empty, panel.FullScreen ? panel.FullScreenSize : panel.Size);
			else
				return Screen.PrimaryScreen.Bounds;
		}

		/*
		 * public interface
		 */

		/* structural */

		public object SyncRoot {
			// Returns the instance itself, so locking SyncRoot and locking the viewport object
			// take the same lock.
			get {return this;}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected void UpdateViewBounds() {
			RectangleF t;
			lock (SyncRoot) {
				Rectangle panelBounds = GetPanelBounds();
				switch (mode) {
					case XViewportBoundsMode.Absolute:
						t = bounds;
						break;

					case XViewportBoundsMode.Relative:
						// For example, bounds (0.5, 0, 0.5, 1) on an 800x600 panel give (400, 0,
						// 400, 600).
						t = new RectangleF(bounds.X * panelBounds.Width, bounds.Y * panelBounds.Height, bounds.Width * panelBounds.Width, bounds.Height * panelBounds.Height);
						break;

					case XViewportBoundsMode.RelativePercent:
						// Same as Relative scaled down by 100: bounds (50, 0, 50, 100) on 800x600
						// also give (400, 0, 400, 600).
						t = new RectangleF(bounds.X * panelBounds.Width / 100, bounds.Y * panelBounds.Height / 100, bounds.Width * panelBounds.Width / 100, bounds.Height * panelBounds.Height / 100);
						break;

					default:
						throw new NotSupportedException("Value is out of range : " + mode.ToString());
				}
				// Adding 0.5 before truncating rounds non-negative values to the nearest integer,
				// for example 266.67 becomes 267.
				viewBounds = new Rectangle((int)(t.X + 0.5f), (int)(t.Y + 0.5f), (int)(t.Width + 0.5f), (int)(t.Height + 0.5f));
				// Clips to the panel. A rectangle lying wholly outside becomes empty, and
				// OnPanelRender then draws nothing.
				viewBounds.Intersect(panelBounds);

				// X, Y, Width, Height, Size and Contains all read these copied values.
				viewport.X = viewBounds.X;
				viewport.Y = viewBounds.Y;
				viewport.Width = viewBounds.Width;
				viewport.Height = viewBounds.Height;
			}
		}

		public XViewportBoundsMode BoundsMode {
			get {return mode;}
			set {
				lock (SyncRoot) {
					// Validation runs only on a change; mode itself always holds a defined value.
					if (mode != value) {
						if (!Enum.IsDefined(typeof(XViewportBoundsMode), value))
							throw new InvalidEnumArgumentException("value", (int)value, typeof(XViewportBoundsMode));

						mode = value;
						// Only the view rectangle and viewport are rebuilt here; the background
						// quad vertices are rebuilt in OnPanelSizeChanged.
						UpdateViewBounds();
					}
				}
			}
		}

		public RectangleF Bounds {
			get {return bounds;}
			set {
				lock (SyncRoot) {
					bounds = value;
					// There is no equality check, so every assignment recalculates the pixel
					// rectangle.
					UpdateViewBounds();
				}
			}
		}

		public bool Visible {
			get {return visible;}
			set {
				lock (SyncRoot) {
					visible = value;
				}
			}
		}

		public Viewport Viewport {
			get {return viewport;}
		}

		public int Width {
			get {return viewport.Width;}
		}

		public int Height {
			get {return viewport.Height;}
		}

		public int X {
			get {return viewport.X;}
		}

		public int Y {
			get {return viewport.Y;}
		}
		
		/// <summary>
		/// Stores the reference without touching any panel's collection. A non-null panel triggers
		/// a recalculation of view bounds and background vertices; null keeps the last computed
		/// values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal void SetPanel(XViewportPanel panel) {
			lock (SyncRoot) {
				this.panel = panel;
				if (this.panel != null)
					OnPanelSizeChanged();
			}
		}

		public XViewportPanel Panel {
			get {return panel;}
			set {
				lock (SyncRoot) {
					// The field is not assigned here; the setter only calls Remove on the old
					// panel and Add on the new one.
					if (panel != value) {
						if (panel != null)
							panel.Remove(this);
						if (value != null)
							value.Add(this);
					}
				}
			}
		}
		
		/*
		 * background / graphics
		 */

		public bool IsOverlay {
			// True if any corner is transparent. OnPanelRender then clears only the depth buffer,
			// so whatever lies underneath stays visible.
			get {return colors[0] == Color.Transparent || colors[1] == Color.Transparent || colors[2] == Color.Transparent || colors[3] == Color.Transparent;}
			set {
				lock (SyncRoot) {
					// Setting false does nothing; the colors keep their current values.
					if (value)
						colors[0] = colors[1] = colors[2] = colors[3] = Color.Transparent;
				}
			}
		}

		public int ZOrder {
			get {
				int zorder;
				lock (SyncRoot) {
					// Returns -1 when no panel is attached.
					zorder = panel != null ? panel.GetZOrder(this) : -1;
				}
				return zorder;
			}
		}

		private static XMaterial BackgroundMaterial {
			get {
				// Locks on the type because the field is static and shared by all instances.
				lock (typeof(XViewport)) {
					if (backgroundMaterial == null) {
						// No lighting and no depth test or write, so the background never hides
						// scene geometry. Alpha blending lets transparent colors and textures show
						// through, and the single layer starts with a null texture that
						// OnPanelRender fills in.
						backgroundMaterial = new XMaterial("<XViewportBackgroundMaterial>");					
						backgroundMaterial.Lighting = false;
						backgroundMaterial.DepthCheck = false;
						backgroundMaterial.DepthWrite = false;
						backgroundMaterial.Blending = XBlending.Alpha;
						backgroundMaterial.TextureFiltering = XTextureFiltering.Anisotropic;
						XTextureLayer l = new XTextureLayer(null);
						l.Operation = XTextureLayerOperation.ColorReplace;
						backgroundMaterial.AddLayer(l);
					}
					return backgroundMaterial;
				}
			}
		}
		
		public void SendToBack() {
			lock (SyncRoot) {
				if (panel != null)
					panel.SetZOrder(this, 0);
			}
		}

		public void BringToFront() {
			lock (SyncRoot) {
				// Passes Int32.MaxValue as the position; the panel decides how that maps onto its
				// ordering.
				if (panel != null)
					panel.SetZOrder(this, Int32.MaxValue);
			}
		}

		public string Name {
			get {return name;}
			set {
				lock (SyncRoot) {
					if (value == null)
						throw new ArgumentNullException("value");
					name = value;
				}
			}
		}

		/// <summary>
		/// Not locked; OnPanelRender reads it once per frame.
		/// </summary>
		private bool enableSoundEffects = true;
		[DefaultValue(true)]
		public bool EnableSoundEffects {
			get {return enableSoundEffects;}
			set {enableSoundEffects = value;}
		}

		private bool mouseSelectable = true;
		[DefaultValue(true)]
		public bool MouseSelectable {
			get {return mouseSelectable;}
			set {mouseSelectable = value;}
		}

		public Color BackColor {
			get {
				lock (SyncRoot) {
					// Only the first slot is checked. An empty color with a panel attached falls
					// back to the panel's backColor field.
					return panel != null && colors[0] == Color.Empty ? panel.backColor : colors[0];
				}
			}
			set {
				lock (SyncRoot) {
					colors[0] = colors[1] = colors[2] = colors[3] = value;
					this.useGradientColors = false;
				}
			}
		}
		
		public Color[] BackColors {
			get {
				lock (SyncRoot) {
					// Returns the live array. Writing into it changes the colors drawn but leaves
					// useGradientColors as last computed.
					return colors;
				}
			}
			set {
				lock (SyncRoot) {
					if (value == null)
						throw new ArgumentNullException("value");
					if (value.Length != 4)
						throw new ArgumentOutOfRangeException("value", value, String.Empty);
					colors = value;
					// A gradient is used when any neighboring pair differs; for example {Red, Red,
					// Blue, Blue} gives true.
					useGradientColors = colors[0] != colors[1] || colors[1] != colors[2] || colors[2] != colors[3];
				}
			}
		}

		public Texture BackgroundTexture {
			get {
				lock (SyncRoot) {
					return backgroundTexture;
				}
			}
			set {
				lock (SyncRoot) {
					backgroundTexture = value;
				}
			}
		}

		public bool Contains(int panelX, int panelY) {
			return Contains(new Point(panelX, panelY));
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool Contains(Point panelPoint) {
			bool contains;
			lock (SyncRoot) {
				Point p = PointFromPanel(panelPoint);
				// The range is half-open, so a point at X + Width or Y + Height lies outside.
				contains = p.X >= 0 && p.X < viewport.Width && p.Y >= 0 && p.Y < viewport.Height;
			}
			return contains;
		}

		public Point PointFromPanel(Point p) {
			// Converts a panel point to viewport-local coordinates by subtracting the viewport
			// origin.
			return p - new Size(viewport.X, viewport.Y);
		}

		public Point PointToPanel(Point p) {
			return p + new Size(viewport.X, viewport.Y);
		}

		public Size Size {
			get {
				Size size;
				lock (SyncRoot) {
					size = new Size(viewport.Width, viewport.Height);
				}
				return size;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal virtual void OnPanelSizeChanged() {
			lock (SyncRoot) {
				UpdateViewBounds();
				UpdateBackgroundVertiesBounds();
			}
		}

		/// <summary>
		/// Two triangles, (0,1,2) and (1,3,2), cover the quad built from the four corner vertices.
		/// </summary>
		private static short[] backgroundIndices = new short[]{
			0, 1, 2, 1, 3, 2
		};

		/// <summary>
		/// Kept per instance and reused every frame; only their positions change on resize and only
		/// their colors change on render.
		/// </summary>
		private CustomVertex.TransformedTextured[] backgroundTextureVertices = new CustomVertex.TransformedTextured[4];
		private CustomVertex.TransformedColored[] backgroundColorVertices = new CustomVertex.TransformedColored[4];

		private void UpdateBackgroundVertiesBounds() {
			float x = X;
			float y = Y;
			float width = Width;
			float height = Height;
			// Pre-transformed screen positions with z 1 and rhw 1. The texture coordinates stretch
			// the whole texture across the rectangle.
			backgroundTextureVertices[0].Position = backgroundColorVertices[0].Position = new Microsoft.DirectX.Vector4(x, y, 1, 1);
			backgroundTextureVertices[0].Tu = 0;
			backgroundTextureVertices[0].Tv = 0;
			backgroundTextureVertices[1].Position = backgroundColorVertices[1].Position = new Microsoft.DirectX.Vector4(x + width, y, 1, 1);
			backgroundTextureVertices[1].Tu = 1;
			backgroundTextureVertices[1].Tv = 0;
			backgroundTextureVertices[2].Position = backgroundColorVertices[2].Position = new Microsoft.DirectX.Vector4(x, y + height, 1, 1);
			backgroundTextureVertices[2].Tu = 0;
			backgroundTextureVertices[2].Tv = 1;
			backgroundTextureVertices[3].Position = backgroundColorVertices[3].Position = new Microsoft.DirectX.Vector4(x + width, y + height, 1, 1);
			backgroundTextureVertices[3].Tu = 1;
			backgroundTextureVertices[3].Tv = 1;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal virtual bool OnPanelRender(XScreen screen) {
			// An invisible viewport or one clipped to nothing reports that it did not render.
			if (!visible || viewBounds.IsEmpty)
				return false;

			// setup state
			Device device = screen.device;
			XDeviceCaps caps = screen.Caps;

			// set viewport relative to the screen
			Viewport vp = viewport;
			Size viewSize = screen.Size;
			if (panel != null && panel.FullScreen)
				viewSize = panel.FullScreenSize;
			if (screen != null && viewSize.Width < viewport.X + viewport.Width) {
				vp.Width = viewSize.Width - viewport.X;
				if (vp.Width <= 0)
					return false;
			}
			if (screen != null && viewSize.Height < viewport.Y + viewport.Height) {
				vp.Height = viewSize.Height - viewport.Y;
				if (vp.Height <= 0)
					return false;
			}
			device.Viewport = vp;

			// clear viewport or return if not renderable
			if (IsOverlay) {
				// An overlay that can't render draws nothing and returns false. An opaque viewport
				// still counts its cleared background as rendered and returns true.
				if (!IsRenderable)
					return false;
				device.Clear(ClearFlags.ZBuffer, Color.Empty, 1.0f, 0);
			}
			else {
				device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, BackColor, 1.0f, 0);
				if (!IsRenderable)
					return true;
			}

			// setup render context
			bool enableAudio = enableSoundEffects;
			// The shared context is reset every frame so counters and audio flags from the
			// previous frame don't carry over.
			renderContext.AudioInitialized = enableAudio && Audio.IsInitialized;
			renderContext.UsingAudio = false;
			renderContext.Screen = screen;
			renderContext.Width = viewport.Width;
			renderContext.Height = viewport.Height;
			renderContext.NumberOfRenderedFaces = 0;
			renderContext.NumberOfRenderedVertices = 0;
			renderContext.Device = device;
			renderContext.Caps = caps;
			renderContext.RenderStateManager = device.RenderState;
			renderContext.Lights = device.Lights;
			if (enableAudio && renderContext.AudioInitialized) {
				renderContext.Listener = Audio.Listener3D;
				// Deferred audio settings are opened here and closed after EndScene; the listener
				// is committed only if Render set UsingAudio.
				Audio.BeginDeferredSettings();
			}
			else
				renderContext.Listener = null;

			device.BeginScene();
			try {
				// The gradient is drawn first and the texture after, so the texture lands on top
				// of the gradient.
				if (useGradientColors) {
					BackgroundMaterial.SetMaterial(screen, XCameraCullMode.None);
					XTextureLayer.DisableUnusedTextures(screen, 0, caps);
					// An empty corner takes the panel's BackColor property, unlike the BackColor
					// getter, which reads the panel's field.
					if (colors[0] == Color.Empty && panel != null)
						backgroundColorVertices[0].Color = panel.BackColor.ToArgb();
					else
						backgroundColorVertices[0].Color = colors[0].ToArgb();
					if (colors[1] == Color.Empty && panel != null)
						backgroundColorVertices[1].Color = panel.BackColor.ToArgb();
					else
						backgroundColorVertices[1].Color = colors[1].ToArgb();
					if (colors[2] == Color.Empty && panel != null)
						backgroundColorVertices[2].Color = panel.BackColor.ToArgb();
					else
						backgroundColorVertices[2].Color = colors[2].ToArgb();
					if (colors[3] == Color.Empty && panel != null)
						backgroundColorVertices[3].Color = panel.BackColor.ToArgb();
					else
						backgroundColorVertices[3].Color = colors[3].ToArgb();
					device.VertexFormat = CustomVertex.TransformedColored.Format;
					// Six indices make two triangles from the positions last set by
					// UpdateBackgroundVertiesBounds.
					device.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, 6, 2, backgroundIndices, true, backgroundColorVertices);
				}
				if (backgroundTexture != null) {
					// Reuses the shared material's only layer and assigns this viewport's texture
					// each frame.
					XTextureLayer l = BackgroundMaterial.Layers[0];
					l.Texture = backgroundTexture;
					// The texture is bound only when the device reports at least one texture
					// stage.
					if (screen.Caps.Caps.MaxSimultaneousTextures > 0) {
						l.SetRenderTexture(screen, 0, caps);
						l.Operation.SetColorOperation(XSimpleColorOperation.Replace);
						l.Operation.MultipassBlending.SetRenderBlending(screen, caps);
					}
					// Turns off every stage from 1 upward so leftover textures from earlier draws
					// don't blend in.
					XTextureLayer.DisableUnusedTextures(screen, 1, caps);
					BackgroundMaterial.SetMaterial(screen, XCameraCullMode.None);
					device.VertexFormat = CustomVertex.TransformedTextured.Format;
					device.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, 6, 2, backgroundIndices, true, backgroundTextureVertices);
				}
				// Subclass drawing runs inside the scene, after any background.
				Render(screen, renderContext);
			}
			finally {
				// The scene is always closed; if an exception propagates, the audio closing below
				// is skipped.
				device.EndScene();
			}
			if (enableAudio && renderContext.AudioInitialized) {
				Audio.EndDeferredSettings();
				if (renderContext.UsingAudio)
					Audio.Listener3D.CommitDeferredSettings();
			}
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected abstract void Render(XScreen screen, XRenderContext context);

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected abstract bool IsRenderable {get;}

		/// <summary>
		/// One context per viewport, reused across frames.
		/// </summary>
		private XRenderContext renderContext = new XRenderContext();
	}
}
