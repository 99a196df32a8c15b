using System;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// How a material's textures are sampled: the minification, magnification and mipmap filters
	/// set on each texture stage the material uses. The modes are shared instances.
	/// </summary>
	public sealed class XTextureFiltering
	{
		/// <summary>
		/// Bilinear sampling with linear mipmap blending.
		/// </summary>
		public static readonly XTextureFiltering Linear = new XTextureFiltering(TextureFilter.Linear, TextureFilter.Linear, TextureFilter.Linear);
		/// <summary>
		/// Anisotropic minification (linear where the device lacks it) with linear magnification.
		/// </summary>
		public static readonly XTextureFiltering Anisotropic = new XTextureFiltering(TextureFilter.Anisotropic, TextureFilter.Linear, TextureFilter.Linear);

		private readonly TextureFilter minFilter;
		private readonly TextureFilter magFilter;
		private readonly TextureFilter mipFilter;

		private XTextureFiltering(TextureFilter minFilter, TextureFilter magFilter, TextureFilter mipFilter)
		{
			this.minFilter = minFilter;
			this.magFilter = magFilter;
			this.mipFilter = mipFilter;
		}

		/// <summary>
		/// Sets the filters of the first <paramref name="stageCount"/> texture stages (at least
		/// one); a stage's filter is sent only when it differs from the screen's cached one.
		/// </summary>
		public void SetRenderTextureFiltering(XScreen screen, XDeviceCaps caps, int stageCount)
		{
			if (screen == null) throw new ArgumentNullException("screen");

			TextureFilter min = minFilter;
			if (min == TextureFilter.Anisotropic && caps != null && caps.Caps.MaxAnisotropy <= 1)
				min = TextureFilter.Linear;
			int anisotropy = (min == TextureFilter.Anisotropic) ? caps.Caps.MaxAnisotropy : 1;

			XScreen.SamplerState[] cache = screen.DeviceState.SamplerState;
			int count = Math.Max(1, stageCount);
			if (cache != null) count = Math.Min(count, cache.Length);
			for (int i = 0; i < count; i++) {
				SamplerStateManager device = screen.Device.SamplerState[i];
				XScreen.SamplerState state = (cache != null) ? cache[i] : null;
				if (state == null || state.MinFilter != min) {
					device.MinFilter = min;
					if (state != null) state.MinFilter = min;
				}
				if (state == null || state.MagFilter != magFilter) {
					device.MagFilter = magFilter;
					if (state != null) state.MagFilter = magFilter;
				}
				if (state == null || state.MipFilter != mipFilter) {
					device.MipFilter = mipFilter;
					if (state != null) state.MipFilter = mipFilter;
				}
				if (state == null || state.MaxAnisotropy != anisotropy) {
					device.MaxAnisotropy = anisotropy;
					if (state != null) state.MaxAnisotropy = anisotropy;
				}
			}
		}
	}
}
