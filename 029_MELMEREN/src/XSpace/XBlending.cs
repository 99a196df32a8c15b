using System;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// How a material's pixels are blended with what is already drawn: the alpha blending switch
	/// and the source and destination factors. The modes are shared instances, so they compare
	/// by reference.
	/// </summary>
	public sealed class XBlending
	{
		/// <summary>
		/// No blending: pixels replace what is drawn.
		/// </summary>
		public static readonly XBlending None = new XBlending(false, Blend.One, Blend.Zero);
		/// <summary>
		/// Blending by the pixel's alpha.
		/// </summary>
		public static readonly XBlending Alpha = new XBlending(true, Blend.SourceAlpha, Blend.InvSourceAlpha);
		/// <summary>
		/// Blending by alpha for textures whose transparent colour was turned into zero alpha.
		/// </summary>
		public static readonly XBlending TransparentColor = new XBlending(true, Blend.SourceAlpha, Blend.InvSourceAlpha);
		/// <summary>
		/// The pixel's colour is added to what is drawn.
		/// </summary>
		public static readonly XBlending Add = new XBlending(true, Blend.One, Blend.One);
		/// <summary>
		/// What is drawn is multiplied by the pixel's colour.
		/// </summary>
		public static readonly XBlending Modulate = new XBlending(true, Blend.DestinationColor, Blend.Zero);

		private readonly bool enabled;
		private readonly Blend source;
		private readonly Blend destination;

		private XBlending(bool enabled, Blend source, Blend destination)
		{
			this.enabled = enabled;
			this.source = source;
			this.destination = destination;
		}

		/// <summary>
		/// True when <paramref name="other"/> sets the device the same way as this mode.
		/// </summary>
		public bool Compare(XBlending other)
		{
			if (other == null) return false;
			return enabled == other.enabled && source == other.source && destination == other.destination;
		}

		/// <summary>
		/// Sets the device's blending to this mode; the factors are sent only when they differ
		/// from the screen's cached ones.
		/// </summary>
		public void SetRenderBlending(XScreen screen, XDeviceCaps caps)
		{
			if (screen == null) throw new ArgumentNullException("screen");

			RenderStateManager rs = screen.Device.RenderState;
			rs.AlphaBlendEnable = enabled;
			if (!enabled) return;

			XScreen.DeviceStateCache state = screen.DeviceState;
			if (state.LastSourceBlend != source) {
				rs.SourceBlend = source;
				state.LastSourceBlend = source;
			}
			if (state.LastDestinationBlend != destination) {
				rs.DestinationBlend = destination;
				state.LastDestinationBlend = destination;
			}
		}
	}
}
