// Stands in for Managed DirectX: the Direct3D and D3DX enumerations the tree uses. Values follow
// the Direct3D 9 constants, so numbers stored in settings keep their meaning.
using System;

namespace Microsoft.DirectX.Direct3D
{
	public enum Format
	{
		Unknown = 0, R8G8B8 = 20, A8R8G8B8 = 21, X8R8G8B8 = 22, R5G6B5 = 23, X1R5G5B5 = 24, A1R5G5B5 = 25,
		A4R4G4B4 = 26, R3G3B2 = 27, A8 = 28, A8R3G3B2 = 29, X4R4G4B4 = 30, A2B10G10R10 = 31, A8B8G8R8 = 32,
		X8B8G8R8 = 33, G16R16 = 34, A2R10G10B10 = 35, A16B16G16R16 = 36, A8P8 = 40, P8 = 41, L8 = 50,
		A8L8 = 51, A4L4 = 52, A2W10V10U10 = 67, L16 = 81, A16B16G16R16F = 113, A32B32G32R32F = 116,
	}

	public enum DepthFormat
	{
		D16Lockable = 70, D32 = 71, D15S1 = 73, D24S8 = 75, D24X8 = 77, D24X4S4 = 79, D16 = 80,
		D32SingleLockable = 82, D24SingleS8 = 83,
	}

	public enum MultiSampleType
	{
		None = 0, TwoSamples = 2, FourSamples = 4,
	}

	public enum DeviceType
	{
		Hardware = 1, Reference = 2, Software = 3,
	}

	[Flags]
	public enum CreateFlags
	{
		FpuPreserve = 0x2, MultiThreaded = 0x4, PureDevice = 0x10, SoftwareVertexProcessing = 0x20,
		HardwareVertexProcessing = 0x40,
	}

	public enum SwapEffect
	{
		/// <summary>
		/// Only Discard is declared in this stub, while Direct3D 9 also defines Flip (2) and Copy
		/// (3).
		/// </summary>
		Discard = 1,
	}

	public enum PresentInterval
	{
		Default = 0, One = 1,
	}

	[Flags]
	public enum PresentFlag
	{
		None = 0, DiscardDepthStencil = 2,
	}

	[Flags]
	public enum ClearFlags
	{
		Target = 1, ZBuffer = 2,
	}

	[Flags]
	public enum Usage
	{
		None = 0, RenderTarget = 0x1, DepthStencil = 0x2, SoftwareProcessing = 0x10, AutoGenerateMipMap = 0x400,
		QueryPostPixelShaderBlending = 0x80000,
	}

	public enum Pool
	{
		/// <summary>
		/// Only Managed is declared in this stub, while the Managed DirectX Pool also has Default
		/// (0), SystemMemory (2) and Scratch (3).
		/// </summary>
		Managed = 1,
	}

	[Flags]
	public enum LockFlags
	{
		None = 0, ReadOnly = 0x10, NoSystemLock = 0x800,
	}

	/// <summary>Flexible vertex format bits.</summary>
	[Flags]
	public enum VertexFormats
	{
		Position = 0x2, Transformed = 0x4, Normal = 0x10, PositionNormal = 0x12, Diffuse = 0x40,
		Texture1 = 0x100, Texture2 = 0x200, TextureCountMask = 0xF00,
	}

	public enum PrimitiveType
	{
		LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5,
	}

	public enum ResourceType
	{
		Surface = 1,
	}

	public enum TransformType
	{
		View = 2, Projection = 3, Texture0 = 16, World = 256,
	}

	public enum Cull
	{
		None = 1, Clockwise = 2, CounterClockwise = 3,
	}

	public enum FillMode
	{
		WireFrame = 2, Solid = 3,
	}

	public enum ShadeMode
	{
		Flat = 1, Gouraud = 2,
	}

	public enum Compare
	{
		/// <summary>
		/// Only LessEqual is declared in this stub, while the Direct3D 9 comparison functions run
		/// from Never (1) to Always (8), with LessEqual at 4.
		/// </summary>
		LessEqual = 4,
	}

	public enum Blend
	{
		Zero = 1, One = 2, SourceAlpha = 5, InvSourceAlpha = 6, DestinationColor = 9,
	}

	public enum FogMode
	{
		None = 0,
	}

	public enum VertexBlend
	{
		Disable = 0,
	}

	public enum LightType
	{
		Point = 1, Spot = 2, Directional = 3,
	}

	public enum TextureOperation
	{
		Disable = 1, SelectArg1 = 2, Modulate = 4, Add = 7, AddSigned = 8, BlendTextureAlpha = 13,
		BlendFactorAlpha = 14, BumpEnvironmentMap = 22, BumpEnvironmentMapLuminance = 23, DotProduct3 = 24,
	}

	public enum TextureArgument
	{
		Current = 1, TextureColor = 2, TFactor = 3,
	}

	public enum TextureAddress
	{
		Wrap = 1, Mirror = 2, Clamp = 3, Border = 4, MirrorOnce = 5,
	}

	public enum TextureFilter
	{
		None = 0, Point = 1, Linear = 2, Anisotropic = 3,
	}

	public enum TextureTransform
	{
		Disable = 0, Count2 = 2,
	}

	public enum BackBufferType
	{
		Mono = 0, Left = 1, Right = 2,
	}

	public enum ImageFileFormat
	{
		Bmp = 0, Jpg = 1, Tga = 2, Png = 3, Dds = 4, Ppm = 5, Dib = 6, Hdr = 7, Pfm = 8,
	}

	/// <summary>D3DX image filters.</summary>
	[Flags]
	public enum Filter
	{
		None = 1, Triangle = 4, Box = 5, Dither = 0x80000,
	}

	[Flags]
	public enum MeshFlags
	{
		Use32Bit = 0x1, Managed = 0x220, SoftwareProcessing = 0x18000, OptimizeCompact = 0x1000000,
		OptimizeAttributeSort = 0x2000000, OptimizeVertexCache = 0x4000000,
	}

	public enum CleanType
	{
		BackFacing = 1, Optimization = 1, Simplification = 3,
	}

	public enum DeclarationUsage
	{
		Position = 0, Normal = 3, TextureCoordinate = 5, Color = 10,
	}

	public enum XFileFormat
	{
		Binary = 0, Text = 1, Compressed = 2,
	}

	/// <summary>Text layout flags of <see cref="Font.DrawText"/>.</summary>
	[Flags]
	public enum DrawTextFormat
	{
		None = 0, Center = 0x1, Right = 0x2, VerticalCenter = 0x4, Bottom = 0x8, SingleLine = 0x20,
		ExpandTabs = 0x40, NoClip = 0x100,
	}
}
