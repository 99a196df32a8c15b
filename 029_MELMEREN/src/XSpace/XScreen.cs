/*
 * Owns one Direct3D device for a display adapter and shares it among the XViewportPanel controls
 * that register with it. The constructor creates a windowed device that presents to a focus
 * window. That window is a hidden native window until the first panel's form takes over, and it
 * falls back to the hidden window when the last panel leaves. The back buffer grows to the largest
 * registered panel. Render and PaintControl draw the panels after running any deferred post-reset
 * work, and after device loss they retry resets with a counter that gives up after ten tries.
 * Full-screen switching rewrites the shared presentation parameters, resets the device and saves
 * or restores the host form's menu, border, position and size. Methods that take both locks take
 * SyncRoot first and then the reader/writer lock (StartCSF/EndCSF); mode switches take the writer
 * side and rendering takes the reader side.
 */
namespace MELMEREN.XSpace {
using System;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Reflection;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using RENSANIA;
using MELMEREN.XUtility;
using MELMEREN.Activation;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Color = System.Drawing.Color;
using Window = System.Windows.Forms.Control;
using System.Diagnostics;

/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/XScreen.class/*' />
[LicenseProvider(typeof(MELMERENLicenseProvider))]
public sealed class XScreen : XDisposableObject {
	#region Construction/Destruction
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/ctor/*' />
	internal XScreen(AdapterInformation adapter) {
		if (adapter == null) throw new ArgumentNullException("adapter");
		// The static GenerateNoLicense flag is raised only around this Validate call. A null
		// license afterwards becomes a LicenseException, so no device is created without a
		// license.
		MELMERENLicense.GenerateNoLicense = true;
		license = (MELMERENLicense)LicenseManager.Validate(typeof(XScreen), this);
		MELMERENLicense.GenerateNoLicense = false;
		if (license == null) throw new LicenseException(GetType());
		
		// initialize values
		this.adapter = adapter;
		// The desktop mode seen at construction is kept so that FillInitialDisplayMode can fill
		// any zero fields of a requested mode from it, even after a full-screen switch has changed
		// the adapter's current mode.
		initialMode = this.adapter.CurrentDisplayMode;

		// register application events
		System.Windows.Forms.Application.ApplicationExit += Application_ApplicationExit;
		// Both handlers take no action. They are removed again in Dispose, so that the static
		// Application events do not keep this instance alive.
		System.Windows.Forms.Application.ThreadExit += Application_ThreadExit;
		
		// create device initialy as windowed
		CreateWindowedDevice();
	}
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/Dispose/*' />
	protected override void Dispose(bool disposing) {
		// Teardown order matters. The sprites go first, then fonts and device objects are released
		// through XSpace while the device still exists, then this screen is unregistered, and only
		// then is the device unhooked and disposed. base.Dispose runs in finally, so the base
		// cleanup happens even if a step above throws.
		try {
			if (!IsDisposed && disposing) {
				// dispose contexts
				if (textContext != null) {
					textContext.Dispose();
					textContext = null;
				}
				if (backgroundContext != null) {
					backgroundContext.Dispose();
					backgroundContext = null;
				}
				
				// dispose base objects
				if (device != null) {
					XSpace.DisposeFonts(device);
					XSpace.DisposeDeviceObjects(device);
				}
				XSpace.Unregister(this);
				if (device != null) {
					// The four handlers are detached before device.Dispose, so events raised
					// during disposal never reach this half-torn-down screen.
					device.DeviceLost -= OnDeviceLost;
					device.DeviceReset -= OnDeviceReset;
					device.DeviceResizing -= OnDeviceResizing;
					device.Disposing -= OnDeviceDisposing;
					device.Dispose();
					// This matches the SuppressFinalize calls made at creation, so the device is
					// released only here and never by a finalizer.
					GC.SuppressFinalize(device);
				}
				device = null;

				// When the focus window is the hidden native window rather than a Form,
				// DettachForm finds no Form and does nothing.
				DettachForm(focusForm);
				if (fakeForm != null) fakeForm.Dispose();
				fakeForm = null;
				
				if (license != null) license.Dispose();
				
				// deregister events
				System.Windows.Forms.Application.ApplicationExit -= Application_ApplicationExit;
				System.Windows.Forms.Application.ThreadExit -= Application_ThreadExit;
			}
		}
		finally {
			base.Dispose(disposing);
		}
	}
	#endregion
	
	#region Other properties
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/Device/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public Device Device { get { return device; } }

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/Caps/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public XDeviceCaps Caps { get { return caps; } }
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/Adapter/*' />
	public AdapterInformation Adapter { get { return adapter; } }
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/VertexBufferUsage/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public Usage VertexBufferUsage { get { return vertexBufferUsage; } }

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/IndexBufferUsage/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public Usage IndexBufferUsage { get { return vertexBufferUsage; } }
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/MeshCreationFlags/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public MeshFlags MeshCreationFlags {
		// Managed is always set. SoftwareProcessing is added when the vertex-buffer usage carries
		// that bit, which is set for a hardware device without hardware vertex processing and for
		// the software and reference fallbacks.
		get {
			MeshFlags flags = MeshFlags.Managed;
			if ((VertexBufferUsage & Usage.SoftwareProcessing) == Usage.SoftwareProcessing) {
				flags |= MeshFlags.SoftwareProcessing;
			}
			return flags;
		}
	}
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceReseted/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public bool DeviceReseted {
		// A lost device reports false even when it is alive. Otherwise the result is true only for
		// an existing, undisposed device.
		get {
			if (deviceLost) return false;
			return device != null && !device.Disposed;
		}
	}
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/CheckDevicePrepared/*' />
	public void CheckDevicePrepared() {
		// A missing or disposed device throws, but a lost or not-yet-reset device only writes a
		// trace warning, so callers may still go on to call into DirectX.
		if (device == null) throw new InvalidOperationException(
			"Device is not created.");
		if (device.Disposed) throw new InvalidOperationException(
			"Device is disposed.");
		if (!DeviceReseted) Trace.WriteLine(
			"Warning: Device is not reseted or is lost. Calling DirectX layer could failed.");
	}
		
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureMipMapUsage/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public Usage TextureMipMapUsage { get { return textureMipMapUsage; } }

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureDefaultMipMapLevel/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public int TextureDefaultMipMapLevel {
		// Returns -1 when the driver cannot auto-generate mipmaps (usage None) and 0 when it can,
		// following textureMipMapUsage as set in OnDeviceCreated.
		get {
			if (textureMipMapUsage == Usage.None) return -1;
			return 0;
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureAutoGenFilter/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public TextureFilter TextureAutoGenFilter { get { return textureAutoGenFilter; } }
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextContext/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public Sprite TextContext {
		// The sprite is created lazily under contextSync, so concurrent first calls share one
		// instance. If CheckDevicePrepared throws, no sprite is created and the next call tries
		// again. Dispose releases the sprite.
		get {
			Sprite result;
			lock (contextSync) {
				if (textContext == null) {
					CheckDevicePrepared();
					textContext = new Sprite(device);
				}
				result = textContext;
			}
			return result;
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/BackgroundContext/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public Sprite BackgroundContext {
		// This works the same way as TextContext but keeps a separate Sprite instance, so text and
		// background drawing do not share sprite state.
		get {
			Sprite result;
			lock (contextSync) {
				if (backgroundContext == null) {
					CheckDevicePrepared();
					backgroundContext = new Sprite(device);
				}
				result = backgroundContext;
			}
			return result;
		}
	}
	
	/// <summary>
	/// Every field receives Int32.MaxValue, a value outside the normal enum ranges, which marks the
	/// sampler stage as unknown in the cache. No device value is read into it.
	/// </summary>
	internal void GetSamplerState(Device d, int i, SamplerState state) {
		state.AddressU = (TextureAddress)Int32.MaxValue;
		state.AddressV = (TextureAddress)Int32.MaxValue;
		state.BorderColorValue = Int32.MaxValue;
		state.MinFilter = (TextureFilter)Int32.MaxValue;
		state.MipFilter = (TextureFilter)Int32.MaxValue;
		state.MaxAnisotropy = Int32.MaxValue;
		state.MagFilter = (TextureFilter)Int32.MaxValue;
	}
	
	/// <summary>
	/// The stage's TextureState is fetched, but the cache fields receive -1 or NaN markers. NaN
	/// never compares equal to any float, including itself, so the bump-environment values always
	/// count as changed.
	/// </summary>
	internal void GetTextureState(Device d, int i, TextureState state) {
		Microsoft.DirectX.Direct3D.TextureState stageState = d.TextureState[i];
		state.ColorArgument0 = (TextureArgument)(-1);
		state.ColorArgument1 = (TextureArgument)(-1);
		state.LastBumpEnvironmentMaterial00 = Single.NaN;
		state.LastBumpEnvironmentMaterial01 = Single.NaN;
		state.LastBumpEnvironmentMaterial10 = Single.NaN;
		state.LastBumpEnvironmentMaterial11 = Single.NaN;
		state.LastBumpEnvironmentLuminanceScale = Single.NaN;
		state.LastBumpEnvironmentLuminanceOffset = Single.NaN;
		state.ColorArgument2 = (TextureArgument)(-1);
		state.TextureCoordinateIndex = (-1);
		state.TextureTransform = (TextureTransform)(-1);
		state.AlphaArgument0 = (TextureArgument)(-1);
		state.AlphaArgument1 = (TextureArgument)(-1);
		state.AlphaArgument2 = (TextureArgument)(-1);
		state.ColorOperation = (TextureOperation)(-1);
		state.AlphaOperation = (TextureOperation)(-1);
	}
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceState/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public DeviceStateCache DeviceState { get { return deviceStateCache; } }

	/// <summary>
	/// Runs from PerformDeviceReset after each reset. The cache object and its state arrays are
	/// created once and their entries are reused, while LastTextures is rebuilt every time. Render
	/// states either get a sentinel (MaxValue, NaN, Color.Empty, null) or are written to the device
	/// and the cache together, so both sides agree.
	/// </summary>
	internal void ResetDeviceStateCache() {
		if (deviceStateCache == null) {
			deviceStateCache = new DeviceStateCache();
		}
		// reset texture states
		int MaxSimultaneousTextures = caps.Caps.MaxSimultaneousTextures;
		// A fresh array holds null for every stage, so SetTexture's equality check fails for any
		// real texture and binds it again after the reset.
		deviceStateCache.LastTextures = new Microsoft.DirectX.Direct3D.Texture[MaxSimultaneousTextures];
		if (deviceStateCache.TextureState == null) {
			deviceStateCache.TextureState = new TextureState[MaxSimultaneousTextures];
		}
		for (int i = 0; i < MaxSimultaneousTextures; i++) {
			TextureState state = deviceStateCache.TextureState[i];
			if (state == null) {
				state = new TextureState();
				deviceStateCache.TextureState[i] = state;
			}
			GetTextureState(device, i, state);		
		}
		
		// reset sampler states
		if (deviceStateCache.SamplerState == null) {
			deviceStateCache.SamplerState = new SamplerState[MaxSimultaneousTextures];
		}
		for (int i = 0; i < MaxSimultaneousTextures; i++) {
			SamplerState state = deviceStateCache.SamplerState[i];
			if (state == null) {
				state = new SamplerState();
				deviceStateCache.SamplerState[i] = state;
			}
			GetSamplerState(device, i, state);		
		}
		
		// reset device state cache
		RenderStateManager rs = device.RenderState;
		deviceStateCache.LastFillMode = (FillMode)Int32.MaxValue;
		deviceStateCache.LastShadeMode = (ShadeMode)Int32.MaxValue;
		deviceStateCache.LastSourceBlend = (Blend)Int32.MaxValue;
		deviceStateCache.LastDestinationBlend = (Blend)Int32.MaxValue;
		// Z-buffering, Z writes, lighting, normal normalization, multisampling and fog are
		// switched off on the device, and the cache records false, so the cached value matches the
		// hardware from this point on.
		rs.ZBufferEnable = false;
		deviceStateCache.LastZBufferEnable = false;
		deviceStateCache.LastZBufferFunction = (Compare)Int32.MaxValue;
		rs.ZBufferWriteEnable = false;
		deviceStateCache.LastZBufferWriteEnable = false;
		rs.Lighting = false;
		deviceStateCache.LastLighting = false;
		deviceStateCache.LastAmbient = Color.Empty;
		deviceStateCache.LastRenderMaterial = null;
		deviceStateCache.LastTextureCount = 0;
		deviceStateCache.SoftwareVertexProcessing = device.SoftwareVertexProcessing;
		// MaxValue is not a real transform count, so the cached count never matches a request
		// until one is applied.
		deviceStateCache.LastTransformCount = Int32.MaxValue;
		rs.NormalizeNormals = false;
		deviceStateCache.LastNormalizeNormals = false;
		deviceStateCache.LastVertexBlend = (VertexBlend)Int32.MaxValue;
		deviceStateCache.LastCullMode = (Cull)Int32.MaxValue;
		// A default Material has every component zero and serves as the starting cached material.
		deviceStateCache.LastMaterial = new Material();
		deviceStateCache.LastDepthBias = Single.NaN;
		rs.MultiSampleAntiAlias = false;
		deviceStateCache.LastMultiSampleAntiAlias = false;
		deviceStateCache.LastFogColor = Color.Empty;
		deviceStateCache.LastFogDensity = Single.NaN;
		rs.FogEnable = false;
		deviceStateCache.LastFogEnable = false;
		deviceStateCache.LastFogEnd = Single.NaN;
		deviceStateCache.LastFogTableMode = (FogMode)Int32.MaxValue;
		deviceStateCache.LastFogStart = Single.NaN;
		deviceStateCache.LastFogVertexMode = (FogMode)Int32.MaxValue;
	}
	#endregion
	
	#region Base/Control device members
	private MELMERENLicense license;
	internal AdapterInformation adapter;
	internal DisplayMode initialMode;
	/// <summary>
	/// This single PresentParameters instance is changed in place by device creation, full-screen
	/// and windowed switches, resizes and focus-window changes, and every Reset passes it as it
	/// currently stands.
	/// </summary>
	internal PresentParameters presentParameters = new PresentParameters();
	internal Device device;
	/// <summary>
	/// Set by Render when drawing throws and by DeviceResizeFailed. Cleared only by a CheckDevice
	/// pass that succeeds, which also zeroes tryCounter.
	/// </summary>
	private bool deviceLost;
	internal XDeviceCaps caps;

	internal Usage vertexBufferUsage;
	internal Usage textureMipMapUsage;
	internal TextureFilter textureAutoGenFilter;

	internal bool fullScreen;
	internal DisplayMode fullScreenMode;
	internal XViewportPanel fullScreenControl;

	/// <summary>
	/// Starts at minSize (100x100) and only grows in OnControlSizeChanged. A failed resize sets it
	/// back to lastValidSize.
	/// </summary>
	internal Size size = minSize;
	/// <summary>
	/// The public Size property reports this value. It stays Empty until the first ResizeDevice
	/// succeeds.
	/// </summary>
	private Size lastValidSize = Size.Empty;
	private ReaderWriterLock locker = new ReaderWriterLock();
	/// <summary>
	/// Holds the registered XViewportPanel instances. Iteration and changes lock controls.SyncRoot,
	/// always taken after SyncRoot.
	/// </summary>
	internal ArrayList controls = new ArrayList();

	/// <summary>
	/// Set at the start of ResetDevice and cleared only after a Reset call returns, so it stays
	/// true if all three attempts throw.
	/// </summary>
	private bool deviceReseting;
	/// <summary>
	/// The thread that created the device. ResetDevice refuses to run on any other thread, and
	/// InvokeResetDevice returns false there instead.
	/// </summary>
	private Thread threadOwner;
	/// <summary>
	/// Set whenever the device raises DeviceReset. Render and PaintControl check it and call
	/// PerformDeviceReset before drawing.
	/// </summary>
	private bool deviceNeedsReset;
	private bool resetDeviceWhenLastControlRemoved;

	/// <summary>
	/// A private lock used only for the lazy sprite creation, kept apart from SyncRoot.
	/// </summary>
	private object contextSync = new object();
	private Sprite textContext;
	private Sprite backgroundContext;
	private DeviceStateCache deviceStateCache;
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.class/*' />
	public class SamplerState {
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.BorderColorValue/*' />
		public int BorderColorValue;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.AddressU/*' />
		public TextureAddress AddressU;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.AddressV/*' />
		public TextureAddress AddressV;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.MinFilter/*' />
		public TextureFilter MinFilter;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.MagFilter/*' />
		public TextureFilter MagFilter;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.MipFilter/*' />
		public TextureFilter MipFilter;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SamplerState.MaxAnisotropy/*' />
		public int MaxAnisotropy;
	}
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.class/*' />
	public class TextureState {
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.ColorArgument0/*' />
		public TextureArgument ColorArgument0;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.ColorArgument1/*' />
		public TextureArgument ColorArgument1;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.ColorArgument2/*' />
		public TextureArgument ColorArgument2;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.AlphaArgument0/*' />
		public TextureArgument AlphaArgument0;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.AlphaArgument1/*' />
		public TextureArgument AlphaArgument1;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.AlphaArgument2/*' />
		public TextureArgument AlphaArgument2;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.AlphaOperation/*' />
		public TextureOperation AlphaOperation;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.ColorOperation/*' />
		public TextureOperation ColorOperation;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.TextureTransform/*' />
		public TextureTransform TextureTransform;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.TextureCoordinateIndex/*' />
		public int TextureCoordinateIndex;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.LastBumpEnvironmentMaterial00/*' />
		public float LastBumpEnvironmentMaterial00;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.LastBumpEnvironmentMaterial01/*' />
		public float LastBumpEnvironmentMaterial01;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.LastBumpEnvironmentMaterial10/*' />
		public float LastBumpEnvironmentMaterial10;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.LastBumpEnvironmentMaterial11/*' />
		public float LastBumpEnvironmentMaterial11;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.LastBumpEnvironmentLuminanceScale/*' />
		public float LastBumpEnvironmentLuminanceScale;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/TextureState.LastBumpEnvironmentLuminanceOffset/*' />
		public float LastBumpEnvironmentLuminanceOffset;
	}
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.class/*' />
	public class DeviceStateCache {
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastTextures/*' />
		public Texture[] LastTextures;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.TextureState/*' />
		public TextureState[] TextureState;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.SoftwareVertexProcessing/*' />
		public bool SoftwareVertexProcessing;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.SamplerState/*' />
		public SamplerState[] SamplerState;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastRenderMaterial/*' />
		public XMaterial LastRenderMaterial;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastTextureCount/*' />	
		public int LastTextureCount;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastTransformCount/*' />	
		public int LastTransformCount;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastNormalizeNormals/*' />	
		public bool LastNormalizeNormals;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastCullMode/*' />	
		public Cull LastCullMode;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFillMode/*' />	
		public FillMode LastFillMode;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastVertexBlend/*' />	
		public VertexBlend LastVertexBlend;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastLighting/*' />	
		public bool LastLighting;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastShadeMode/*' />	
		public ShadeMode LastShadeMode;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastMultiSampleAntiAlias/*' />	
		public bool LastMultiSampleAntiAlias;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastSourceBlend/*' />	
		public Blend LastSourceBlend;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastDestinationBlend/*' />	
		public Blend LastDestinationBlend;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastZBufferEnable/*' />	
		public bool LastZBufferEnable;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastZBufferWriteEnable/*' />
		public bool LastZBufferWriteEnable;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastDepthBias/*' />	
		public float LastDepthBias;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastZBufferFunction/*' />
		public Compare LastZBufferFunction;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogTableMode/*' />
		public FogMode LastFogTableMode;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogEnable/*' />
		public bool LastFogEnable;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogVertexMode/*' />
		public FogMode LastFogVertexMode;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogColor/*' />
		public Color LastFogColor;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogStart/*' />
		public float LastFogStart;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastMaterial/*' />
		public Material LastMaterial;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogEnd/*' />
		public float LastFogEnd;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastFogDensity/*' />
		public float LastFogDensity;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastAmbient/*' />
		public Color LastAmbient;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastTransformView/*' />
		public Matrix LastTransformView;
		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.LastTransformProjection/*' />
		public Matrix LastTransformProjection;

		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceStateCache.SetTexture/*' />
		public void SetTexture(Device device, int stage, Texture texture) {
			// The device call is skipped when the stage already caches the same texture. A
			// disposed texture throws before the cache is touched, so the cache keeps its previous
			// entry. The stage must be inside LastTextures, which is sized from
			// MaxSimultaneousTextures.
			if (device == null) throw new ArgumentNullException("device");
			if (LastTextures[stage] != texture)	{
				try {
					if (texture != null) {
						// Holding the texture's monitor across the Disposed check and the bind
						// keeps these two steps together with respect to any other code that locks
						// the same texture. A null texture unbinds the stage without locking.
						Monitor.Enter(texture);
						if (texture.Disposed) throw new ObjectDisposedException("texture");
					}
					LastTextures[stage] = texture;
					device.SetTexture(stage, texture);
				}
				finally {
					if (texture != null) Monitor.Exit(texture);
				}
			}
		}
	}
	#endregion

	#region Form members


	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/NativeWindowWrapper.class/*' />
	internal class NativeWindowWrapper : System.Windows.Forms.IWin32Window, IDisposable {
		/// <summary>
		/// The wrapped NativeWindow lets the hidden window act as an IWin32Window for the
		/// focus-window and present-handle logic.
		/// </summary>
		private NativeWindow nativeWindow;

		/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/NativeWindowWrapper.NativeWindowWrapper/*' />
		public NativeWindowWrapper(NativeWindow nativeWindow) {
			if (nativeWindow == null) throw new ArgumentNullException("nativeWindow");
			this.nativeWindow = nativeWindow;
		}

		public IntPtr Handle {
			get { return nativeWindow.Handle; }
		}

		public NativeWindow NativeWindow {
			get { return nativeWindow; }
		}
		
		public void Dispose() {
			// A second Dispose throws instead of doing nothing, because nativeWindow is cleared
			// after the first call.
			if (nativeWindow == null) throw new ObjectDisposedException("this");
			
			// ReleaseHandle detaches the NativeWindow from its handle without destroying the
			// native window.
			nativeWindow.ReleaseHandle();
			nativeWindow = null;
		}
	}
	
	/// <summary>
	/// Used both as the starting back-buffer size and as the size of the hidden window.
	/// </summary>
	internal static readonly Size minSize = new Size(100, 100);
	/// <summary>
	/// The hidden window serves as the device window whenever no registered panel supplies a Form.
	/// </summary>
	internal NativeWindowWrapper fakeForm;
	/// <summary>
	/// The window whose handle windowed presentation uses. It may be a Form or the hidden-window
	/// wrapper; only Forms get handle-event tracking.
	/// </summary>
	internal IWin32Window focusForm;
	
	/// <summary>
	/// The fields from here on save the host form's state at the full-screen switch, and
	/// SwitchWindowedDevice puts it back.
	/// </summary>
	internal System.Windows.Forms.Form fullScreenForm;
	internal System.Windows.Forms.MainMenu fullScreenFormMenu;
	internal System.Windows.Forms.FormBorderStyle fullScreenFormBorder;
	internal bool fullScreenFormMaximized;
	internal Point fullScreenFormLocation;
	internal Size fullScreenFormSize;

	/// <summary>
	/// The window is created once, under SyncRoot. Its style sets only WS_CLIPCHILDREN and not
	/// WS_VISIBLE, and it has no parent, so it is a hidden top-level window of minSize.
	/// </summary>
	private void CreateFakeForm() {
		lock (SyncRoot) {
			if (fakeForm == null) {
				NativeWindow nativeWindow = new NativeWindow();
				CreateParams createParams = new CreateParams();
				createParams.Width = minSize.Width;
				createParams.Height = minSize.Height;
				createParams.Caption = "RENSANIA Fake Form";
				createParams.ClassStyle = 0x0008; // CS_DBLCLKS
				createParams.ExStyle = 0;
				createParams.Param = 0;
				createParams.Parent = IntPtr.Zero;
				createParams.Style = 0x02000000; // WS_CLIPCHILDREN
				nativeWindow.CreateHandle(createParams);
				fakeForm = new NativeWindowWrapper(nativeWindow);
			}
		}
	}
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/FakeForm/*' />
	internal IWin32Window FakeForm {
		// Reading this property creates the hidden window on first use.
		get {
			CreateFakeForm();
			return fakeForm;
		}
	}

	private void UpdateFocusForm(IWin32Window form) {
		UpdateFocusForm(form, true);
	}
	/// <summary>
	/// A Form must be alive and have a handle, while a non-Form window is accepted as given. The
	/// old window's handle events are dropped before the new window's are attached, and the new
	/// handle goes into presentParameters. Register passes false because its following size change
	/// performs the reset.
	/// </summary>
	private void UpdateFocusForm(IWin32Window form, bool safeReset) {
		if (form == null) throw new ArgumentNullException("form");

		var f = form as System.Windows.Forms.Form;
		if(f != null) {
			if (f.IsDisposed) throw
				new ObjectDisposedException("form");
			if (!f.IsHandleCreated) throw 
				new InvalidOperationException("Control must have a handle.");
		}
		lock (SyncRoot) {
			// Detaching first keeps a later handle event of the old form from redirecting the
			// device to that form.
			DettachForm(focusForm);
			focusForm = form;
			AttachForm(form);
			presentParameters.DeviceWindowHandle = focusForm.Handle;
			if (safeReset) SafeResetDevice();
		}
	}
	
	private void DettachForm(IWin32Window form) {
		var f = form as System.Windows.Forms.Form;
		if(f != null) {
			f.HandleCreated -= FocusForm_HandleCreated;
			f.HandleDestroyed -= FocusForm_HandleDestroyed;
		}
	}

	private void AttachForm(IWin32Window form) {
		var f = form as System.Windows.Forms.Form;
		if(f != null) {
			if (f.IsDisposed) throw
				new ObjectDisposedException("form");
			f.HandleCreated += FocusForm_HandleCreated;
			f.HandleDestroyed += FocusForm_HandleDestroyed;
		}
	}
	
	/// <summary>
	/// When the focus form rebuilds its handle, the new handle goes into the presentation
	/// parameters and the device is reset so that it presents to that handle.
	/// </summary>
	private void FocusForm_HandleCreated(object sender, EventArgs e) {
		lock (SyncRoot) {
			if (focusForm == null) throw new ArgumentNullException("form");

			var f = focusForm as System.Windows.Forms.Form;
			if(f != null) {
				if (f.IsDisposed) throw new ObjectDisposedException("form");
				if (!f.IsHandleCreated) throw new InvalidOperationException("Control must have a handle.");
			}		
			presentParameters.DeviceWindowHandle = focusForm.Handle;
			SafeResetDevice();
		}
	}

	/// <summary>
	/// Only the tracked window changes here, back to the hidden window. presentParameters keeps the
	/// old handle until the next focus update or handle event.
	/// </summary>
	private void FocusForm_HandleDestroyed(object sender, EventArgs e) {
		DettachForm(focusForm);
		focusForm = fakeForm;
		AttachForm(focusForm);
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/Form/*' />
	public IWin32Window Form {
		// Returns the full-screen form while full screen and the focus window otherwise. It is
		// read under the reader lock, so it waits for any mode switch that holds the writer lock.
		get {
			IWin32Window returnValue;
			lock (SyncRoot) {
				try {
					StartCSF(false);
					returnValue = (fullScreen) ? 
						fullScreenForm : focusForm;		
				}
				finally {
					EndCSF(false);
				}
			}
			return returnValue;
		}
	}
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/InvokeControl/*' />
	public Window InvokeControl {
		// Tries the full-screen form first, then the focus window when it is a Form, then the
		// first non-null registered panel. The result is null when none exists, for example with
		// only the hidden window and no panels.
		get {
			Window returnValue;
			lock (SyncRoot) {
				try {
					StartCSF(false);

					if (fullScreenForm != null) returnValue = fullScreenForm;
					else if(focusForm is System.Windows.Forms.Form) returnValue = (System.Windows.Forms.Form)focusForm;
					else {
						returnValue = null; // No usable control found
						for(int i=0; i < controls.Count; i++) {
							if (controls[i] != null) {
								returnValue = (Window)controls[i];
								break;
							}
						}
					}

				}
				finally {
					EndCSF(false);
				}

			}
			return returnValue;
		}
	}
	#endregion

	#region Device creation and switching
	/// <summary>
	/// The stencil list is scanned in order, and a format is taken only when it works as a
	/// depth-stencil surface and matches the buffer format. With stencil requested and found, it is
	/// returned. Otherwise the depth-only list runs and its first match replaces the result. When
	/// nothing matches, the value stays 0.
	/// </summary>
	private static DepthFormat GetBestDepthFormat(int adapter, DeviceType deviceType, Format adapterFormat, 
		Format bufferFormat, bool stencil) {
		DepthFormat result = 0;
		// get depthstencil formats
		foreach(DepthFormat format in new DepthFormat[] { 
			DepthFormat.D24SingleS8, 
			DepthFormat.D24S8, 
			DepthFormat.D24X4S4, 
			DepthFormat.D15S1})
		{
			int resultCode;
			if (Manager.CheckDeviceFormat(adapter, deviceType, adapterFormat, 
				Usage.DepthStencil, ResourceType.Surface, format, out resultCode) && 
				Manager.CheckDepthStencilMatch(adapter, deviceType, adapterFormat, 
				bufferFormat, format, out resultCode) && resultCode == 0) 
			{
				result = format;
				break;
			}
		}
		// test result
		if (stencil && result != 0) return result;
		// get depth formats
		foreach(DepthFormat format in new DepthFormat[] { 
			DepthFormat.D32SingleLockable,
			DepthFormat.D32,
			DepthFormat.D24X8,
			DepthFormat.D16Lockable,
			DepthFormat.D16}) 
		{
			int resultCode;
			Manager.CheckDepthStencilMatch(adapter, deviceType, 
				adapterFormat, bufferFormat, format, out resultCode);
			// For the depth-only list only the result code is checked; the boolean from
			// CheckDepthStencilMatch is ignored.
			if(resultCode == 0) {
				result = format;
				break;
			}
		}
		// return result
		return result;
	}
	
	/// <summary>
	/// Caps are read first because the mipmap usage, the auto-generation filter and the later
	/// state-cache sizing depend on them. The final OnDeviceReset call behaves like a real reset:
	/// it sets deviceNeedsReset and notifies panels, so the first render applies the initial render
	/// states.
	/// </summary>
	private void OnDeviceCreated() {
		caps = new XDeviceCaps();
		caps.FromDevice(device);
		
		textureMipMapUsage = caps.Caps.DriverCaps.CanAutoGenerateMipMap ?
			Usage.AutoGenerateMipMap : Usage.None;
		textureAutoGenFilter = caps.MaxMipFilter;
					
		if (device != null) {
			device.DeviceLost += OnDeviceLost;
			device.DeviceReset += OnDeviceReset;
			device.DeviceResizing += OnDeviceResizing;
			device.Disposing += OnDeviceDisposing;
		}
		OnDeviceReset(device, null);
	}
	/// <summary>
	/// Joins the thread name with its hash code, for example "Render(#12)". An unnamed thread
	/// yields "(#12)" because a null name concatenates as empty.
	/// </summary>
	internal static string GetThreadId() {
		return System.Threading.Thread.CurrentThread.Name + "(#" + 
			System.Threading.Thread.CurrentThread.GetHashCode() + 
			")";
	}
	/// <summary>
	/// Four samples are tried on both the back-buffer and the depth formats, and two samples if
	/// that fails. The quality is the highest index, qualityLevels - 1, taken from the depth-format
	/// check. For example, three levels give quality 2. If neither count passes both checks, the
	/// result stays None with quality 0.
	/// </summary>
	private static void CheckMultiSampleType(int adapter, DeviceType deviceType,	
		Format backBufferFormat, DepthFormat autoDepthStencilFormat, bool windowed,
		out MultiSampleType multiSample, out int multiSampleQuality) 
	{
		// starting configuration
		multiSample = MultiSampleType.None;
		multiSampleQuality = 0;
		// initialize out vars
		int resultCode, qualityLevels;
		resultCode = qualityLevels = 0;
		// check configuration
		const MultiSampleType maxMultiSample = MultiSampleType.FourSamples;
		if(Manager.CheckDeviceMultiSampleType(adapter, deviceType, backBufferFormat, 
			windowed, maxMultiSample, out resultCode, out qualityLevels) && 
			Manager.CheckDeviceMultiSampleType(adapter, deviceType, autoDepthStencilFormat, 
			windowed, maxMultiSample, out resultCode, out qualityLevels)) {
			multiSample = maxMultiSample;
			multiSampleQuality = qualityLevels - 1;
		}
		
		// When four samples are not supported, two samples are tried instead and used when
		// both formats accept them.
		if(multiSample == 0) {
			// check configuration again with the lower sample count
			const MultiSampleType minMultiSample = MultiSampleType.TwoSamples;
			if (Manager.CheckDeviceMultiSampleType(adapter, deviceType, backBufferFormat, 
				windowed, minMultiSample, out resultCode, out qualityLevels) &&
				Manager.CheckDeviceMultiSampleType(adapter, deviceType, autoDepthStencilFormat, 
				windowed, minMultiSample, out resultCode, out qualityLevels)) {
				multiSample = minMultiSample;
				multiSampleQuality = qualityLevels - 1;
			}
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceType/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public DeviceType DeviceType { get { return deviceType; } }
	
	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceCreationBehavior/*' />
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public BehaviorFlags DeviceCreationBehavior { get { return creationBehavior; } }
	
	/// <summary>
	/// Returns the red-channel bit depth of common color formats. For example, R5G6B5 gives 5 and
	/// A2R10G10B10 gives 10. Any other format gives 0.
	/// </summary>
	private static uint GetColorChannelBits(Format format) {
		switch (format) {
			case Format.R8G8B8: case Format.A8R8G8B8: case Format.X8R8G8B8: return 8;
			case Format.R5G6B5: case Format.X1R5G5B5: case Format.A1R5G5B5: return 5;
			case Format.A4R4G4B4: case Format.X4R4G4B4: return 4;
			case Format.R3G3B2: case Format.A8R3G3B2: return 2;
			case Format.A2B10G10R10: case Format.A2R10G10B10: return 10;
			default: return 0;
		}
	}
	
	/// <summary>
	/// Records which creation attempt succeeded (Hardware, Software or Reference).
	/// SwitchFullScreenDevice reuses it for its format checks.
	/// </summary>
	private DeviceType deviceType;
	private BehaviorFlags creationBehavior;
		
	/// <summary>
	/// Runs under SyncRoot and the writer lock. It picks a focus window, checks that a Form focus
	/// window is alive, has a handle and belongs to this thread, and fills presentParameters from
	/// the desktop mode. It then tries a Hardware device, then Software, then Reference. If all
	/// three fail, it shows an error and returns with no device and without calling
	/// OnDeviceCreated.
	/// </summary>
	private void CreateWindowedDevice() {

		lock(SyncRoot) {
			StartCSF(true);
			try {
				fullScreen = false;

				// update setup before device creation
				if(focusForm == null) {
					CreateFakeForm();
					DettachForm(focusForm);
					focusForm = fakeForm;
					AttachForm(focusForm);
				}

				// check form
				var form = focusForm as System.Windows.Forms.Form;
				if(focusForm is null) throw new InvalidOperationException("DeviceWindow cannot be null.");
				if (form != null) {
					if (form.IsDisposed) throw new InvalidOperationException(
						"DeviceWindow cannot be disposed.");
					if (!form.IsHandleCreated) throw new InvalidOperationException(
						"DeviceWindow must be created.");
					if (form.InvokeRequired) throw new InvalidOperationException(
						"Control must be created in the caller thread.");
				}

				// set mode
				DisplayMode mode = adapter.CurrentDisplayMode;
				// Whichever thread creates the device becomes its owner. Only that thread can
				// later reset it.
				threadOwner = Thread.CurrentThread;

				// set initialize per-device aspects of presentation parameters
				presentParameters.Windowed = true;
				presentParameters.SwapEffect = SwapEffect.Discard;
				presentParameters.EnableAutoDepthStencil = true;
				presentParameters.DeviceWindowHandle = focusForm.Handle;
				// The back buffer takes the current desktop format, and no width or height is set
				// here; ResizeDevice fills in the size later.
				presentParameters.BackBufferFormat = mode.Format;
				presentParameters.FullScreenRefreshRateInHz = 0;
				presentParameters.PresentFlag = PresentFlag.DiscardDepthStencil;
				presentParameters.BackBufferCount = 1;
				presentParameters.PresentationInterval = PresentInterval.One;
				presentParameters.ForceNoMultiThreadedFlag = false;
				try {
					// first attempt - HAL
					deviceType = DeviceType.Hardware;
					presentParameters.AutoDepthStencilFormat = GetBestDepthFormat(adapter.Adapter, 
						deviceType, mode.Format, presentParameters.BackBufferFormat, true);
					MultiSampleType multiSample;
					int multiSampleQuality;
					CheckMultiSampleType(adapter.Adapter, deviceType, 
						presentParameters.BackBufferFormat, 
						presentParameters.AutoDepthStencilFormat, 
						presentParameters.Windowed, out multiSample, out multiSampleQuality);
					presentParameters.MultiSample = multiSample;
					presentParameters.MultiSampleQuality = multiSampleQuality;
					
					Caps caps = Manager.GetDeviceCaps(adapter.Adapter, deviceType);
					CreateFlags createFlags;
					// Hardware transform and lighting selects hardware vertex processing, plus
					// PureDevice when supported. Otherwise vertex processing is done in software.
					// FpuPreserve and MultiThreaded are added in every attempt.
					if (caps.DeviceCaps.SupportsHardwareTransformAndLight) {
						createFlags = CreateFlags.HardwareVertexProcessing;
						if (caps.DeviceCaps.SupportsPureDevice) createFlags |= CreateFlags.PureDevice;
					}
					else {
						createFlags = CreateFlags.SoftwareVertexProcessing;
					}
					
					// create device
					device = new Device(adapter.Adapter, deviceType, focusForm.Handle, 
						createFlags | CreateFlags.FpuPreserve | CreateFlags.MultiThreaded, presentParameters);
					// Stored for ReportUsageAndCreationAttributes and the DeviceCreationBehavior
					// property.
					creationBehavior = device.CreationParameters.Behavior;
					// avoid mentor finalization
					GC.SuppressFinalize(device);
					// set vertex buffer usage
					if (device.SoftwareVertexProcessing) {
						vertexBufferUsage = Usage.SoftwareProcessing; 
					} else {
						vertexBufferUsage = Usage.None;
					}
				}
				catch(DirectXException) {
					try {
						// second attempt - software device
						deviceType = DeviceType.Software;
						presentParameters.AutoDepthStencilFormat = GetBestDepthFormat(adapter.Adapter, deviceType, 
							mode.Format, presentParameters.BackBufferFormat, true);
						MultiSampleType multiSample;
						int multiSampleQuality;
						CheckMultiSampleType(adapter.Adapter, deviceType, 
							presentParameters.BackBufferFormat, 
							presentParameters.AutoDepthStencilFormat, 
							presentParameters.Windowed, out multiSample, 
							out multiSampleQuality);
						presentParameters.MultiSample = multiSample;
						presentParameters.MultiSampleQuality = multiSampleQuality;
						
						// create device
						device = new Device(adapter.Adapter, deviceType, focusForm.Handle, 
							CreateFlags.SoftwareVertexProcessing | CreateFlags.FpuPreserve | 
							CreateFlags.MultiThreaded, presentParameters);
						creationBehavior = device.CreationParameters.Behavior;
						// avoid mentor finalization
						GC.SuppressFinalize(device);
						// set vertex buffer usage
						vertexBufferUsage = Usage.SoftwareProcessing;
					}
					catch(DirectXException) {
						try {
							// last attempt with the reference rasterizer
							deviceType = DeviceType.Reference;
							presentParameters.AutoDepthStencilFormat = GetBestDepthFormat(adapter.Adapter, deviceType, 
								mode.Format, presentParameters.BackBufferFormat, true);
							MultiSampleType multiSample;
							int multiSampleQuality;
							CheckMultiSampleType(adapter.Adapter, deviceType, 
								presentParameters.BackBufferFormat, 
								presentParameters.AutoDepthStencilFormat, 
								presentParameters.Windowed, out multiSample, 
								out multiSampleQuality);
							presentParameters.MultiSample = multiSample;
							presentParameters.MultiSampleQuality = multiSampleQuality;
							
							// create device
							device = new Device(adapter.Adapter, deviceType, focusForm.Handle, 
								CreateFlags.SoftwareVertexProcessing | CreateFlags.FpuPreserve | 
								CreateFlags.MultiThreaded, presentParameters);
							creationBehavior = device.CreationParameters.Behavior;
							// avoid mentor finalization
							GC.SuppressFinalize(device);
							// set vertex buffer usage
							vertexBufferUsage = Usage.SoftwareProcessing; 
						}
						catch(XThreadAbortException) {
							throw;
						}
						catch(ThreadAbortException) {
							throw;
						}
						catch(ThreadInterruptedException) {
							throw;
						}
						// failed again. tell what we know
						catch(DirectXException directXException) {
							
							// The default message is used unless the desktop uses three or more
							// bytes per pixel and the hardware device type accepts an R5G6B5
							// windowed display format; then the second message resource is used.
							String pixelFormatError = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScreen.CreateWDeviceError");
							// check if the pixel format is wrong
							try {
								int resultCode;
								if (XSpaceUtility.GetPixelByteSize(mode.Format) >= 3 && 
									Manager.CheckDeviceType(adapter.Adapter, DeviceType.Hardware, 
									Format.R5G6B5, Format.Unknown, true, out resultCode)) 
								{
									pixelFormatError = AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScreen.CreateWDeviceError2");
								}
							}
							catch(XThreadAbortException) {
								throw;
							}
							catch(ThreadAbortException) {
								throw;
							}
							catch(ThreadInterruptedException) {
								throw;
							}
							catch(Exception rex) {
								// A failure in the format probe is only reported, so the error
								// dialog below still appears.
								ErrorReportingLogger.ReportNonfatalException(rex);
							}
							// output adapter information to the trace
							Trace.WriteLine(CreateAdapterDescription(adapter));
							// show start error and report the exception
							MessageBox.Show(string.Format(CultureInfo.CurrentUICulture, pixelFormatError, 
								adapter.Information.Description), 
								AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScreen.CreateWDeviceError.Title"), 
								MessageBoxButtons.OK, MessageBoxIcon.Error);
							ErrorReportingLogger.ReportNonfatalException(directXException);
							// Returning here skips OnDeviceCreated, so device and caps stay unset,
							// while finally still releases the writer lock.
							return;
						}
					}
				}
	
				OnDeviceCreated();
			}
			finally {
				EndCSF(true);
			}
		}
	}
	
	/// <summary>
	/// Builds one line per adapter property. If reading any property throws, the exception text is
	/// appended and the partial description is returned instead of being thrown.
	/// </summary>
	private static string CreateAdapterDescription(AdapterInformation adapter) {
		if (adapter == null)
			throw new ArgumentNullException("adapter");
			
		StringBuilder stringData = new StringBuilder();
		try {
			stringData.AppendFormat(" -- Driver information -- ");
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Adapter ID = {0}", adapter.Adapter);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Device ID = {0}", adapter.Information.DeviceId);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Device Name = {0}", adapter.Information.DeviceName);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Device Identifier = {0}", adapter.Information.DeviceIdentifier);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Description = {0}", adapter.Information.Description);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    DriverName = {0}", adapter.Information.DriverName);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    DriverVersion = {0}", adapter.Information.DriverVersion);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Revision = {0}", adapter.Information.Revision);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    SubSystemId = {0}", adapter.Information.SubSystemId);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    VendorId = {0}", adapter.Information.VendorId);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    WhqlLevel = {0}", adapter.Information.WhqlLevel);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Current Format = {0}", adapter.CurrentDisplayMode.Format);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Current Size = ({0},{1})", adapter.CurrentDisplayMode.Width,
				adapter.CurrentDisplayMode.Height);
			stringData.Append(Environment.NewLine);
			stringData.AppendFormat("    Current Refresh Rate = {0}", adapter.CurrentDisplayMode.RefreshRate);
		}
		catch (Exception ex) {
			stringData.Append(Environment.NewLine);
			stringData.Append(Environment.NewLine);
			stringData.Append("   Exception : ");
			stringData.Append(ex.ToString());
		}
		return stringData.ToString();
	}
	
	/// <summary>
	/// The mode is validated and completed through CheckDisplayMode first, and XSpace is paused for
	/// the whole switch. The form's menu, border, maximized flag, location and client size are
	/// saved, presentParameters are set for exclusive mode, and the device is reset. Only after the
	/// reset is the form stripped of menu and border and maximized.
	/// </summary>
	internal void SwitchFullScreenDevice(XViewportPanel control, ref DisplayMode mode) {
		if(control == null) throw new ArgumentNullException("control");
		if(!CheckDisplayMode(ref mode)) throw new ArgumentException(
			AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScreen.SwitchModeInvalid"), "mode");

		XSpace.BeginPause();
		try {
			lock(SyncRoot) {
				try {
					StartCSF(true);
					// update our state
					fullScreen = true;
					fullScreenControl = control;
					fullScreenForm = fullScreenControl.FindForm();
					if(fullScreenForm == null) throw new ArgumentNullException("fullScreenForm");
					if (fullScreenForm.IsDisposed) throw 
						new ObjectDisposedException("fullScreenForm");
					if (!fullScreenForm.IsHandleCreated) throw 
						new InvalidOperationException("FullScreenForm must have a handle.");
					if (fullScreenForm.InvokeRequired) throw 
						new InvalidOperationException("Control must be created in the caller thread.");
						
					// coord display mode
					fullScreenMode = mode;
					fullScreenFormMenu = fullScreenForm.Menu;
					fullScreenFormBorder = fullScreenForm.FormBorderStyle;
					fullScreenFormMaximized = 
						fullScreenForm.WindowState == 
						System.Windows.Forms.FormWindowState.Maximized;
					// The form is un-maximized before Location and ClientSize are read, so the
					// saved values are the normal-window bounds to restore later.
					if (fullScreenFormMaximized) fullScreenForm.WindowState = 
							System.Windows.Forms.FormWindowState.Normal;
					fullScreenFormLocation = fullScreenForm.Location;
					fullScreenFormSize = fullScreenForm.ClientSize;
				
					// set presentparameters
					presentParameters.Windowed = false;
					presentParameters.DeviceWindowHandle = fullScreenForm.Handle;
					presentParameters.BackBufferWidth = fullScreenMode.Width;
					presentParameters.BackBufferHeight = fullScreenMode.Height;
					presentParameters.BackBufferFormat = fullScreenMode.Format;
					presentParameters.PresentationInterval = PresentInterval.One;
					presentParameters.SwapEffect = SwapEffect.Discard;
					presentParameters.FullScreenRefreshRateInHz = fullScreenMode.RefreshRate;
					presentParameters.PresentFlag = PresentFlag.DiscardDepthStencil;
					// set depthstencil format
					presentParameters.AutoDepthStencilFormat = GetBestDepthFormat(adapter.Adapter, 
						deviceType, mode.Format, presentParameters.BackBufferFormat, true);
					MultiSampleType multiSample;
					int multiSampleQuality;
					CheckMultiSampleType(adapter.Adapter, deviceType, 
						presentParameters.BackBufferFormat, 
						presentParameters.AutoDepthStencilFormat, 
						presentParameters.Windowed, out multiSample, 
						out multiSampleQuality);
					presentParameters.MultiSample = multiSample;
					presentParameters.MultiSampleQuality = multiSampleQuality;
				
					// reset device
					while(true) {
						try {
							ResetDevice();
							break;
						}
						catch(XThreadAbortException) {
							throw;
						}
						catch(ThreadAbortException) {
							throw;
						}
						catch(ThreadInterruptedException) {
							throw;
						}
						catch(Exception ex) {
							ErrorReportingLogger.ReportNonfatalException(ex);
							try {
								device.TestCooperativeLevel();
							} 
							catch(OutOfVideoMemoryException ooem) {
								ErrorReportingLogger.ReportNonfatalException(ooem);
								control.FullScreen = false;
								return;
							}
							catch(DeviceLostException dle) {
								ErrorReportingLogger.ReportNonfatalException(dle);
								control.FullScreen = false;
								return;
							}
							catch(DeviceNotResetException) {
								continue;
							}
							break;
						}
					}
				
					// change setup
					fullScreenForm.Menu = null;
					fullScreenForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
					fullScreenForm.WindowState = System.Windows.Forms.FormWindowState.Maximized;
					fullScreenForm.Activate();
				}
				finally {
					EndCSF(true);
				}
			}
		}
		finally {
			XSpace.EndPause();
		}
	}
	
	/// <summary>
	/// Does nothing unless full screen. It restores windowed parameters, resets the device back to
	/// the tracked panel size, and then puts the saved menu, border, window state, z-order,
	/// location and client size back on the form before clearing fullScreenForm.
	/// </summary>
	internal void SwitchWindowedDevice() {
		XSpace.BeginPause();
		try {
			lock(SyncRoot) {
				try {
					StartCSF(true);
					if(!fullScreen) return;
					// update setup before device reset
					fullScreen = false;
					fullScreenControl = null;
					// set PresentParameters
					presentParameters.Windowed = true;
					presentParameters.FullScreenRefreshRateInHz = 0;
					// Windowed mode switches to PresentFlag.None, which differs from the
					// DiscardDepthStencil flag set at creation and at full-screen switching.
					presentParameters.PresentFlag = PresentFlag.None;

					// reset device to the windowed size
					while(true) {
						try {
							ResizeDevice();
							break;
						}
						catch(XThreadAbortException) {
							throw;
						}
						catch(ThreadAbortException) {
							throw;
						}
						catch(ThreadInterruptedException) {
							throw;
						}
						catch(Exception ex) {
							ErrorReportingLogger.ReportNonfatalException(ex);
							try {
								device.TestCooperativeLevel();
							}
							catch(DeviceNotResetException) {
								continue;
							}
							break;
						}
					}
					fullScreenForm.Menu = fullScreenFormMenu;
					fullScreenFormMenu = null;
					fullScreenForm.FormBorderStyle = fullScreenFormBorder;
					fullScreenForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
					// Sending the form to the back and then bringing it to the front re-applies
					// its z-order after leaving exclusive mode.
					fullScreenForm.SendToBack();
					fullScreenForm.BringToFront();
					fullScreenForm.Location = fullScreenFormLocation;
					fullScreenForm.ClientSize = fullScreenFormSize;
					fullScreenForm = null;
				}
				finally {
					EndCSF(true);
				}
			}
		}
		finally {
			XSpace.EndPause();
		}
	}
	
	/// <summary>
	/// Example: growing from 640x480 to 800x600 fails, so size and the back buffer return to
	/// 640x480 and deviceLost is set, which sends the next Render into its retry path. If no resize
	/// has succeeded yet, lastValidSize is Empty and size becomes 0x0.
	/// </summary>
	private void DeviceResizeFailed() {
		deviceLost = true;
		size = lastValidSize;
		presentParameters.BackBufferWidth = size.Width; 
		presentParameters.BackBufferHeight = size.Height;
	}
	
	/// <summary>
	/// The requested size is written into presentParameters before the forced reset. Only a reset
	/// that does not throw moves lastValidSize, and a DirectXException reverts through
	/// DeviceResizeFailed.
	/// </summary>
	private void ResizeDevice() {
		lock(SyncRoot) {
			// update setup values
			presentParameters.BackBufferWidth = size.Width; 
			presentParameters.BackBufferHeight = size.Height;
			// reset device
			try {
				SafeResetDevice();
				lastValidSize = size;
			}
			catch (DirectXException) {
				DeviceResizeFailed();
			}
		}
	}
	#endregion

	#region CheckDevice/Reset/Render methods
	private void SafeResetDevice() {
		// Calls CheckDevice with both force and reset set, so the cooperative level is always
		// tested and the device is reset once. The boolean result is dropped, so on a non-owner
		// thread no reset happens and no error is raised.
		lock(SyncRoot) CheckDevice(true, true);
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/DeviceReseting/*' />
	public bool DeviceReseting { get { return deviceReseting; } }

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/IsCurrentThreadDeviceOwner/*' />
	public bool IsCurrentThreadDeviceOwner {
		get { return threadOwner == Thread.CurrentThread; }
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/ThreadOwner/*' />
	public Thread ThreadOwner { get { return threadOwner; } }

	/// <summary>
	/// Returns false instead of throwing when called off the owner thread, so CheckDevice can
	/// report failure without an exception.
	/// </summary>
	private bool InvokeResetDevice() {
		lock(SyncRoot) {
			if (!IsCurrentThreadDeviceOwner) return false;
			ResetDevice();
			return true;
		}
	}

	/// <summary>
	/// The focus window must exist and the caller must be the owner thread. Reset is tried up to
	/// three times with 250 ms pauses in between. Thread abort and interrupt pass through at once,
	/// and the third failure propagates. A successful Reset raises the device's DeviceReset event,
	/// which lands in OnDeviceReset.
	/// </summary>
	private void ResetDevice() {
		lock(SyncRoot) {
			if (Form == null) throw new InvalidOperationException(
				"DeviceWindow cannot be null.");
			deviceReseting = true;
			if (!IsCurrentThreadDeviceOwner) throw new InvalidOperationException(
				"Reset can only be called from the thread that the device was created from.");
			try {
				device.Reset(presentParameters);
			}
			catch(XThreadAbortException) {
				throw;
			}
			catch(ThreadAbortException) {
				throw;
			}
			catch(ThreadInterruptedException) {
				throw;
			}
			catch(Exception) {
				// retry after a short delay
				try {
					Thread.Sleep(250);
					device.Reset(presentParameters);
				}
				catch(XThreadAbortException) {
					throw;
				}
				catch(ThreadAbortException) {
					throw;
				}
				catch(ThreadInterruptedException) {
					throw;
				}
				catch(Exception) {
					// last retry
					Thread.Sleep(250);
					device.Reset(presentParameters);
				}
			}
			deviceReseting = false;
		}
	}

	/// <summary>
	/// Subscribed and unsubscribed together with the other device events, and takes no action.
	/// </summary>
	private void OnDeviceDisposing(object sender, EventArgs e) {
	}

	/// <summary>
	/// Only flags the reset and forwards the device to each panel, while holding SyncRoot and then
	/// the list lock. The heavier render-state work waits for PerformDeviceReset on the next render
	/// or paint.
	/// </summary>
	private void OnDeviceReset(object sender, EventArgs e) {
		lock(SyncRoot) {
			deviceNeedsReset = true;
			lock(controls.SyncRoot) {
				for(int i=0, count = controls.Count; i < count; i++) {
					XViewportPanel control = (XViewportPanel)controls[i];
					control.OnDeviceReset(device);
				}
			}
		}
	}

	/// <summary>
	/// The flag is cleared first. Alpha blending with SourceAlpha/InvSourceAlpha is enabled only
	/// when the render-target format supports blending after the pixel shader. Specular is turned
	/// on and dithering follows the raster caps. The state cache and the render queue are reset
	/// last. The render-target surface is released by the using block.
	/// </summary>
	private void PerformDeviceReset() {
		lock(SyncRoot) {
			deviceNeedsReset = false;
			RenderStateManager rs = device.RenderState;
			using (Surface renderTarget = device.GetRenderTarget(0)) {
				// enable alpha blending when the render target supports it
				Caps deviceCaps = device.DeviceCaps;
				bool alphaBlending = Manager.CheckDeviceFormat(deviceCaps.AdapterOrdinal, 
					deviceCaps.DeviceType, device.DisplayMode.Format, 
					Usage.RenderTarget | Usage.QueryPostPixelShaderBlending, 
					ResourceType.Surface, renderTarget.Description.Format);
				if (alphaBlending) {
					rs.AlphaBlendEnable = true;
					rs.SourceBlend = Blend.SourceAlpha;
					rs.DestinationBlend = Blend.InvSourceAlpha;
				} else {
					rs.AlphaBlendEnable = false;
				}
				rs.SpecularEnable = true;
				rs.DitherEnable = caps.Caps.RasterCaps.SupportsDither;
				ResetDeviceStateCache();
				renderQueue.RenderReset(this);
			}
		}
	}

	private void OnDeviceResizing(object sender, CancelEventArgs e) {
		lock(SyncRoot) {
			// Cancelling every DeviceResizing event stops the device from resetting itself when
			// its window resizes. Back-buffer size changes happen only through ResizeDevice.
			e.Cancel = true;
		}
	}

	internal bool GetFullScreen(XViewportPanel control) {
		try {
			StartCSF(false);
			// True only for the single panel that was switched to full screen; every other panel
			// gets false even while full screen is active.
			return fullScreen && fullScreenControl == control;
		}
		finally {
			EndCSF(false);
		}
	}

	/// <summary>
	/// Waits without a time limit. Every call is paired with EndCSF using the same writer flag in a
	/// finally block. A thread holding the writer side may also take the reader side, which nested
	/// calls such as Form rely on.
	/// </summary>
	private void StartCSF(bool writer) {
		if (writer) locker.AcquireWriterLock(Timeout.Infinite);
		else locker.AcquireReaderLock(Timeout.Infinite);
	}

	private void EndCSF(bool writer) {
		if (writer) locker.ReleaseWriterLock();
		else locker.ReleaseReaderLock();
	}

	internal Size GetFullScreenSize() {
		lock(SyncRoot) {
			// Before any full-screen switch, fullScreenMode is the default struct, so this returns
			// 0x0.
			return new Size(fullScreenMode.Width, fullScreenMode.Height);
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/Size/*' />
	public Size Size { get { return lastValidSize; } }

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/FillInitialDisplayMode/*' />
	public void FillInitialDisplayMode(ref DisplayMode mode) {
		// Only zero or Unknown fields are replaced. For example, {0, 0, Unknown, 0} becomes the
		// desktop mode captured at construction, while {800, 0, Unknown, 60} keeps 800 and 60.
		lock(SyncRoot) {
			if (mode.Width == 0) mode.Width = initialMode.Width;
			if (mode.Height == 0) mode.Height = initialMode.Height;
			if (mode.Format == Format.Unknown) mode.Format = initialMode.Format;
			if (mode.RefreshRate == 0) mode.RefreshRate = initialMode.RefreshRate;
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/CheckDisplayMode/*' />
	public bool CheckDisplayMode(ref DisplayMode mode) {
		// A zero width triggers filling from the initial mode first. Candidates come sorted from
		// GetDisplayModes, and the first full match fills any remaining zero fields. Example: 1024
		// wide with the other fields zero picks the deepest format, then the tallest height, then
		// the highest refresh among 1024-wide modes.
		lock(SyncRoot) {
			if (mode.Width == 0) FillInitialDisplayMode(ref mode);
			foreach(DisplayMode supported in GetDisplayModes(mode)) {
				if (supported.Width != mode.Width) continue;
				if (mode.Height != 0 && supported.Height != mode.Height) continue;
				if (mode.Format != Format.Unknown && supported.Format != mode.Format) continue;
				if (mode.RefreshRate != 0 && supported.RefreshRate != mode.RefreshRate) continue;
				// complete the requested mode
				if (mode.Height == 0) mode.Height = supported.Height;
				if (mode.Format == Format.Unknown) mode.Format = supported.Format;
				if (mode.RefreshRate == 0) mode.RefreshRate = supported.RefreshRate;
				return true;
			}
			return false;
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/GetDisplayModeFormatColorsBitCount/*' />
	public static int GetDisplayModeFormatColorsBitCount(Format format) {
		// Counts color bits only, so X8R8G8B8 gives 24 and X1R5G5B5 gives 15. Any other format
		// throws ArgumentOutOfRangeException, and the three sorting comparers rely on this method.
		switch (format) {
			case Format.X8R8G8B8: return 24;
			case Format.X1R5G5B5: return 15;
			case Format.R5G6B5: return 16;
			case Format.A2R10G10B10: return 30;
			default:
				throw new ArgumentOutOfRangeException("format", format, 
					AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XScreen.D3DFormatInvalid"));
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/SupportedDisplayModes/*' />
	public DisplayMode[] SupportedDisplayModes {
		// A zeroed mode acts as an all-wildcard filter, so every adapter mode is returned, sorted.
		get { return GetDisplayModes(new DisplayMode()); }
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/CurrentDisplayMode/*' />
	public DisplayMode CurrentDisplayMode {
		get { return adapter.CurrentDisplayMode; }
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/GetDisplayModes/*' />
	public DisplayMode[] GetDisplayModes(DisplayMode mode) {
		// Zero or Unknown fields of the filter match anything. The SortedList both sorts the modes
		// (deepest colors, then widest, tallest, fastest) and drops exact duplicates, because the
		// comparer returns zero only when bits, width, height and refresh all agree.
		SortedList modes = new SortedList(DisplayModeComparer.Instance, 8);
		foreach(DisplayMode supported in adapter.SupportedDisplayModes) {
			if (mode.Width != 0 && mode.Width != supported.Width) continue;
			if (mode.Height != 0 && mode.Height != supported.Height) continue;
			if (mode.RefreshRate != 0 && mode.RefreshRate != supported.RefreshRate) continue;
			if (mode.Format != Format.Unknown && mode.Format != supported.Format) continue;
			if (!modes.Contains(supported)) modes.Add(supported, null);
		}
		return (DisplayMode[])XCollectionUtility.ToArray(modes.Keys, typeof(DisplayMode));
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/GetDisplayModesSizes/*' />
	public Size[] GetDisplayModesSizes() {
		// Keeps one entry per distinct width and height, sorted widest first and then tallest.
		SortedList sizes = new SortedList(DisplayModeSizeComparer.Instance, 8);
		foreach(DisplayMode supported in adapter.SupportedDisplayModes) {
			Size modeSize = new Size(supported.Width, supported.Height);
			if (!sizes.Contains(modeSize)) sizes.Add(modeSize, null);
		}
		return (Size[])XCollectionUtility.ToArray(sizes.Keys, typeof(Size));
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/GetDisplayModesFormats/*' />
	public Format[] GetDisplayModesFormats() {
		// Keeps one entry per format, deepest first, for example A2R10G10B10 (30) before X8R8G8B8
		// (24).
		SortedList formats = new SortedList(DisplayModeFormatComparer.Instance, 2);
		foreach(DisplayMode supported in adapter.SupportedDisplayModes) {
			Format modeFormat = supported.Format;
			if (!formats.Contains(modeFormat)) formats.Add(modeFormat, null);
		}
		return (Format[])XCollectionUtility.ToArray(formats.Keys, typeof(Format));
	}

	/// <summary>
	/// The panel must be alive, have a handle and belong to the calling thread. The first panel's
	/// form becomes the focus window without a reset, so a panel not yet on a form makes that call
	/// throw. The size update that follows grows the back buffer and resets if needed.
	/// </summary>
	internal void Register(XViewportPanel control) {
		if (control == null) throw new ArgumentNullException("control");
		if (control.IsDisposed) throw new ObjectDisposedException("control");
		if (!control.IsHandleCreated) throw 
			new InvalidOperationException("Control must have a handle.");
		if (control.InvokeRequired) throw 
			new InvalidOperationException("Control must be created in the caller thread.");
		lock(SyncRoot) {
			lock(controls.SyncRoot) {
				if (controls.Count == 0) UpdateFocusForm(control.FindForm(), false);
				controls.Add(control);
				OnControlSizeChanged(control);
			}
		}
	}

	/// <summary>
	/// A full-screen panel is switched back to windowed first. When the last panel leaves, the
	/// hidden window becomes the focus window, and the device is reset only if
	/// ResetDeviceWhenLastControlRemoved is set.
	/// </summary>
	internal void Unregister(XViewportPanel control) {
		if (control == null) throw new ArgumentNullException("control");
		lock(SyncRoot) {
			try {
				StartCSF(true);
				lock(controls.SyncRoot) {
					if (control == fullScreenControl) SwitchWindowedDevice();
					controls.Remove(control);
					if (controls.Count == 0) {
						// fall back to the hidden window
						CreateFakeForm();
						if (fakeForm != null) {
							UpdateFocusForm(fakeForm, resetDeviceWhenLastControlRemoved);
						} else {
							presentParameters.DeviceWindowHandle = IntPtr.Zero;
						}
					}
				}
			}
			finally {
				EndCSF(true);
			}
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/ResetDeviceWhenLastControlRemoved/*' />
	[DefaultValue(false)]
	[Category("Behavior")]
	public bool ResetDeviceWhenLastControlRemoved {
		get { return resetDeviceWhenLastControlRemoved; }
		set { resetDeviceWhenLastControlRemoved = value; }
	}

	/// <summary>
	/// The tracked size takes the larger value in each dimension and never shrinks. Example:
	/// 800x600 with a 1024x500 panel becomes 1024x600 and triggers a resize. No resize happens in
	/// full screen, where the back buffer follows the display mode.
	/// </summary>
	internal void OnControlSizeChanged(XViewportPanel control) {
		if (control == null) throw new ArgumentNullException("control");
		lock(SyncRoot) {
			try {
				StartCSF(false);
				// grow the back buffer to the largest control
				Size controlSize = control.Size;
				bool grown = false;
				if (controlSize.Width > size.Width) {
					size.Width = controlSize.Width;
					grown = true;
				}
				if (controlSize.Height > size.Height) {
					size.Height = controlSize.Height;
					grown = true;
				}
				if (grown && !fullScreen) ResizeDevice();
			}
			finally {
				EndCSF(false);
			}
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/CheckDevice/*' />
	public bool CheckDevice(bool force, bool reset) {
		// Without force and without a loss flag, the method returns true at once. Otherwise it
		// tests the device and resets a lost or not-reset device. A failed reset rethrows only
		// when a reset was requested, and a non-owner thread gets false with the loss flag still
		// set. After success the flag and tryCounter are cleared, and a requested reset runs once
		// if none has happened yet.
		lock(SyncRoot) {
			if (force || deviceLost) {
				try {
					if (device == null) throw new InvalidOperationException();
					device.TestCooperativeLevel();
				}
				catch(DeviceLostException) {
					try {
						if (!InvokeResetDevice()) return false;
						reset = false;
					}
					catch(Exception) {
						if (reset) throw;
						return false;
					}
				}
				catch(DeviceNotResetException) {
					try {
						if (!InvokeResetDevice()) return false;
						reset = false;
					}
					catch(Exception) {
						if (reset) throw;
						return false;
					}
				}
				deviceLost = false;
				tryCounter = 0;
				if (reset) {
					if (!InvokeResetDevice()) return false;
				}
			}
			return true;
		}
	}

	/// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/CheckDevice2/*' />
	public bool CheckDevice() {
		// Acts only when the device is flagged lost, and never resets a healthy device.
		return CheckDevice(false, false);
	}

	/// <summary>
	/// The exception is reported first. Then the buffer usage is traced once per index, each lookup
	/// guarded separately, followed by the screen's usage and creation flags.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void ReportDrawPrimitivesFailed(Exception exc, int index) {
        if (exc == null) throw new ArgumentNullException("exc");
        MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(exc);
		Trace.WriteLine("Draw primitives failed");
		Trace.Indent();
		for(int i=0; i < index; i++) {
			try {
				int base1, stride1;
				Usage usage = device.GetStreamSource(0, out base1, out stride1).
				Description.Usage;
				Trace.WriteLine(string.Format("Primitives.VertexUsage [" + 
					i.ToString(CultureInfo.InvariantCulture) + "] = {0}", 
					usage.ToString()));
			}
			catch(Exception eex) {
				Trace.WriteLine(string.Format("Primitives.VertexUsage [" + 
					i.ToString(CultureInfo.InvariantCulture) + "] = error: {0}", 
					eex.Message));
			}
		}
		ReportUsageAndCreationAttributes();
		Trace.Unindent();
	}
	/// <summary>
	/// Works like the draw-primitives report and also traces the usage of the current index buffer,
	/// each lookup guarded separately.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void ReportDrawIndexedPrimitivesFailed(Exception exc, int index) {
        if (exc == null) throw new ArgumentNullException("exc");
        MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(exc);
		Trace.WriteLine("Draw primitives failed");
		Trace.Indent();
		for(int i=0; i < index; i++) {
			try {
				int base1, stride1;
				Usage usage = device.GetStreamSource(0, out base1, out stride1).
					Description.Usage;
				Trace.WriteLine(string.Format("Primitives.VertexUsage [" + 
					i.ToString(CultureInfo.InvariantCulture) + "] = {0}", 
					usage.ToString()));
			}
			catch(Exception eex) {
				Trace.WriteLine(string.Format("Primitives.VertexUsage [" + 
					i.ToString(CultureInfo.InvariantCulture) + "] = error: {0}", 
					eex.Message));
			}
		}
		try {
			Usage usage = device.Indices.Description.Usage;
			Trace.WriteLine(string.Format("Primitives.IndexBuffer = {0}", 
				usage.ToString()));
		}
		catch(Exception exception) {
			Trace.WriteLine(string.Format("Primitives.IndexBuffer = error: {0}", 
				exception.Message));
		}
		ReportUsageAndCreationAttributes();
		Trace.Unindent();
	}
	/// <summary>
	/// The exception is reported before mesh is checked for null. The mesh's vertex and index
	/// buffer usage are traced, each guarded, followed by the attribute range fields and the
	/// screen's usage flags.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void ReportDrawSubsetFailed(Exception exc, BaseMesh mesh, 
		AttributeRange attribute) 
	{
        if (exc == null) throw new ArgumentNullException("exc");
        MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(exc);
        if (mesh == null) throw new ArgumentNullException("mesh");
		Trace.WriteLine("Draw mesh subset failed");
		Trace.Indent();
		try {
			Usage usage = mesh.VertexBuffer.Description.Usage;
			Trace.WriteLine(string.Format("Mesh.VertexUsage = {0}", 
				usage.ToString()));
		}
		catch(Exception exception) {
			Trace.WriteLine(string.Format("Mesh.VertexUsage = error: {0}", 
				exception.Message));
		}
		try {
			Usage usage = mesh.IndexBuffer.Description.Usage;
			Trace.WriteLine(string.Format("Mesh.IndexBuffer = {0}", 
				usage.ToString()));
		}
		catch(Exception exception) {
			Trace.WriteLine(string.Format("Mesh.IndexBuffer = error: {0}", 
				exception.Message));
		}
		Trace.WriteLine(string.Format("AttributeId = {0}", attribute.AttributeId));
		Trace.WriteLine(string.Format("FaceCount = {0}", attribute.FaceCount));
		Trace.WriteLine(string.Format("FaceStart = {0}", attribute.FaceStart));
		Trace.WriteLine(string.Format("VertexCount = {0}", attribute.VertexCount));
		Trace.WriteLine(string.Format("VertexStart = {0}", attribute.VertexStart));
		ReportUsageAndCreationAttributes();
		Trace.Unindent();
	}
	/// <summary>
	/// The behavior flags are converted to text and split into lines, so each line is traced at the
	/// same indent.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public void ReportUsageAndCreationAttributes() {
		Trace.WriteLine(string.Format("IndexBufferUsage = {0}", 
			IndexBufferUsage.ToString()));
		Trace.WriteLine(string.Format("VertexBufferUsage = {0}", 
			VertexBufferUsage.ToString()));
		Trace.WriteLine(string.Format("MeshCreationFlags = {0}", 
			MeshCreationFlags.ToString()));
		Trace.WriteLine("DeviceCreationBehavior");
		Trace.Indent();
		foreach(string line in XStringUtility.SplitToLines(
			DeviceCreationBehavior.ToString())) {
			Trace.WriteLine(line);
		}
		Trace.Unindent();
	}
	#endregion
	#region Other....
	/// <summary>
	/// Under SyncRoot, CheckDevice is called and does work only when the device is flagged lost. A
	/// ready device runs any deferred reset and then renders the panel. Loss-type exceptions only
	/// request another paint, and other exceptions go to the PaintException handlers or to a trace
	/// plus an error dialog. Repaint requests stop once tryCounter reaches 10.
	/// </summary>
	public void PaintControl(XViewportPanel control) {
		if (control == null) throw new ArgumentNullException("control");
		if (control.IsDisposed) throw new ObjectDisposedException("control");
		try {
			lock(SyncRoot) {
				if (CheckDevice()) {
					// A paint may come before the render thread's next frame: the deferred reset
					// work (the state cache among it) runs first here too.
					if(deviceNeedsReset) PerformDeviceReset();
					control.Render();
				} 
				else if (tryCounter < 10) {
					// Invalidate(false) queues another paint, giving the device another chance;
					// the shared tryCounter limit of 10 stops these requests once Render's retries
					// are used up.
					control.Invalidate(false); // update next device chance
				}
			}
		}
		catch(XThreadAbortException) {
			throw;
		}
		catch(ThreadAbortException) {
			throw;
		}
		catch(DeviceNotResetException) {
			if (tryCounter < 10) control.Invalidate(false); // update next device chance
		}
		catch(OutOfMemoryException) {
			if (tryCounter < 10) control.Invalidate(false); // update next device chance
		}
		catch(DeviceLostException) {
			if (tryCounter < 10) control.Invalidate(false); // update next device chance
		}
		catch(Exception exc) {
			if (paintExceptionHandler != null) {
				paintExceptionHandler(this, new ThreadExceptionEventArgs(exc));
			}
			else {
				// report non fatal error
				Trace.WriteLine(String.Format(CultureInfo.CurrentUICulture, 
					"XScreen.PaintControl: exception \"{0}\"", exc.ToString()));
				// show error form
				if (control != null && !control.IsDisposed && 
					control.IsHandleCreated)
				{
					// The dialog is posted with BeginInvoke, so it opens after this paint call has
					// returned rather than inside it.
					control.BeginInvoke(new ThreadExceptionEventHandler(
						__PaintControlException), new Object[] {this, 
						new ThreadExceptionEventArgs(exc)});
				}
			}
			if (tryCounter < 10) {
				control.Invalidate(false); // update next device chance
			}
		}
	}
	/// <summary>
	/// The error dialog is owned by the current Form, which is the full-screen form or the focus
	/// window.
	/// </summary>
	private void __PaintControlException(object sender, ThreadExceptionEventArgs e) {
		// create and show rtl error dialog
		using (XRtlExceptionDialog dlg = new XRtlExceptionDialog()) {
			dlg.ShowDialog(Form, e.Exception, true);
		}
	}

	/// <summary>
	/// The add and remove accessors are synchronized on this instance, so subscribers can change
	/// from any thread.
	/// </summary>
	ThreadExceptionEventHandler paintExceptionHandler;
    /// <include file='RTLDocs.xml' path='RTLDocs/Members[@name="XScreen"]/PaintException/*' />
	public event ThreadExceptionEventHandler PaintException {
		[MethodImpl(MethodImplOptions.Synchronized)] add { paintExceptionHandler += value; }
        [MethodImpl(MethodImplOptions.Synchronized)] remove { paintExceptionHandler -= value; }
    }
	/// <summary>
	/// When the device is flagged lost, this tests it and resets it once. Otherwise it returns
	/// without doing anything.
	/// </summary>
	public void ActivateControl(XViewportPanel control) {
		lock (SyncRoot) {
			CheckDevice(false, true);
		}
	}	

	/// <summary>
	/// PerformDeviceReset resets this queue after every device reset.
	/// </summary>
	internal XRenderQueue renderQueue = new XRenderQueue();

	/// <summary>
	/// Counts Render passes spent while the device is lost, and a successful CheckDevice sets it
	/// back to 0. At 10, Render stops scheduling resets and paint handlers stop requesting
	/// repaints.
	/// </summary>
	int tryCounter;
	
	/// <summary>
	/// While lost, only the render thread backs off and posts _SafeResetDevice to the UI thread. It
	/// returns 0 without drawing. Otherwise any deferred reset runs, and either the full-screen
	/// panel alone or every registered panel renders. The return value counts panels whose Render
	/// returned true.
	/// </summary>
	internal int Render() {
		int returnValue;
		lock(SyncRoot) {
			if(deviceLost) {
				if (XSpace.IsCurrentThreadRenderThread) {
					// The pause depends on tryCounter: 0 ms, 100 ms twice, 200 ms three times,
					// then 400 ms four times, 2400 ms over ten passes. Example: at 9 the thread
					// sleeps 400 ms, the counter becomes 10 and no more resets are posted. The
					// sleep holds SyncRoot, so other lockers wait too.
					switch (tryCounter) {
						case 1:
							Thread.Sleep(100); break;
						case 2:
							Thread.Sleep(100); break;
						case 3:
							Thread.Sleep(200); break;
						case 4:
							Thread.Sleep(200); break;
						case 5:
							Thread.Sleep(200); break;
						case 6:
							Thread.Sleep(400); break;
						case 7:
							Thread.Sleep(400); break;
						case 8:
							Thread.Sleep(400); break;
						case 9:
							Thread.Sleep(400); break;
						case 0: break;
					}
					tryCounter++;
					 // This can cause invocation to be null
					if (tryCounter < 10 && InvokeControl != null)
						InvokeControl.BeginInvoke(new MethodInvoker(_SafeResetDevice));
				}
				returnValue = 0;
			} else {
				int rendered = 0;
				try {
					StartCSF(false);

					// Deferred reset work runs under the reader lock before any panel draws, so
					// panels never render with stale states after a reset.
					if(deviceNeedsReset) PerformDeviceReset();

					if(fullScreen) {
						if(fullScreenControl.Render()) rendered++;
					} else {
						lock(controls.SyncRoot){
							for(int i=0, count = controls.Count; i < count; i++) {
								XViewportPanel control = (XViewportPanel)controls[i];
								if(control.Render()) rendered++;
							}
						}
					}
				} catch(DeviceLostException){
					deviceLost = true;
					// The finally block still releases the reader lock on this early return.
					return 0;
				} catch(Exception e) {
					Trace.WriteLine(String.Format(CultureInfo.CurrentUICulture, 
						"XScreen.Render: Unhandled exception \"{0}\" {1}", e.Message, e.StackTrace));
					// Any other failure also marks the device lost. Panels counted before the
					// failure are still returned.
					deviceLost = true;
				} finally {
					EndCSF(false);
				}

				returnValue = rendered;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Runs on the UI thread through BeginInvoke. Errors other than thread abort or interrupt are
	/// reported and swallowed, so a failed reset never escapes into the message loop. The reset
	/// takes effect only when the UI thread owns the device.
	/// </summary>
	private void _SafeResetDevice() {
		try {
			SafeResetDevice();
		}
		catch(XThreadAbortException) {
			throw;
		}
		catch(ThreadAbortException) {
			throw;
		}
		catch(ThreadInterruptedException) {
			throw;
		}
		catch(Exception exc) {
			ErrorReportingLogger.ReportNonfatalException(exc);
		}
	}

	/// <summary>
	/// This handler and the next one are subscribed in the constructor and removed in Dispose, and
	/// they take no action.
	/// </summary>
	private void Application_ApplicationExit(object sender, EventArgs e) {
	}

	private void Application_ThreadExit(object sender, EventArgs e) {
	}

	/// <summary>
	/// Like OnDeviceDisposing, this handler is attached at device creation and takes no action.
	/// </summary>
	private void OnDeviceLost(object sender, EventArgs e) {
	}
	#endregion // Other...

	#region Display mode comparers
	/// <summary>
	/// Sorts in descending order by color bits, then width, height and refresh rate. Example:
	/// X8R8G8B8 1024x768 comes before R5G6B5 1280x1024, since 24 bits rank above 16. Zero means all
	/// four keys match, which is what GetDisplayModes relies on to drop duplicates.
	/// </summary>
	private class DisplayModeComparer : IComparer {
		public static DisplayModeComparer Instance = new DisplayModeComparer();

		public int Compare(object x, object y) {
			DisplayMode first = (DisplayMode)x;
			DisplayMode second = (DisplayMode)y;
			int firstBits = GetDisplayModeFormatColorsBitCount(first.Format);
			int secondBits = GetDisplayModeFormatColorsBitCount(second.Format);
			// order descending by colors, size and refresh rate
			if (firstBits != secondBits) return secondBits - firstBits;
			if (first.Width != second.Width) return second.Width - first.Width;
			if (first.Height != second.Height) return second.Height - first.Height;
			return second.RefreshRate - first.RefreshRate;
		}
	}

	/// <summary>
	/// Sorts widest first and then tallest. Zero only for identical sizes, which lets
	/// GetDisplayModesSizes drop duplicates.
	/// </summary>
	private class DisplayModeSizeComparer : IComparer {
		public static DisplayModeSizeComparer Instance = new DisplayModeSizeComparer();

		public int Compare(object x, object y) {
			Size first = (Size)x;
			Size second = (Size)y;
			if (first.Width != second.Width) return second.Width - first.Width;
			return second.Height - first.Height;
		}
	}

	private class DisplayModeFormatComparer : IComparer {
		public static DisplayModeFormatComparer Instance = new DisplayModeFormatComparer();

		/// <summary>
		/// Formats compare only by color bit count. The four accepted formats all have different
		/// counts, so equal results occur only for the same format.
		/// </summary>
		public int Compare(object x, object y) {
			int firstBits = GetDisplayModeFormatColorsBitCount((Format)x);
			int secondBits = GetDisplayModeFormatColorsBitCount((Format)y);
			return secondBits - firstBits;
		}
	}
	#endregion
}

}
