using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;

using RENSANIA;

namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// A tile set held in one image: the tiles lie in a grid of <see cref="CountX"/> columns,
	/// read row by row, and are numbered from 1. A tiles file (".sgppng") is a PNG image of that
	/// grid; its tiles are <see cref="DefaultTileWidth"/> by <see cref="DefaultTileHeight"/>
	/// pixels, side by side or with one pixel of spacing after each tile.
	/// </summary>
	public class Baltie2DImageTiles : Baltie2DTiles
	{
		#region Constants
		/// <summary>Width of a tile of the standard grid, in pixels.</summary>
		public const int DefaultTileWidth = 39;
		/// <summary>Height of a tile of the standard grid, in pixels.</summary>
		public const int DefaultTileHeight = 29;
		/// <summary>Columns of a new tile set; a new set fills the 585 by 290 area.</summary>
		private const int DefaultCountX = 15;
		/// <summary>Rows of a new tile set.</summary>
		private const int DefaultCountY = 10;
		#endregion

		#region Fields and ctor
		internal string _fileName;
		internal string _originalFileName;
		internal bool readOnly;
		internal bool isDefaultBank;
		private bool isSystemBank;

		private Bitmap bitmap;
		private int countX, countY;
		private int tileWidth, tileHeight;
		private int spacing;
		private Baltie2DTile[] tiles;
		private BitArray impassable;

		/// <summary>
		/// Makes an empty (transparent) tile set of the standard size.
		/// </summary>
		public Baltie2DImageTiles()
			: this(DefaultCountX, DefaultCountY, DefaultTileWidth, DefaultTileHeight, false)
		{
		}

		/// <summary>
		/// Makes an empty (transparent) tile set of <paramref name="countX"/> by
		/// <paramref name="countY"/> tiles.
		/// </summary>
		public Baltie2DImageTiles(int countX, int countY, int tileWidth, int tileHeight, bool tileSpacing)
		{
			if (countX <= 0)
				throw new ArgumentOutOfRangeException("countX");
			if (countY <= 0)
				throw new ArgumentOutOfRangeException("countY");
			if (tileWidth <= 0)
				throw new ArgumentOutOfRangeException("tileWidth");
			if (tileHeight <= 0)
				throw new ArgumentOutOfRangeException("tileHeight");
			int spacing = tileSpacing ? 1 : 0;
			Bitmap bmp = new Bitmap(countX * (tileWidth + spacing), countY * (tileHeight + spacing), PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(bmp))
				g.Clear(Color.Transparent);
			Initialize(bmp, tileWidth, tileHeight, spacing);
		}

		/// <summary>
		/// Reads a tile set from a tiles file.
		/// </summary>
		/// <exception cref="NotSupportedException">The file is an old-format bank
		/// (".b??"/".c??"), which this version does not read.</exception>
		public Baltie2DImageTiles(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			int bank;
			if (IsOldBankFileName(fileName, out bank))
				throw new NotSupportedException(fileName);
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				Load(stream);
			this._fileName = Path.GetFullPath(fileName);
			this._originalFileName = this._fileName;
		}

		/// <summary>
		/// Reads a tile set from a stream holding a tiles file.
		/// </summary>
		public Baltie2DImageTiles(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			Load(stream);
		}

		private void Load(Stream stream)
		{
			Bitmap bmp;
			using (Image image = InternalUtilities.ImageFromStreamFast(stream, false))
			{
				bmp = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Transparent);
					g.DrawImage(image, 0, 0, image.Width, image.Height);
				}
			}
			// The grid has no spacing when the image is a whole number of tiles, otherwise one
			// pixel follows each tile.
			int spacing = (bmp.Width % DefaultTileWidth == 0 && bmp.Height % DefaultTileHeight == 0) ? 0 : 1;
			if (bmp.Width < DefaultTileWidth + spacing || bmp.Height < DefaultTileHeight + spacing)
			{
				bmp.Dispose();
				throw new InvalidDataException();
			}
			Initialize(bmp, DefaultTileWidth, DefaultTileHeight, spacing);
		}

		private void Initialize(Bitmap bmp, int tileWidth, int tileHeight, int spacing)
		{
			this.bitmap = bmp;
			this.tileWidth = tileWidth;
			this.tileHeight = tileHeight;
			this.spacing = spacing;
			this.countX = bmp.Width / (tileWidth + spacing);
			this.countY = bmp.Height / (tileHeight + spacing);
			this.tiles = new Baltie2DTile[countX * countY];
			this.impassable = new BitArray(countX * countY);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!IsDisposed && disposing && bitmap != null)
				{
					bitmap.Dispose();
					bitmap = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Properties
		/// <summary>Number of tiles in the set.</summary>
		public override int Count
		{
			get { return countX * countY; }
		}

		/// <summary>Number of tiles in one row of the image.</summary>
		public int CountX
		{
			get { return countX; }
		}

		public override int TileWidth
		{
			get { return tileWidth; }
		}

		public override int TileHeight
		{
			get { return tileHeight; }
		}

		/// <summary>
		/// The file the set is saved to; the bank sets it when it seats the set at an offset.
		/// </summary>
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		/// <summary>The file the set was read from, or null for a new set.</summary>
		public string OriginalFileName
		{
			get { return _originalFileName; }
		}

		/// <summary>Whether the set is one of the tile sets that come with the runtime.</summary>
		public bool IsSystemBank
		{
			get { return isSystemBank; }
			set { isSystemBank = value; }
		}

		public override bool IsReadOnly
		{
			get { return readOnly; }
		}

		/// <summary>
		/// The tile of the given number (1 to <see cref="Count"/>); other numbers give
		/// <see cref="Baltie2DTile.None"/>.
		/// </summary>
		public override Baltie2DTile this[int tile]
		{
			get
			{
				lock (SyncRoot)
				{
					if (tile < 1 || tile > tiles.Length)
						return Baltie2DTile.None;
					if (tiles[tile - 1] == null)
						tiles[tile - 1] = new Baltie2DTile(this, tile);
					return tiles[tile - 1];
				}
			}
		}
		#endregion

		#region Tile geometry
		/// <summary>
		/// The rectangle of the image that holds the tile of the given number.
		/// </summary>
		private Rectangle GetTileRectangle(int tile)
		{
			if (tile < 1 || tile > Count)
				throw new ArgumentOutOfRangeException("tile", tile, string.Empty);
			int i = tile - 1;
			return new Rectangle((i % countX) * (tileWidth + spacing), (i / countX) * (tileHeight + spacing), tileWidth, tileHeight);
		}

		/// <summary>
		/// The rectangle of a block of tiles starting at <paramref name="tile"/>, clipped to the
		/// image; the spacing inside the block is part of it.
		/// </summary>
		private Rectangle GetBlockRectangle(int tile, int tileCountX, int tileCountY)
		{
			Rectangle first = GetTileRectangle(tile);
			Rectangle block = new Rectangle(first.X, first.Y,
				tileCountX * (tileWidth + spacing) - spacing, tileCountY * (tileHeight + spacing) - spacing);
			block.Intersect(new Rectangle(0, 0, bitmap.Width, bitmap.Height));
			return block;
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Gives a Graphics that draws into the tile: its origin is the tile's top-left corner and
		/// it is clipped to the tile.
		/// </summary>
		public override Graphics GetGraphics(Baltie2DTile tile)
		{
			if (tile == null)
				throw new ArgumentNullException("tile");
			Rectangle r = GetTileRectangle(tile.index);
			Graphics g = Graphics.FromImage(bitmap);
			g.SetClip(r);
			g.TranslateTransform(r.X, r.Y);
			return g;
		}

		public override void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, int x, int y, int width, int height, Color transparentColor)
		{
			if (g == null)
				throw new ArgumentNullException("g");
			if (tile == null)
				throw new ArgumentNullException("tile");
			if (tileCountX <= 0)
				tileCountX = 1;
			if (tileCountY <= 0)
				tileCountY = 1;
			lock (SyncRoot)
			{
				Rectangle source = GetBlockRectangle(tile.index, tileCountX, tileCountY);
				if (transparentColor.IsEmpty)
				{
					g.DrawImage(bitmap, new Rectangle(x, y, width, height), source, GraphicsUnit.Pixel);
				}
				else
				{
					using (ImageAttributes attributes = new ImageAttributes())
					{
						attributes.SetColorKey(transparentColor, transparentColor);
						g.DrawImage(bitmap, new Rectangle(x, y, width, height), source.X, source.Y, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
					}
				}
			}
		}

		/// <summary>
		/// Copies <paramref name="bitmap"/> over a block of tiles starting at
		/// <paramref name="tile"/>, scaled to the block, and marks the set modified.
		/// </summary>
		public override void SetTilesBitmap(Bitmap bitmap,
											[DefaultValue(1)]
											int tile,
											[DefaultValue(1)]
											int tileCountX,
											[DefaultValue(1)]
											int tileCountY)
		{
			if (bitmap == null)
				throw new ArgumentNullException("bitmap");
			if (readOnly)
				throw new InvalidOperationException();
			if (tileCountX <= 0)
				tileCountX = 1;
			if (tileCountY <= 0)
				tileCountY = 1;
			lock (SyncRoot)
			{
				Rectangle target = GetBlockRectangle(tile, tileCountX, tileCountY);
				using (Graphics g = Graphics.FromImage(this.bitmap))
				{
					g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					g.DrawImage(bitmap, target);
				}
				// The transparency of the changed tiles is worked out again on next use.
				for (int row = 0; row < tileCountY; row++)
					for (int col = 0; col < tileCountX; col++)
					{
						int i = tile - 1 + row * countX + col;
						if (i < tiles.Length && tiles[i] != null)
							tiles[i].setTransparent = false;
					}
			}
			IsModified = true;
		}
		#endregion

		#region Passability
		/// <summary>Whether Baltie can step on the tile; tiles are passable until set otherwise.</summary>
		public override bool GetPassable(Baltie2DTile tile)
		{
			if (tile == null)
				throw new ArgumentNullException("tile");
			GetTileRectangle(tile.index);
			return !impassable[tile.index - 1];
		}

		public override void SetPassable(Baltie2DTile tile, bool value)
		{
			if (tile == null)
				throw new ArgumentNullException("tile");
			if (readOnly)
				throw new InvalidOperationException();
			GetTileRectangle(tile.index);
			if (impassable[tile.index - 1] != !value)
			{
				impassable[tile.index - 1] = !value;
				IsModified = true;
			}
		}
		#endregion

		#region File names
		/// <summary>
		/// The suffix of the tiles file of a bank, for example ".14.sgppng" for bank 14. Banks from
		/// 1000 to 2499 take a letter for their hundreds: bank 1234 gives ".n34.sgppng".
		/// </summary>
		public static string GetFileNameSuffix(int bank)
		{
			if (bank < 0 || bank > 2499)
				throw new ArgumentOutOfRangeException("bank", bank, string.Empty);
			if (bank < 1000)
				return "." + bank.ToString(CultureInfo.InvariantCulture) + ".sgppng";
			return "." + (char)('b' + bank / 100) + (bank % 100).ToString("00", CultureInfo.InvariantCulture) + ".sgppng";
		}

		/// <summary>
		/// Whether <paramref name="fileName"/> names an old-format bank: the extension ".b" or
		/// ".c" with two digits. ".b05" is bank 5 and ".c05" bank 105.
		/// </summary>
		public static bool IsOldBankFileName(string fileName, out int bank)
		{
			bank = 0;
			if (fileName == null)
				return false;
			string ext = Path.GetExtension(fileName).ToLower(CultureInfo.InvariantCulture);
			if (ext.Length != 4 || (ext[1] != 'b' && ext[1] != 'c') ||
				!Char.IsDigit(ext[2]) || !Char.IsDigit(ext[3]) || ext[2] > '9' || ext[3] > '9')
				return false;
			bank = (ext[1] - 'b') * 100 + (ext[2] - '0') * 10 + (ext[3] - '0');
			return true;
		}
		#endregion
	}
}
