// Stands in for Managed DirectX: Microsoft.DirectX.Direct3D.Manager, its one adapter and the
// device capabilities. The adapter is the stand-in itself: it reports the desktop's display mode.
using System;
using System.Collections;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>The adapters of the machine (one: the stand-in) and what they support.</summary>
	public static class Manager
	{
		static AdapterListCollection adapters = new AdapterListCollection();

		public static AdapterListCollection Adapters
		{
			get { return adapters; }
		}

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
		{
			return new Caps(adapter, deviceType);
		}

		/// <summary>Every device type runs on the stand-in; <paramref name="result"/> is 0 (success).</summary>
		public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat, Format backBufferFormat, bool windowed, out int result)
		{
			result = 0;
			return true;
		}

		/// <summary>Every resource format is accepted; <paramref name="result"/> is 0 (success).</summary>
		public static bool CheckDeviceFormat(int adapter, DeviceType deviceType, Format adapterFormat, Usage usage, ResourceType resourceType, DepthFormat checkFormat, out int result)
		{
			result = 0;
			return true;
		}

		/// <summary>Every resource format is accepted.</summary>
		public static bool CheckDeviceFormat(int adapter, DeviceType deviceType, Format adapterFormat, Usage usage, ResourceType resourceType, Format checkFormat)
		{
			return true;
		}

		/// <summary>Every depth format matches every render target; <paramref name="result"/> is 0 (success).</summary>
		public static bool CheckDepthStencilMatch(int adapter, DeviceType deviceType, Format adapterFormat, Format renderTargetFormat, DepthFormat depthStencilFormat, out int result)
		{
			result = 0;
			return true;
		}

		/// <summary>The stand-in draws nothing, so it offers no multisampling: only <see cref="MultiSampleType.None"/> is supported (one quality level).</summary>
		public static bool CheckDeviceMultiSampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultiSampleType multiSampleType, out int result, out int qualityLevels)
		{
			return CheckMultiSample(multiSampleType, out result, out qualityLevels);
		}

		/// <summary>As the <see cref="Format"/> overload, for a depth format.</summary>
		public static bool CheckDeviceMultiSampleType(int adapter, DeviceType deviceType, DepthFormat surfaceFormat, bool windowed, MultiSampleType multiSampleType, out int result, out int qualityLevels)
		{
			return CheckMultiSample(multiSampleType, out result, out qualityLevels);
		}

		static bool CheckMultiSample(MultiSampleType multiSampleType, out int result, out int qualityLevels)
		{
			bool supported = multiSampleType == MultiSampleType.None;
			result = supported ? 0 : 1;
			qualityLevels = supported ? 1 : 0;
			return supported;
		}
	}

	/// <summary>The adapters of the machine.</summary>
	public class AdapterListCollection : IEnumerable
	{
		AdapterInformation[] adapters = new AdapterInformation[] { new AdapterInformation(0) };

		public int Count
		{
			get { return adapters.Length; }
		}

		public AdapterInformation this[int index]
		{
			get { return adapters[index]; }
		}

		public IEnumerator GetEnumerator()
		{
			return adapters.GetEnumerator();
		}
	}

	/// <summary>One adapter: the stand-in, showing on the desktop.</summary>
	public class AdapterInformation
	{
		int adapter;

		internal AdapterInformation(int adapter)
		{
			this.adapter = adapter;
		}

		public int Adapter
		{
			get { return adapter; }
		}

		public AdapterDetails Information
		{
			get { return new AdapterDetails(); }
		}

		/// <summary>The desktop's size in 32-bit colour at 60 Hz.</summary>
		public DisplayMode CurrentDisplayMode
		{
			get
			{
				System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
				DisplayMode mode = new DisplayMode();
				mode.Width = bounds.Width;
				mode.Height = bounds.Height;
				mode.RefreshRate = 60;
				mode.Format = Format.X8R8G8B8;
				return mode;
			}
		}

		/// <summary>The one mode the stand-in offers: the current one.</summary>
		public DisplayModeCollection SupportedDisplayModes
		{
			get { return new DisplayModeCollection(new DisplayMode[] { CurrentDisplayMode }); }
		}
	}

	/// <summary>The display modes of an adapter.</summary>
	public class DisplayModeCollection : IEnumerable
	{
		DisplayMode[] modes;

		internal DisplayModeCollection(DisplayMode[] modes)
		{
			this.modes = modes;
		}

		public IEnumerator GetEnumerator()
		{
			return modes.GetEnumerator();
		}
	}

	/// <summary>The identity of an adapter: here, the stand-in's own.</summary>
	public class AdapterDetails
	{
		public string Description
		{
			get { return "Managed DirectX stand-in (draws nothing)"; }
		}

		public string DeviceName
		{
			get { return "ManagedDirectXStandIn"; }
		}

		public string DriverName
		{
			get { return typeof(AdapterDetails).Assembly.GetName().Name + ".dll"; }
		}

		public Version DriverVersion
		{
			get { return typeof(AdapterDetails).Assembly.GetName().Version; }
		}

		public Guid DeviceIdentifier
		{
			get { return Guid.Empty; }
		}

		public int VendorId
		{
			get { return 0; }
		}

		public int DeviceId
		{
			get { return 0; }
		}

		public int SubSystemId
		{
			get { return 0; }
		}

		public int Revision
		{
			get { return 0; }
		}

		public int WhqlLevel
		{
			get { return 0; }
		}
	}

	/// <summary>What a device of an adapter can do.</summary>
	public struct Caps
	{
		int adapterOrdinal;
		DeviceType deviceType;

		internal Caps(int adapterOrdinal, DeviceType deviceType)
		{
			this.adapterOrdinal = adapterOrdinal;
			this.deviceType = deviceType;
		}

		public int AdapterOrdinal
		{
			get { return adapterOrdinal; }
		}

		public DeviceType DeviceType
		{
			get { return deviceType; }
		}

		/// <summary>The stand-in transforms in software and is not a pure device.</summary>
		public DeviceCaps DeviceCaps
		{
			get { return new DeviceCaps(); }
		}

		/// <summary>The stand-in samples without anisotropic filtering.</summary>
		public int MaxAnisotropy
		{
			get { return 1; }
		}

		/// <summary>The stand-in generates no mipmaps.</summary>
		public DriverCaps DriverCaps
		{
			get { return new DriverCaps(); }
		}

		public RasterCaps RasterCaps
		{
			get { return new RasterCaps(); }
		}

		public TextureCaps TextureCaps
		{
			get { return new TextureCaps(); }
		}

		public TextureOperationCaps TextureOperationCaps
		{
			get { return new TextureOperationCaps(); }
		}

		/// <summary>Texture stages: 8, as the stand-in's device keeps.</summary>
		public int MaxSimultaneousTextures
		{
			get { return 8; }
		}

		public int MaxTextureWidth
		{
			get { return 4096; }
		}

		public int MaxTextureHeight
		{
			get { return 4096; }
		}
	}

	/// <summary>Rasterizer capabilities: the stand-in takes every render state, so it reports them supported.</summary>
	public struct RasterCaps
	{
		public bool SupportsDither
		{
			get { return true; }
		}

		public bool SupportsDepthBias
		{
			get { return true; }
		}
	}

	/// <summary>Texture capabilities: the stand-in's textures have any size and an alpha channel.</summary>
	public struct TextureCaps
	{
		public bool SupportsPower2
		{
			get { return false; }
		}

		public bool SupportsSquareOnly
		{
			get { return false; }
		}

		public bool SupportsAlpha
		{
			get { return true; }
		}
	}

	/// <summary>Texture stage operations: the stand-in takes every operation, so it reports them supported.</summary>
	public struct TextureOperationCaps
	{
		public bool SupportsDotProduct3
		{
			get { return true; }
		}

		public bool SupportsBumpEnvironmentMap
		{
			get { return true; }
		}

		public bool SupportsBumpEnvironmentMapLuminance
		{
			get { return true; }
		}
	}

	/// <summary>Device capability flags.</summary>
	public struct DeviceCaps
	{
		public bool SupportsHardwareTransformAndLight
		{
			get { return false; }
		}

		public bool SupportsPureDevice
		{
			get { return false; }
		}
	}

	/// <summary>Driver capability flags.</summary>
	public struct DriverCaps
	{
		public bool CanAutoGenerateMipMap
		{
			get { return false; }
		}
	}
}
