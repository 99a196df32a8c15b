using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The capabilities of a screen's device, read once when the device is created and then
	/// consulted by materials, textures and viewports before they set a render state.
	/// </summary>
	public class XDeviceCaps
	{
		private Caps caps;

		/// <summary>
		/// Reads the capabilities of <paramref name="device"/>; without a device, those of the
		/// default adapter's hardware device.
		/// </summary>
		public void FromDevice(Device device)
		{
			if (device != null)
				caps = device.DeviceCaps;
			else
				caps = Manager.GetDeviceCaps(0, DeviceType.Hardware);
		}

		/// <summary>
		/// All capabilities as the device reports them.
		/// </summary>
		public Caps Caps
		{
			get { return caps; }
		}

		/// <summary>
		/// Rasterizer capabilities (dithering, depth bias).
		/// </summary>
		public RasterCaps RasterCaps
		{
			get { return caps.RasterCaps; }
		}

		/// <summary>
		/// Texture capabilities (power-of-two and square sizes, alpha).
		/// </summary>
		public TextureCaps TextureCaps
		{
			get { return caps.TextureCaps; }
		}

		/// <summary>
		/// Texture stage operations the device can blend with.
		/// </summary>
		public TextureOperationCaps TextureOperationCaps
		{
			get { return caps.TextureOperationCaps; }
		}

		/// <summary>
		/// Filter for mipmaps the driver generates: linear where it generates them, none otherwise.
		/// </summary>
		public TextureFilter MaxMipFilter
		{
			get { return caps.DriverCaps.CanAutoGenerateMipMap ? TextureFilter.Linear : TextureFilter.None; }
		}
	}
}
