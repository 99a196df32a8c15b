/*
 * Holds a Direct3D surface material together with the render states used to draw with it:
 * blending, depth test and write, depth bias, culling, lighting, shading, anti-aliasing and
 * texture filtering. It also keeps an ordered collection of texture layers. Each material
 * registers itself with a material manager under a unique name when it is constructed or cloned.
 * SetMaterial pushes every state to a screen's device and checks the screen's DeviceStateCache
 * first, so a value the device already holds is not sent again. Setters lock the material itself,
 * and the layer collection locks itself and pads missing slots when read by index.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Globalization = System.Globalization;
using IO = System.IO;
using Threading = System.Threading;
using MELMEREN.XUtility;
using RENSANIA;

namespace MELMEREN.XSpace {
	using Drawing = System.Drawing;
	/// <summary>
	/// Represents a material state within the XSpace engine.
	/// 
	/// This implementation is thread safe.
	/// </summary>
	public class XMaterial : IXMaterial, ICloneable {
		/// <summary>
		/// The Direct3D and engine-level forms of the same default, counter-clockwise culling.
		/// </summary>
		public const Cull DefaultCull = Cull.CounterClockwise;
		public const XMaterialCullMode DefaultCullMode = XMaterialCullMode.CounterClockwise;

		#region Static

		/// <summary>
		/// Tests flags in fixed priority (CounterClockwise, then Clockwise, then None), treating
		/// Default as the empty set, so a value holding both Clockwise and CounterClockwise yields
		/// Cull.CounterClockwise. A value matching none of them also falls back to
		/// CounterClockwise.
		/// </summary>
		public static Cull CullModeToCull(XMaterialCullMode cull) {
			if ((cull & XMaterialCullMode.CounterClockwise) != XMaterialCullMode.Default) return Cull.CounterClockwise;
			if ((cull & XMaterialCullMode.Clockwise) != XMaterialCullMode.Default) return Cull.Clockwise;
			if ((cull & XMaterialCullMode.None) != XMaterialCullMode.Default) return Cull.None;

			return Cull.CounterClockwise;
		}
		
		/// <summary>
		/// Adjusts each entry in place; an empty array does nothing and a null array throws.
		/// </summary>
		public static void AdjustXFileMaterial(ExtendedMaterial[] material) {
			if (material == null) throw new ArgumentNullException("material");
			
			for (int i = 0, count = material.Length; i < count; ++i) {
				AdjustXFileMaterial(ref material[i]);
			}
		}
		/// <summary>
		/// Material is a value type, so it is copied out, adjusted by ref and written back. An
		/// empty texture filename becomes null, so later code needs only a null test.
		/// </summary>
		public static void AdjustXFileMaterial(ref ExtendedMaterial material) {
			Material m = material.Material3D;
			AdjustXFileMaterial(ref m);
			material.Material3D = m;
			
			if((material.TextureFilename == null) || (material.TextureFilename.Length == 0)) {
				material.TextureFilename = null;
			}
		}
		
		public static void AdjustXFileMaterial(ref Material material) {
			// Ambient takes the diffuse color, so ambient light tints the surface the same way
			// diffuse light does.
			material.Ambient = material.Diffuse;
		}

		#endregion
		
		#region Events

		/// <summary>
		/// Holds the collection's lock and uses the NoLock accessors, which expect the caller to
		/// have taken that lock. The count is read once before the loop.
		/// </summary>
		protected internal void OnAutoAnimate(double time, double timeDiff) {
			lock(layers.SyncRoot) {
				for (int i = 0, count = layers.NoLock_Count; i < count; ++i) {
					layers.NoLock_GetAt(i).OnAutoAnimate(time, timeDiff);
				}
			}
		}

		#endregion

		#region Constructor

		protected internal XMaterial(IXMaterialManager manager, string name) {
			// A null manager falls back to the default manager's single instance.
			if (manager == null) manager = XDefaultMaterialManager.Instance;

			// A duplicate name throws before any field is set or the material is registered.
			if (manager.FindMaterial(name) != null) 
				throw new ArgumentException(AssemblyResources.GetString(Globalization.CultureInfo.CurrentUICulture, "XMaterial.AlreadyExists"), "name");

			this.name = name;
			// Starts with white ambient and diffuse at alpha 0, and black specular and emissive.
			dxMaterial.AmbientColor = dxMaterial.DiffuseColor = new ColorValue(1.0f, 1.0f, 1.0f, 0.0f);
			dxMaterial.SpecularColor = dxMaterial.EmissiveColor = new ColorValue(0.0f, 0.0f, 0.0f, 0.0f);
			SpecularSharpness = 0.0f;
			textureFiltering = manager.DefaultTextureFiltering;
			manager.AddMaterial(this);
			layers = new XTextureLayerCollection(this);
		}
		public XMaterial(string name) : this(XSpace.MaterialManager, name) {}
		public XMaterial() : this(XSpace.MaterialManager, XSpace.MaterialManager.GenerateNextMaterialName()) {}
		/// <summary>
		/// Diffuse alpha below 255 turns on alpha blending here because setting DiffuseColor does
		/// not touch blending the way the Alpha setter does. For example, alpha 128 gives
		/// XBlending.Alpha.
		/// </summary>
		public XMaterial(Material material) : this() {
			AmbientColor = material.Ambient;
			DiffuseColor = material.Diffuse;
			SpecularColor = material.Specular;
			EmissiveColor = material.Emissive;
			SpecularSharpness = material.SpecularSharpness;
			if (DiffuseColor.A < 255) {
				Blending = XBlending.Alpha;
			}
		}
		/// <summary>
		/// The base constructors run first, so the material is already registered with the manager
		/// when a null container throws.
		/// </summary>
		public XMaterial(ExtendedMaterial material, IXResourceContainer textureContainer)
			: this(material.Material3D) {
			
			if (textureContainer == null) throw new ArgumentNullException("textureContainer");
			
			String nameTexture = material.TextureFilename;
			
			if((nameTexture != null) && (nameTexture.Length != 0)) {
				// A texture layer is added only for a non-empty filename, which the container
				// resolves to a resource location.
				AddLayer(new XTextureLayer(XSpace.CreateTexture(textureContainer.GetResourceLocation(material.TextureFilename))));
			}
		}

		public static XMaterial Default {
			get {
				return XSpace.MaterialManager.DefaultMaterial;
			}
		}

		/// <summary>
		/// A disposed texture throws. A null texture is passed to the layer as is, and a null name
		/// gets a generated name.
		/// </summary>
		public static XMaterial CreateTextureMaterial(string name, Texture texture) {
			if ((texture != null) && texture.Disposed) {
				throw new ObjectDisposedException("texture");
			}

			XMaterial result = (name == null) ? new XMaterial() : new XMaterial(name);
			XTextureLayer layer = new XTextureLayer(texture);
			result.AddLayer(layer);
			return result;
		}

		public static XMaterial CreateTextureMaterial(Texture texture) {
			return CreateTextureMaterial(null, texture);
		}

		#endregion
		#region Properties

		public string Name {
			get {
				return name;
			}
		}
		/// <summary>
		/// Material is a struct, so callers get a copy; changing it does not change this material.
		/// </summary>
		public Material Material {
			get {
				return dxMaterial;
			}
		}

		// COLORS ==================================================================================
		public Drawing.Color AmbientColor {
			// Getters here and in the other state properties read without locking; only the
			// setters take SyncRoot.
			get {
				return dxMaterial.Ambient;
			}
			set {
				lock(SyncRoot) {
					dxMaterial.Ambient = value;
				}
			}
		}
		public bool AntiAlias {
			get {
				return antiAlias;
			}
			set {
				lock(SyncRoot) {
					antiAlias = value;
				}
			}
		}
		public Drawing.Color DiffuseColor {
			get {
				return dxMaterial.Diffuse;
			}
			set {
				lock(SyncRoot) {
					dxMaterial.Diffuse = value;
				}
			}
		}
		/// <summary>
		/// SyncRoot is the material itself, so lock(m) and m's lock(SyncRoot) use the same monitor.
		/// </summary>
		public object SyncRoot {
			get {
				return this;
			}
		}
		public Drawing.Color EmissiveColor {
			get {
				return dxMaterial.Emissive;
			}
			set {
				lock(SyncRoot) {
					dxMaterial.Emissive = value;
				}
			}
		}
		public Drawing.Color SpecularColor {
			get {
				return dxMaterial.Specular;
			}
			set {
				lock(SyncRoot) {
					dxMaterial.Specular = value;
				}
			}
		}
		public float SpecularSharpness {
			get {
				return dxMaterial.SpecularSharpness;
			}
			set {
				lock(SyncRoot) {
					dxMaterial.SpecularSharpness = value;
				}
			}
		}
		/// <summary>
		/// Alpha lives in the diffuse color. Writing it keeps the RGB channels and also sets
		/// blending: 255 gives None and any other value, such as 200, gives Alpha.
		/// </summary>
		public byte Alpha {
			get {
				Drawing.Color color = dxMaterial.Diffuse;
				return color.A;
			}
			set {
				lock(SyncRoot) {
					dxMaterial.Diffuse = Drawing.Color.FromArgb(value, dxMaterial.Diffuse);

					if (value == 255)
						blending = XBlending.None;
					else
						blending = XBlending.Alpha;
				}
			}
		}
		/// <summary>
		/// Changes only the diffuse alpha as a float in the 0–1 range; unlike Alpha it leaves
		/// blending as it is.
		/// </summary>
		public float AlphaF {
			get {
				return dxMaterial.DiffuseColor.Alpha;
			}
			set {
				lock (SyncRoot) {
					ColorValue newColor = dxMaterial.DiffuseColor;
					dxMaterial.DiffuseColor = new ColorValue(newColor.Red, newColor.Green, newColor.Blue, value);
				}
			}
		}
		public void ModulateColors(Drawing.Color filter) {
			// Replaces the whole surface material with the result of modulating it by filter.
			dxMaterial = XSpaceUtility.MaterialModulateColors(dxMaterial, filter);
		}

		// SHADING =================================================================================
		public ShadeMode ShadeMode {
			get {
				return shadeMode;
			}
			set {
				lock(SyncRoot) {
					shadeMode = value;
				}
			}
		}

		// CULLING =================================================================================
		public XMaterialCullMode CullMode {
			get {
				return cullMode;
			}
			set {
				lock(SyncRoot) {
					cullMode = value;
				}
			}
		}
		/// <summary>
		/// If the camera maps to Default, the material's mode is used; a forced camera mode wins
		/// outright; otherwise the flags both share are kept. For example,
		/// Clockwise|CounterClockwise and camera Clockwise give Clockwise, while disjoint modes
		/// keep the material's. A result still Default falls back to the manager's DefaultCullMode.
		/// </summary>
		public static Cull CombineCull(XMaterialCullMode cullMode, XCameraCullMode cameraCullMode) {
			// calc camera mode
			bool forceCameraCull = ((cameraCullMode & XCameraCullMode.Force) != XCameraCullMode.Default);
			XMaterialCullMode camera = XCamera.CullModeToMaterialCullMode(cameraCullMode);

			// combine
			XMaterialCullMode combined;
			if (camera == XMaterialCullMode.Default) {
				combined = cullMode;
			}
			else if (forceCameraCull) {
				combined = camera;
			}
			else {
				combined = (cullMode & camera);
				if (combined == XMaterialCullMode.Default) {
					combined = cullMode;
				}
			}

			// convert to d3d
			return CullModeToCull((combined == XMaterialCullMode.Default) ? XSpace.MaterialManager.DefaultCullMode : combined);
		}
		public Cull GetCombinedCull(XCameraCullMode cameraCullMode) {
			return CombineCull(CullMode, cameraCullMode);
		}
		public Cull GetCombinedCull() {
			// Passes XCameraCullMode.Material, so the result depends on what XCamera maps that
			// value to.
			return GetCombinedCull(XCameraCullMode.Material);
		}

		// OTHER ===================================================================================
		public bool Lighting {
			get {
				return lighting;
			}
			set {
				lock(SyncRoot) {
					lighting = value;
				}
			}
		}
		public XBlending Blending {
			get {
				return blending;
			}
			set {
				lock(SyncRoot) {
					blending = value;
				}
			}
		}
		public bool IsTransparent {
			get {
				// Any blending other than None counts as transparent.
				return (Blending != XBlending.None);
			}
		}
		public bool DepthCheck {
			get {
				return depthCheck;
			}
			set {
				lock(SyncRoot) {
					depthCheck = value;
				}
			}
		}
		public bool DepthWrite {
			get {
				return depthWrite;
			}
			set {
				lock(SyncRoot) {
					depthWrite = value;
				}
			}
		}
		public Compare DepthCheckFunction {
			get {
				return depthCheckFunction;
			}
			set {
				lock(SyncRoot) {
					depthCheckFunction = value;
				}
			}
		}
		public float DepthBias {
			get {
				return depthBias;
			}
			set {
				lock(SyncRoot) {
					depthBias = value;
				}
			}
		}
		public XTextureFiltering TextureFiltering {
			get {
				return textureFiltering;
			}
			set {
				lock(SyncRoot) {
					textureFiltering = value;
				}
			}
		}

		#endregion
		#region Methods

		// SURFACE =================================================================================
		public bool CompareSurfaceColors(XMaterial m) {
			// Reads the other material under its own lock, then compares under this one; the two
			// locks are never held together.
			Material other;
			lock(m) {
				other = m.dxMaterial;
			}
			lock(SyncRoot) {
				return (dxMaterial == other);
			}
		}
		/// <summary>
		/// The material is sent only when it differs from the cache's LastMaterial. The cache is
		/// then updated so the same values are skipped next time.
		/// </summary>
		public void SetRenderSurfaceColor(XScreen screen, XDeviceCaps caps) {
			if (screen == null) throw new ArgumentNullException("screen");

			XScreen.DeviceStateCache state = screen.DeviceState;
			if (dxMaterial != state.LastMaterial) {
				screen.device.Material = dxMaterial;
				state.LastMaterial = dxMaterial;
			}
		}

		// BLENDING ================================================================================
		public bool CompareBlending(XMaterial m) {
			if (m == null) throw new ArgumentNullException("m");
			// Takes this material's lock, then m's, and compares with XBlending.Compare.
			lock(SyncRoot) { lock(m) {
				return blending.Compare(m.blending);
			} }
		}
		public void SetRenderBlending(XScreen screen, XDeviceCaps caps) {
			lock(SyncRoot) {
				blending.SetRenderBlending(screen, caps);
			}
		}

		// DEPTH MODE ==============================================================================
		public bool CompareDepthMode(XMaterial m) {
			// Depth modes are equal when the check flag, compare function and write flag all
			// match; depth bias is not part of this and is set separately.
			if (m == null) throw new ArgumentNullException("m");
			lock(SyncRoot) { lock(m) {
				return (depthCheck == m.depthCheck	&&
						depthCheckFunction == m.depthCheckFunction	&&
						depthWrite == m.depthWrite);
			} }
		}
		/// <summary>
		/// Each of the three depth states is checked against the cache on its own. Device and cache
		/// are written only for the ones that changed.
		/// </summary>
		public void SetRenderDepthMode(XScreen screen, XDeviceCaps caps) {
			if (screen == null) throw new ArgumentNullException("screen");

			lock(SyncRoot) {
				RenderStateManager state = screen.Device.RenderState;
				XScreen.DeviceStateCache cache = screen.DeviceState;

				if (cache.LastZBufferEnable != depthCheck) {
					state.ZBufferEnable = depthCheck;
					cache.LastZBufferEnable = depthCheck;
				}

				if (cache.LastZBufferWriteEnable != depthWrite) {
					cache.LastZBufferWriteEnable = depthWrite;
					state.ZBufferWriteEnable = depthWrite;
				}
				if (cache.LastZBufferFunction != depthCheckFunction) {
					cache.LastZBufferFunction = depthCheckFunction;
					state.ZBufferFunction = depthCheckFunction;
				}
			}
		}

		// DEPTH BIAS ==============================================================================
		public static void SetDepthBias(XScreen screen, XDeviceCaps caps, float bias) {
			if (screen == null) throw new ArgumentNullException("screen");
			if (caps == null) throw new ArgumentNullException("caps");
			if (caps.RasterCaps.SupportsDepthBias && screen.DeviceState.LastDepthBias != bias) {
				screen.DeviceState.LastDepthBias = bias;
				screen.Device.RenderState.DepthBias = bias;
			}
		}
		/// <summary>
		/// Without multisampling, neither the device state nor the cache is changed, so antiAlias
		/// has no effect then.
		/// </summary>
		public void SetRenderMultiSampleAntiAlias(XScreen screen, XDeviceCaps caps) {
			if (screen == null) throw new ArgumentNullException("screen");
			if (screen.Device.PresentationParameters.MultiSample != MultiSampleType.None) {	// multisampling must be active for blending states to work
				if (screen.DeviceState.LastMultiSampleAntiAlias != antiAlias) {
					screen.Device.RenderState.MultiSampleAntiAlias = antiAlias;
					screen.DeviceState.LastMultiSampleAntiAlias = antiAlias;
				}
			}
		}
		public void SetRenderDepthBias(XScreen screen, XDeviceCaps caps) {
			lock(SyncRoot) {
				SetDepthBias(screen, caps, depthBias);
			}
		}

		// CULL ====================================================================================
		public void SetRenderCullMode(XScreen screen, XDeviceCaps caps, Cull cull) {
			if (screen == null) throw new ArgumentNullException("screen");

			lock(SyncRoot) {
				if (screen.DeviceState.LastCullMode != cull) {
					screen.DeviceState.LastCullMode = cull;
					screen.Device.RenderState.CullMode = cull;
				}
			}
		}

		// LIGHTING ================================================================================
		public void SetRenderLighting(XScreen screen, XDeviceCaps caps) {
			if (screen == null) throw new ArgumentNullException("screen");

			lock(SyncRoot) {
				// Lighting is written to the device only when it differs from the cached value.
				if (screen.DeviceState.LastLighting != lighting) {
					screen.device.RenderState.Lighting = lighting;
					screen.DeviceState.LastLighting = lighting;
				}
			}
		}

		// SHADE MODE ==============================================================================
		public void SetRenderShadeMode(XScreen screen, XDeviceCaps caps) {
			if (screen == null) throw new ArgumentNullException("screen");

			lock(SyncRoot) {
				// Shade mode follows the same cache check: device and cache change only on a new
				// value.
				if (screen.DeviceState.LastShadeMode != shadeMode) {
					screen.DeviceState.LastShadeMode = shadeMode;
					screen.Device.RenderState.ShadeMode = shadeMode;
				}
			}
		}

		// TEXTURE FILTERING =======================================================================
		public void SetRenderTextureFiltering(XScreen screen, XDeviceCaps caps) {
			lock(SyncRoot) {
				// The filtering object gets the current layer count along with the screen and
				// caps.
				textureFiltering.SetRenderTextureFiltering(screen, caps, layers.Count);
			}
		}

		// SETUP ===================================================================================
		internal void SetMaterial(XScreen screen, XCameraCullMode cameraCull) {
			// The screen is required; its caps are read once and shared by every state setter
			// below.
			if (screen == null) throw new ArgumentNullException("screen");

			lock(SyncRoot) {
				XDeviceCaps caps = screen.Caps;

				// correct materials state
				SetRenderSurfaceColor(screen, caps);
				SetRenderBlending(screen, caps);
				SetRenderDepthMode(screen, caps);
				SetRenderCullMode(screen, caps, GetCombinedCull(cameraCull));
				SetRenderLighting(screen, caps);
				SetRenderMultiSampleAntiAlias(screen, caps);
				SetRenderShadeMode(screen, caps);
				// With no previous material recorded, there is nothing to compare, so filtering is
				// always sent. After that it is sent only when it differs from the last material's
				// filtering, not from a cached device value.
				if (screen.DeviceState.LastRenderMaterial == null) {
					// don't compare here
					SetRenderTextureFiltering(screen, caps);
				}
				else if (!TextureFiltering.Equals(screen.DeviceState.LastRenderMaterial.TextureFiltering)) {
					SetRenderTextureFiltering(screen, caps);
				}
			}

			// Recorded after the lock is released; the next SetMaterial compares its texture
			// filtering against this material.
			screen.DeviceState.LastRenderMaterial = this;
		}

		#endregion
		#region Cloning

		object ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// The name is built from a fresh generated name and the source name, so a generated name G
		/// and source Stone give "G (copy of Stone)".
		/// </summary>
		public XMaterial Clone() {
			lock(SyncRoot) {
				return Clone(String.Format(Globalization.CultureInfo.InvariantCulture, "{0} (copy of {1})", XSpace.MaterialManager.GenerateNextMaterialName(), Name));
			}
		}
		/// <summary>
		/// A duplicate name throws before copying. MemberwiseClone copies every field shallowly,
		/// then layers is replaced by a deep copy owned by the clone so the two materials do not
		/// share layers. Other reference-typed fields stay shared.
		/// </summary>
		public XMaterial Clone(string name) {
			lock(SyncRoot) {
				IXMaterialManager manager = XSpace.MaterialManager;
				if (manager.FindMaterial(name) != null) 
					throw new ArgumentException(AssemblyResources.GetString(Globalization.CultureInfo.CurrentUICulture, "XMaterial.AlreadyExists"), "name");

				XMaterial clone = (XMaterial)MemberwiseClone();
				clone.name = name;
				clone.layers = layers.Clone(clone);
				manager.AddMaterial(clone);
				return clone;
			}
		}

		#endregion

		#region Fields

		internal string name;

		/// <summary>
		/// Surface colors and specular sharpness; every color and alpha property reads and writes
		/// this struct.
		/// </summary>
		private Material dxMaterial;
		/// <summary>
		/// On by default, but only sent to the device when multisampling is active.
		/// </summary>
		internal bool antiAlias = true;
		internal XMaterialCullMode cullMode;
		internal ShadeMode shadeMode = ShadeMode.Gouraud;
		internal bool lighting = true;
		internal XBlending blending = XBlending.None;
		internal bool depthCheck = true;
		internal bool depthWrite = true;
		internal Compare depthCheckFunction = Compare.LessEqual;
		/// <summary>
		/// Zero unless set; used by SetRenderDepthBias.
		/// </summary>
		internal float depthBias;
		internal XTextureFiltering textureFiltering;

		/// <summary>
		/// Created by the constructor and replaced by Clone.
		/// </summary>
		internal XTextureLayerCollection layers;

		#endregion
		#region Layers

		public XTextureLayerCollection Layers {
			get {
				return layers;
			}
		}

		public void AddLayer(XTextureLayer layer) {
			Layers.Add(layer);
		}

		#endregion
	}

	/// <summary>
	/// A list of texture layers for one owning material. Every public member locks the collection
	/// itself, and the object-typed IList members check the type before delegating to the typed
	/// ones.
	/// </summary>
	public class XTextureLayerCollection : System.Collections.IList {
		#region Construction

		internal XMaterial owner;
		internal FastArray<XTextureLayer> list = new FastArray<XTextureLayer>(2);
		protected internal XTextureLayerCollection(XMaterial owner) {
			this.owner = owner;
		}

		#endregion
		#region Access

		/// <summary>
		/// For indices 0–8, reading pads the list with new layers using coordinate index 0. Reading
		/// index 3 of a one-layer collection grows Count to 4. Negative indices throw, and indices
		/// from 9 up go straight to the list.
		/// </summary>
		public XTextureLayer this[int index] {
			get {
				XTextureLayer result;
				lock(SyncRoot) {
					if (index < 9) {
						if (index < 0)
							throw new ArgumentOutOfRangeException("index", index, String.Empty);
						while (index >= list.Count) {
							XTextureLayer layer = new XTextureLayer();
							layer.coordinateIndex = 0;
							list.Add(layer);
						}
					}
					result = list[index];
				}
				return result;
			}
			// Reading this[index] first pads the list, so assigning slot 5 of an empty collection
			// creates slots 0–5 before slot 5 is replaced. The lock is re-entrant, so the nested
			// read is allowed.
			set {
				lock(SyncRoot) {
					XTextureLayer layer = this[index];
					list[index] = value;
				}
			}
		}

		// NO LOCK
		internal XTextureLayer NoLock_GetAt(int index) {
			return list[index];
		}

		internal int NoLock_Count {
			get {
				return list.Count;
			}
		}

		/// <summary>
		/// Returns the index the layer landed at, which is the count before adding.
		/// </summary>
		public int Add(XTextureLayer value) {
			int result;
			lock(SyncRoot) {
				result = list.Count;
				list.Add(value);
			}
			return result;
		}

		public int IndexOf(XTextureLayer value) {
			int result;
			lock(SyncRoot) {
				result = list.IndexOf(value);
			}
			return result;
		}

		public void Insert(int index, XTextureLayer value) {
			lock(SyncRoot) {
				list.Insert(index, value);
			}
		}

		public void Remove(XTextureLayer value) {
			lock(SyncRoot) {
				list.Remove(value);
			}
		}

		public bool Contains(XTextureLayer value) {
			bool result;
			lock(SyncRoot) {
				result = list.Contains(value);
			}
			return result;
		}

		/// <summary>
		/// Null also fails this check, because the is test is false for null.
		/// </summary>
		protected virtual void OnValidate(Object value) {
			if (!(value is XTextureLayer))
				throw new ArgumentException(AssemblyResources.GetString(Globalization.CultureInfo.CurrentUICulture, "XTextureLayerCollection.ValueType"), "value");
		}

		public bool IsReadOnly {
			get {
				bool result;
				lock(SyncRoot) {
					result = list.IsReadOnly;
				}
				return result;
			}
		}

		object System.Collections.IList.this[int index] {
			get {
				return this[index];
			}
			set {
				lock(SyncRoot) {
					OnValidate(value);
					this[index] = (XTextureLayer)value;
				}
			}
		}

		public void RemoveAt(int index) {
			lock(SyncRoot) {
				list.RemoveAt(index);
			}
		}

		public XTextureLayer[] ToArray() {
			XTextureLayer[] result;
			lock(SyncRoot) {
				result = list.ToArray();
			}
			return result;
		}

		void System.Collections.IList.Insert(int index, object value) {
			lock(SyncRoot) {
				OnValidate(value);
				Insert(index, (XTextureLayer)value);
			}
		}
		void System.Collections.IList.Remove(object value) {
			lock(SyncRoot) {
				OnValidate(value);
				Remove((XTextureLayer)value);
			}
		}
		bool System.Collections.IList.Contains(object value) {
			bool result;
			lock(SyncRoot) {
				OnValidate(value);
				result = Contains((XTextureLayer)value);
			}
			return result;
		}

		public void Clear() {
			lock(SyncRoot) {
				list.Clear(false);
			}
		}

		int System.Collections.IList.IndexOf(object value) {
			int result;
			lock(SyncRoot) {
				OnValidate(value);
				result = IndexOf((XTextureLayer)value);
			}
			return result;
		}

		int System.Collections.IList.Add(object value) {
			int result;
			lock(SyncRoot) {
				OnValidate(value);
				result = Add((XTextureLayer)value);
			}
			return result;
		}

		#endregion
		#region Properties

		public bool IsFixedSize {
			get {
				bool result;
				lock(SyncRoot) {
					result = list.IsFixedSize;
				}
				return result;
			}
		}

		/// <summary>
		/// Always true, because every member locks SyncRoot.
		/// </summary>
		public bool IsSynchronized {
			get {
				return true;
			}
		}

		public int Count {
			get {
				int result;
				lock(SyncRoot) {
					result = list.Count;
				}
				return result;
			}
		}

		/// <summary>
		/// Copies list.Count layers into array starting at index.
		/// </summary>
		public void CopyTo(Array array, int index) {
			lock(SyncRoot) {
				XTextureLayer[] items = list.ToArray();
				Array.Copy(items, 0, array, index, list.Count);
			}
		}

		/// <summary>
		/// Inserts this collection's layers, not copies of them, at consecutive positions from
		/// index in the target.
		/// </summary>
		public void CopyTo(XTextureLayerCollection collection, int index) {
			if (collection == null) throw new ArgumentNullException("collection");

			int offset = 0;
			lock(SyncRoot) {
				foreach(XTextureLayer layer in this) {
					collection.Insert(index + offset++, layer);
				}
			}
		}

		public Object SyncRoot {
			get {
				return this;
			}
		}

		#endregion
		#region Enumeration

		public System.Collections.IEnumerator GetEnumerator() {
			System.Collections.IEnumerator result;
			lock(SyncRoot) {
				result = list.GetEnumerator();
			}
			return result;
		}

		#endregion
		#region Cloning

		/// <summary>
		/// The copied list gets its own layers: each slot is replaced by a clone of the source
		/// layer. Since i stays below Count, reading this[i] never pads the list.
		/// </summary>
		protected internal XTextureLayerCollection Clone(XMaterial newOwner) {
			lock(SyncRoot) {
				XTextureLayerCollection result = (XTextureLayerCollection)this.MemberwiseClone();
				result.owner = newOwner;
				result.list = this.list.Clone();

				for (int i = 0, count = this.Count; i < count; ++i) {
					result[i] = this[i].Clone();
				}
				return result;
			}
		}

		#endregion
	}
}
