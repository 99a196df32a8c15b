// Stands in for Managed DirectX: Microsoft.DirectX.Direct3D.Device and its parameters. The device
// keeps the state it is given and draws nothing.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>A Direct3D device that records its state and draws nothing.</summary>
	public class Device : IDisposable
	{
		PresentParameters presentationParameters;
		DeviceCreationParameters creationParameters;
		RenderStateManager renderState = new RenderStateManager();
		TextureStateManagerCollection textureState = new TextureStateManagerCollection();
		SamplerStateManagerCollection samplerState = new SamplerStateManagerCollection();
		Transforms transform = new Transforms();
		LightsCollection lights = new LightsCollection();
		VertexBuffer[] streams = new VertexBuffer[16];
		int[] streamStrides = new int[16];
		int[] streamOffsets = new int[16];
		bool disposed;

		public Device(int adapter, DeviceType deviceType, IntPtr renderWindowHandle, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
		{
			this.creationParameters = new DeviceCreationParameters(adapter, deviceType, renderWindowHandle, behaviorFlags);
			this.presentationParameters = Resolve(presentationParameters);
			SoftwareVertexProcessing = (behaviorFlags & CreateFlags.SoftwareVertexProcessing) != 0;
			Viewport = DefaultViewport();
		}

		public event EventHandler DeviceLost;
		public event EventHandler DeviceReset;
		public event CancelEventHandler DeviceResizing;
		public event EventHandler Disposing;

		public DeviceCreationParameters CreationParameters
		{
			get { return creationParameters; }
		}

		public PresentParameters PresentationParameters
		{
			get { return presentationParameters; }
		}

		public RenderStateManager RenderState
		{
			get { return renderState; }
		}

		public TextureStateManagerCollection TextureState
		{
			get { return textureState; }
		}

		public SamplerStateManagerCollection SamplerState
		{
			get { return samplerState; }
		}

		public Transforms Transform
		{
			get { return transform; }
		}

		public LightsCollection Lights
		{
			get { return lights; }
		}

		public VertexFormats VertexFormat { get; set; }

		public VertexShader VertexShader { get; set; }

		public IndexBuffer Indices { get; set; }

		public Material Material { get; set; }

		public Viewport Viewport { get; set; }

		public bool SoftwareVertexProcessing { get; set; }

		public bool Disposed
		{
			get { return disposed; }
		}

		/// <summary>Video memory left for textures: the stand-in has no video memory of its own and reports a fixed 256 MB.</summary>
		public int AvailableTextureMemory
		{
			get { return 256 * 1024 * 1024; }
		}

		/// <summary>The capabilities of the adapter the device runs on.</summary>
		public Caps DeviceCaps
		{
			get { return Manager.GetDeviceCaps(creationParameters.AdapterOrdinal, creationParameters.DeviceType); }
		}

		/// <summary>The display mode of the adapter the device runs on.</summary>
		public DisplayMode DisplayMode
		{
			get { return Manager.Adapters[creationParameters.AdapterOrdinal].CurrentDisplayMode; }
		}

		/// <summary>Nothing is ever lost on the stand-in, so this never throws.</summary>
		public void TestCooperativeLevel()
		{
			if (disposed)
				throw new ObjectDisposedException("Device");
		}

		/// <summary>Takes new presentation parameters and raises the reset events.</summary>
		public void Reset(params PresentParameters[] presentationParameters)
		{
			CancelEventArgs resizing = new CancelEventArgs();
			if (DeviceResizing != null)
				DeviceResizing(this, resizing);
			if (resizing.Cancel)
				return;
			if (DeviceLost != null)
				DeviceLost(this, EventArgs.Empty);
			if (presentationParameters.Length > 0)
				this.presentationParameters = Resolve(presentationParameters);
			Viewport = DefaultViewport();
			if (DeviceReset != null)
				DeviceReset(this, EventArgs.Empty);
		}

		/// <summary>A copy of the parameters in which a back buffer size of 0 takes the client size of the device window, as Direct3D does in windowed mode.</summary>
		PresentParameters Resolve(PresentParameters[] presentationParameters)
		{
			PresentParameters p = presentationParameters.Length > 0 ? (PresentParameters)presentationParameters[0].Clone() : new PresentParameters();
			IntPtr window = p.DeviceWindowHandle != IntPtr.Zero ? p.DeviceWindowHandle : creationParameters.FocusWindow;
			System.Windows.Forms.Control control = null;
			try
			{
				if (window != IntPtr.Zero)
					control = System.Windows.Forms.Control.FromHandle(window);
			}
			catch (InvalidCastException)
			{
				// Mono's Control.FromHandle fails for a window that is not a control (a bare
				// NativeWindow); such a window has no client size to take.
			}
			if (control != null)
			{
				if (p.BackBufferWidth == 0)
					p.BackBufferWidth = control.ClientSize.Width;
				if (p.BackBufferHeight == 0)
					p.BackBufferHeight = control.ClientSize.Height;
			}
			p.BackBufferWidth = Math.Max(p.BackBufferWidth, 1);
			p.BackBufferHeight = Math.Max(p.BackBufferHeight, 1);
			return p;
		}

		Viewport DefaultViewport()
		{
			Viewport v = new Viewport();
			v.Width = presentationParameters.BackBufferWidth;
			v.Height = presentationParameters.BackBufferHeight;
			v.MaxZ = 1;
			return v;
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
			streams[streamNumber] = streamData;
			streamOffsets[streamNumber] = offsetInBytes;
			streamStrides[streamNumber] = streamData != null ? streamData.Stride : 0;
		}

		public VertexBuffer GetStreamSource(int streamNumber, out int offsetInBytes, out int stride)
		{
			offsetInBytes = streamOffsets[streamNumber];
			stride = streamStrides[streamNumber];
			return streams[streamNumber];
		}

		/// <summary>
		/// The stage and texture are ignored and nothing is kept, unlike Direct3D, which binds the
		/// texture to that stage for later draws.
		/// </summary>
		public void SetTexture(int stage, BaseTexture texture)
		{
		}

		public void SetTransform(TransformType state, Matrix matrix)
		{
			transform[state] = matrix;
		}

		/// <summary>The back buffer as a surface of the presentation size.</summary>
		public Surface GetRenderTarget(int renderTargetIndex)
		{
			// The index is ignored and each call makes a new surface of the presentation size,
			// whereas Direct3D hands back the device's own render target surface for that index.
			return new Surface(presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight,
				presentationParameters.BackBufferFormat == Format.Unknown ? Format.X8R8G8B8 : presentationParameters.BackBufferFormat);
		}

		/// <summary>The back buffer of the device's one swap chain, as <see cref="GetRenderTarget"/>.</summary>
		public Surface GetBackBuffer(int swapChain, int backBuffer, BackBufferType type)
		{
			return GetRenderTarget(0);
		}

		/// <summary>
		/// Clear and the scene, present and draw calls after it have empty bodies in this stub and
		/// touch no buffer, unlike Direct3D, which clears, draws into and presents the back buffer.
		/// </summary>
		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
		{
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		public void Present()
		{
		}

		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
		}

		public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primCount)
		{
		}

		public void DrawIndexedUserPrimitives(PrimitiveType primitiveType, int minVertexIndex, int numVertexIndices, int primitiveCount, object indexData, bool sixteenBitIndices, object vertexStreamZeroData)
		{
		}

		public void Dispose()
		{
			if (disposed)
				return;
			if (Disposing != null)
				Disposing(this, EventArgs.Empty);
			disposed = true;
		}
	}

	/// <summary>How a device was created.</summary>
	public struct DeviceCreationParameters
	{
		int adapterOrdinal;
		DeviceType deviceType;
		IntPtr focusWindow;
		CreateFlags behavior;

		internal DeviceCreationParameters(int adapterOrdinal, DeviceType deviceType, IntPtr focusWindow, CreateFlags behavior)
		{
			this.adapterOrdinal = adapterOrdinal;
			this.deviceType = deviceType;
			this.focusWindow = focusWindow;
			this.behavior = behavior;
		}

		public int AdapterOrdinal
		{
			get { return adapterOrdinal; }
		}

		public DeviceType DeviceType
		{
			get { return deviceType; }
		}

		public IntPtr FocusWindow
		{
			get { return focusWindow; }
		}

		public BehaviorFlags Behavior
		{
			get { return new BehaviorFlags(behavior); }
		}
	}

	/// <summary>The creation flags of a device.</summary>
	public struct BehaviorFlags
	{
		CreateFlags value;

		public BehaviorFlags(CreateFlags value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	/// <summary>The vertex shader slot of the device (the stand-in runs the fixed pipeline only).</summary>
	public class VertexShader
	{
	}

	/// <summary>The presentation parameters of a device.</summary>
	public class PresentParameters : ICloneable
	{
		public Format BackBufferFormat;
		public int BackBufferWidth;
		public int BackBufferHeight;
		public int BackBufferCount;
		public bool Windowed;
		public IntPtr DeviceWindowHandle;
		public MultiSampleType MultiSample;
		public int MultiSampleQuality;
		public int FullScreenRefreshRateInHz;
		public PresentFlag PresentFlag;
		public SwapEffect SwapEffect;
		public PresentInterval PresentationInterval;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
		public bool ForceNoMultiThreadedFlag;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	/// <summary>A display mode of an adapter.</summary>
	public struct DisplayMode
	{
		public int Width;
		public int Height;
		public int RefreshRate;
		public Format Format;

		public override string ToString()
		{
			return Width + "x" + Height + " " + RefreshRate + "Hz " + Format;
		}
	}

	/// <summary>The rectangle and depth range drawn into.</summary>
	public struct Viewport
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public float MinZ;
		public float MaxZ;
	}

	/// <summary>The transforms of a device.</summary>
	public class Transforms
	{
		System.Collections.Generic.Dictionary<TransformType, Matrix> matrices = new System.Collections.Generic.Dictionary<TransformType, Matrix>();

		internal Matrix this[TransformType type]
		{
			get
			{
				Matrix m;
				return matrices.TryGetValue(type, out m) ? m : Matrix.Identity;
			}
			set { matrices[type] = value; }
		}

		public Matrix View
		{
			get { return this[TransformType.View]; }
			set { this[TransformType.View] = value; }
		}

		public Matrix Projection
		{
			get { return this[TransformType.Projection]; }
			set { this[TransformType.Projection] = value; }
		}
	}

	/// <summary>The render states of a device.</summary>
	public class RenderStateManager
	{
		public bool Lighting = true;
		public bool ZBufferEnable = true;
		public bool ZBufferWriteEnable = true;
		public Compare ZBufferFunction = Compare.LessEqual;
		public bool AlphaBlendEnable;
		public Blend SourceBlend = Blend.SourceAlpha;
		public Blend DestinationBlend = Blend.InvSourceAlpha;
		public bool FogEnable;
		public FogMode FogTableMode;
		public FogMode FogVertexMode;
		public Color FogColor;
		public float FogStart;
		public float FogEnd = 1;
		public float FogDensity = 1;
		public bool NormalizeNormals;
		public bool MultiSampleAntiAlias = true;
		public bool SpecularEnable;
		public bool DitherEnable;
		public Cull CullMode = Cull.CounterClockwise;
		public ShadeMode ShadeMode = ShadeMode.Gouraud;
		public FillMode FillMode = FillMode.Solid;
		public float DepthBias;
		public int TextureFactor = -1;
	}

	/// <summary>The texture stage states of a device, by stage.</summary>
	public class TextureStateManagerCollection
	{
		TextureState[] stages = new TextureState[8];

		public TextureState this[int index]
		{
			get
			{
				if (stages[index] == null)
					stages[index] = new TextureState(index);
				return stages[index];
			}
		}
	}

	/// <summary>The states of one texture stage.</summary>
	public sealed class TextureState : TextureStateManager
	{
		internal TextureState(int stage)
			: base(stage)
		{
		}
	}

	/// <summary>The states of a texture stage.</summary>
	public class TextureStateManager
	{
		internal TextureStateManager(int stage)
		{
			ColorOperation = stage == 0 ? TextureOperation.Modulate : TextureOperation.Disable;
			AlphaOperation = stage == 0 ? TextureOperation.SelectArg1 : TextureOperation.Disable;
			TextureCoordinateIndex = stage;
		}

		public TextureOperation ColorOperation;
		public TextureOperation AlphaOperation;
		public TextureArgument ColorArgument0 = TextureArgument.Current;
		public TextureArgument ColorArgument1 = TextureArgument.TextureColor;
		public TextureArgument ColorArgument2 = TextureArgument.Current;
		public TextureArgument AlphaArgument0 = TextureArgument.Current;
		public TextureArgument AlphaArgument1 = TextureArgument.TextureColor;
		public TextureArgument AlphaArgument2 = TextureArgument.Current;
		public TextureTransform TextureTransform;
		public int TextureCoordinateIndex;
		public float BumpEnvironmentLuminanceOffset;
		public float BumpEnvironmentLuminanceScale;
		public float BumpEnvironmentMaterial00;
		public float BumpEnvironmentMaterial01;
		public float BumpEnvironmentMaterial10;
		public float BumpEnvironmentMaterial11;
	}

	/// <summary>The sampler states of a device, by sampler.</summary>
	public class SamplerStateManagerCollection
	{
		SamplerStateManager[] samplers = new SamplerStateManager[16];

		public SamplerStateManager this[int index]
		{
			get
			{
				if (samplers[index] == null)
					samplers[index] = new SamplerStateManager();
				return samplers[index];
			}
		}
	}

	/// <summary>The states of one sampler.</summary>
	public class SamplerStateManager
	{
		public TextureAddress AddressU = TextureAddress.Wrap;
		public TextureAddress AddressV = TextureAddress.Wrap;
		public int BorderColorValue;
		public TextureFilter MinFilter = TextureFilter.Point;
		public TextureFilter MagFilter = TextureFilter.Point;
		public TextureFilter MipFilter = TextureFilter.None;
		public int MaxAnisotropy = 1;
	}
}
