using System.Drawing;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// The type marker ("primer") drawn under a variable's picture: a cell of the standard glyph
	/// strip (-1 for none). A paste-only primer is pasted over the finished picture instead.
	/// </summary>
	public struct PrimerInfo
	{
		private readonly int primerIndex;
		private readonly bool pasteOnly;
		private Point primerOffset;
		private readonly Bitmap primerBitmap;
		private readonly Color transparentColor;

		public PrimerInfo(int primerIndex, bool pasteOnly)
		{
			this.primerIndex = primerIndex;
			this.pasteOnly = pasteOnly;
			this.primerOffset = Point.Empty;
			this.primerBitmap = null;
			// Lime is the transparent colour of the glyph strip, so nothing is remapped.
			this.transparentColor = Color.Lime;
		}

		/// <summary>
		/// Gets the strip cell of the marker, or -1.
		/// </summary>
		public int PrimerIndex
		{
			get { return primerIndex; }
		}

		/// <summary>
		/// Gets whether the marker is pasted over the picture rather than drawn under it.
		/// </summary>
		public bool PasteOnly
		{
			get { return pasteOnly; }
		}

		/// <summary>
		/// Gets or sets how far the marker is shifted against the picture.
		/// </summary>
		public Point PrimerOffset
		{
			get { return primerOffset; }
			set { primerOffset = value; }
		}

		/// <summary>
		/// Gets a picture used as the marker instead of a strip cell, or null.
		/// </summary>
		public Bitmap PrimerBitmap
		{
			get { return primerBitmap; }
		}

		/// <summary>
		/// Gets the colour that the picture's lime pixels become.
		/// </summary>
		public Color TransparentColor
		{
			get { return transparentColor; }
		}

		/// <summary>
		/// Gets a key that differs for markers drawn differently, for the picture cache.
		/// </summary>
		public int PrimerHashCode
		{
			get { return primerIndex * 2 + (pasteOnly ? 1 : 0); }
		}
	}
}
