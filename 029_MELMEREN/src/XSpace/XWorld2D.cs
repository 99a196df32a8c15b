using System;
using System.Drawing;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A flat world of pictures laid out in pixels, as the 2D Baltie area is: its sprites are fully
	/// lit, a billboard of one unit shows one pixel of its tiles, and pictures that overlap are not
	/// reported as colliding.
	/// </summary>
	public class XWorld2D : XWorld
	{
		/// <summary>
		/// Creates an empty flat world and puts it into the space; its timer is stopped.
		/// </summary>
		public XWorld2D()
		{
			AmbientLight = Color.White;
			TextureTilesScale = new SizeF(1f, 1f);
			EnableCollisionDetection = false;
		}
	}
}
