using System;
using System.Drawing;

namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// Says which colour of a tile image is drawn transparent. An empty colour means no
	/// transparency; with <see cref="OverrideMode"/> the colour is applied even to tiles that are
	/// already transparent by themselves.
	/// </summary>
	public struct TransparencySettings
	{
		/// <summary>Settings that leave the tile's pixels as they are.</summary>
		public static readonly TransparencySettings NoTransparency = new TransparencySettings(Color.Empty, false);

		private Color transparentColor;
		private bool overrideMode;

		public TransparencySettings(Color transparentColor, bool overrideMode)
		{
			this.transparentColor = transparentColor;
			this.overrideMode = overrideMode;
		}

		/// <summary>The colour drawn transparent, or <see cref="Color.Empty"/> for none.</summary>
		public Color TransparentColor
		{
			get { return transparentColor; }
		}

		/// <summary>Whether the colour is applied also to tiles that are transparent already.</summary>
		public bool OverrideMode
		{
			get { return overrideMode; }
		}
	}
}
