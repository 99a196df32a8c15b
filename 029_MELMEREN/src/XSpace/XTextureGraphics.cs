using System;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Access to the pixels of a texture's top level (its full-size surface) while the object
	/// lives; disposing it releases the surface.
	/// </summary>
	public sealed class XTextureGraphics : IDisposable
	{
		private readonly XScreen screen;
		private Surface surface0;

		public XTextureGraphics(XScreen screen, Texture texture)
		{
			if (screen == null) throw new ArgumentNullException("screen");
			if (texture == null) throw new ArgumentNullException("texture");
			this.screen = screen;
			surface0 = texture.GetSurfaceLevel(0);
		}

		/// <summary>
		/// The screen the texture belongs to.
		/// </summary>
		public XScreen Screen
		{
			get { return screen; }
		}

		/// <summary>
		/// The texture's level 0 surface.
		/// </summary>
		public Surface Surface0
		{
			get
			{
				if (surface0 == null) throw new ObjectDisposedException(GetType().Name);
				return surface0;
			}
		}

		public void Dispose()
		{
			if (surface0 != null) {
				surface0.Dispose();
				surface0 = null;
			}
		}
	}
}
