using System;
using System.Drawing;
using System.Globalization;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Represents a rectagular tile cut.
	/// </summary>
	public class XTileCut : IXTileCut
	{
		private int borderX, borderY, spaceX, spaceY;
		/// <summary>
		/// Defaults describe one 1x1 tile with no border or spacing, so the parameterless
		/// constructor gives a valid cut.
		/// </summary>
		private int countX = 1, countY = 1;
		private int tileWidth = 1, tileHeight = 1;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public XTileCut()
		{
		}

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="countX">Number of columns.</param>
		/// <param name="countY">Number of rows.</param>
		/// <param name="tileWidth">Tile width.</param>
		/// <param name="tileHeight">Tile height.</param>
		/// <param name="borderX"></param>
		/// <param name="borderY"></param>
		/// <param name="spaceX"></param>
		/// <param name="spaceY"></param>
		public XTileCut(int countX, int countY, int tileWidth, int tileHeight, int borderX, int borderY, int spaceX, int spaceY)
		{
			// Only the counts are checked here; sizes, borders and spacing bypass the property
			// setters, so zero or negative values are accepted.
			if (countX <= 0) throw new ArgumentOutOfRangeException("countX", countX, String.Empty);
			if (countY <= 0) throw new ArgumentOutOfRangeException("countY", countY, String.Empty);

			this.borderX = borderX; this.borderY = borderY;
			this.spaceX = spaceX; this.spaceY = spaceY;
			this.countX = countX; this.countY = countY;
			this.tileWidth = tileWidth; this.tileHeight = tileHeight;
		}

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="countX">Number of columns.</param>
		/// <param name="countY">Number of rows.</param>
		/// <param name="width">Total width.</param>
		/// <param name="height">Total height.</param>
		public XTileCut(int countX, int countY, int width, int height) : this(countX, countY, width / countX, height / countY, 0, 0, 0, 0)
		{
		}

		/// <summary>
		/// Gets or sets the number of columns.
		/// </summary>
		public int CountX
		{ 
			get { return countX; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
				lock(SyncRoot) countX = value;
			}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		public object SyncRoot { get { return this; } }

		/// <summary>
		/// Gets or sets the number of rows.
		/// </summary>
		public int CountY
		{ 
			get { return countY; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
				lock(SyncRoot) countY = value;
			}
		}

		/// <summary>
		/// Gets the total number of tiles.
		/// </summary>
		public int Count { get { return countX * countY; } }

		/// <summary>
		/// Gets or sets the width of each tile.
		/// </summary>
		public int TileWidth
		{ 
			get { return tileWidth; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
				lock(SyncRoot) tileWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of each tile.
		/// </summary>
		public int TileHeight
		{ 
			get { return tileHeight; }
			set
			{
				if (value <= 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
				lock(SyncRoot) tileHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal border.
		/// </summary>
		public int BorderX
		{ 
			get { return borderX; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
				lock(SyncRoot) borderX = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical border.
		/// </summary>
		public int BorderY
		{ 
			get { return borderY; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
				lock(SyncRoot) borderY = value;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal spacing between tiles.
		/// </summary>
		public int SpaceX
		{ 
			get { return spaceX; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
				lock(SyncRoot) spaceX = value;
			}
		}

		/// <summary>
		/// Gets or sets the vertical spacing between tiles.
		/// </summary>
		public int SpaceY
		{ 
			get { return spaceY; }
			set
			{
				if (value < 0) throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
				lock(SyncRoot) spaceY = value;
			}
		}

		/// <summary>
		/// Gets the rectangle of tile at specified x and y indices.
		/// </summary>
		/// <param name="indexX">X index.</param>
		/// <param name="indexY">Y index.</param>
		/// <param name="rect">Target to which rectangle is stored.</param>
		public void GetTileRectangle(int indexX, int indexY, ref Rectangle rect)
		{
			lock(SyncRoot)
			{
				if (indexX < 0 || indexX >= countX) throw new ArgumentOutOfRangeException("indexX", indexX, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XTileCut.IndexXError"));
				if (indexY < 0 || indexY >= countY) throw new ArgumentOutOfRangeException("indexY", indexY, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XTileCut.IndexYError"));
				// Left edge is the border plus whole tile-and-gap strides, e.g. border 2, tile 16,
				// space 1 puts column 3 at x = 2 + 3*17 = 53.
				rect.X = borderX + indexX * (tileWidth + spaceX);
				rect.Y = borderY + indexY * (tileHeight + spaceY);
				rect.Width = tileWidth;
				rect.Height = tileHeight;
			}
		}

		/// <summary>
		/// Gets rectangle of tile at specified x and y indices.
		/// </summary>
		/// <param name="indexX">X index.</param>
		/// <param name="indexY">Y index.</param>
		/// <returns></returns>
		public Rectangle GetTileRectangle(int indexX, int indexY)
		{
			Rectangle r = Rectangle.Empty;
			GetTileRectangle(indexX, indexY, ref r);
			return r;
		}

		/// <summary>
		/// Gets rectangle of tile with specified index.
		/// </summary>
		/// <param name="index">Indx of tile.</param>
		/// <param name="rect">Target rectangle.</param>
		public void GetTileRectangle(int index, ref Rectangle rect)
		{
			int x,y;
			GetTileIndexXY(index, out x, out y);
			GetTileRectangle(x, y, ref rect);
		}

		/// <summary>
		/// Gets x and y indices of tile with specified index.
		/// </summary>
		/// <param name="index">Tile index.</param>
		/// <param name="indexX">Out-parameter for x index.</param>
		/// <param name="indexY">Out-parameter for y index.</param>
		public void GetTileIndexXY(int index, out int indexX, out int indexY)
		{
			// Row-major order: with 4 columns, index 9 maps to column 1, row 2. Indices past the
			// last row are rejected by the overload it calls.
			indexX = index % countX;
			indexY = index / countX;
		}

		/// <summary>
		/// Gets rectangle of tile with specified index.
		/// </summary>
		/// <param name="index">Tile index.</param>
		/// <returns>Tile rectangle.</returns>
		public Rectangle GetTileRectangle(int index)
		{
			Rectangle r = Rectangle.Empty;
			GetTileRectangle(index, ref r);
			return r;
		}
		
		/// <summary>
		/// Sets number of tile columns for a new total width of tiling.
		/// </summary>
		/// <param name="count">Number of columns.</param>
		/// <param name="width">New width.</param>
		public void SetCountX(int count, int width)
		{
			if (width <= 0) throw new ArgumentOutOfRangeException("width", width, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
			lock(SyncRoot)
			{
				// The count is set through the property so it gets validated before it is used as
				// the divisor.
				this.CountX = count;
				// Solves the Width formula for tile width, e.g. width 100, border 2, space 4, 3
				// columns gives (100-4-8)/3 = 29.
				tileWidth = (width - 2 * borderX - (this.countX-1) * spaceX) / countX;
			}
		}

		/// <summary>
		/// Sets number of tile rows for a new total height of tiling.
		/// </summary>
		/// <param name="count">Number of rows.</param>
		/// <param name="height">New height.</param>
		public void SetCountY(int count, int height)
		{
			if (height <= 0) throw new ArgumentOutOfRangeException("height", height, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
			lock(SyncRoot)
			{
				this.CountY = count;
				tileHeight = (height - 2 * borderY - (this.countY-1) * spaceY) / countY;
			}
		}

		/// <summary>
		/// Sets number of tile columns (optionally adjusting width of tiles) for a
		/// new total width of tiling.
		/// </summary>
		/// <param name="tileWidth">New width of tiles.</param>
		/// <param name="width">New width of tile cut.</param>
		public void SetTileWidth(int tileWidth, int width)
		{
			if (width <= 0) throw new ArgumentOutOfRangeException("width", width, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
			lock(SyncRoot)
			{
				this.TileWidth = tileWidth;
				// Counts how many tile-plus-gap strides fit, adding one gap for the last tile,
				// e.g. width 100, border 2, tile 29, space 4 gives 3. A result of 0 is rejected by
				// the CountX setter.
				this.CountX = (width + spaceX - 2 * borderX) / (this.tileWidth + spaceX);
			}
		}

		/// <summary>
		/// Sets number of tile columns (optionally adjusting width of tiles) for a
		/// new total height of tiling.
		/// </summary>
		/// <param name="tileHeight">New height of tiles.</param>
		/// <param name="height">New height of tile cut.</param>
		public void SetTileHeight(int tileHeight, int height)
		{
			if (height <= 0) throw new ArgumentOutOfRangeException("height", height, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.PositiveValueError"));
			lock(SyncRoot)
			{
				this.TileHeight = tileHeight;
				// Same stride count as SetTileWidth, worked out vertically.
				this.CountY = (height + spaceY - 2 * borderY) / (this.tileHeight + spaceY);
			}
		}

		/// <summary>
		/// Gets total width of tile cut, including horizontal borders.
		/// </summary>
		public int Width
		{
			get
			{
				// The inverse of SetCountX: two borders, all tiles, and one gap fewer than the
				// number of columns.
				lock(SyncRoot) return 2 * borderX + countX * tileWidth + (countX - 1) * spaceX;
			}
		}

		/// <summary>
		/// Gets total height of tile cut, including vertical borders.
		/// </summary>
		public int Height
		{
			get 
			{
				lock(SyncRoot) return 2 * borderY + countY * tileHeight + (countY - 1) * spaceY;
			}
		}
	}

	/// <summary>
	/// Encapsulates a texture object and a tile cut for that texture.
	/// </summary>
	public class XTextureTiles : IXTileCut
	{
		internal IXTileCut tileCut;
		internal Microsoft.DirectX.Direct3D.Texture texture;

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="texture">Texture object to be tiled.</param>
		/// <param name="tileCut">Tile cut definition.</param>
		public XTextureTiles(Microsoft.DirectX.Direct3D.Texture texture, IXTileCut tileCut)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (texture.Disposed) throw new ObjectDisposedException("texture");
			if (tileCut == null) throw new ArgumentNullException("tileCut");

			this.tileCut = tileCut;
			this.texture = texture;
		}

		/// <summary>
		/// Gets the texture.
		/// </summary>
		public Microsoft.DirectX.Direct3D.Texture Texture { get { return texture; } }
		/// <summary>
		/// Gets the tile cut definition.
		/// </summary>
		public IXTileCut XTileCut { get { return tileCut; } }

		/// <summary>
		/// See <see cref="IXTileCut.CountX"/>.
		/// </summary>
		public int CountX { get { return tileCut.CountX; } }
		/// <summary>
		/// See <see cref="IXTileCut.CountY"/>.
		/// </summary>
		public int CountY { get { return tileCut.CountY; } }
		/// <summary>
		/// See <see cref="IXTileCut.Count"/>.
		/// </summary>
		public int Count { get { return tileCut.Count; } }
		/// <summary>
		/// See <see cref="IXTileCut.TileWidth"/>.
		/// </summary>
		public int TileWidth { get { return tileCut.TileWidth; } }
		/// <summary>
		/// See <see cref="IXTileCut.TileHeight"/>.
		/// </summary>
		public int TileHeight { get { return tileCut.TileHeight; } }

		/// <summary>
		/// See <see cref="IXTileCut.GetTileRectangle(System.Int32,System.Int32,System.Drawing.Rectangle)"/>.
		/// </summary>
		public void GetTileRectangle(int indexX, int indexY, ref Rectangle rect) { tileCut.GetTileRectangle(indexX, indexY, ref rect); }
		/// <summary>
		/// See <see cref="IXTileCut.GetTileRectangle(System.Int32,System.Int32)"/>.
		/// </summary>
		public Rectangle GetTileRectangle(int indexX, int indexY) { return tileCut.GetTileRectangle(indexX, indexY); }
		/// <summary>
		/// See <see cref="IXTileCut.GetTileRectangle(System.Int32,System.Drawing.Rectangle)"/>.
		/// </summary>
		public void GetTileRectangle(int index, ref Rectangle rect) { tileCut.GetTileRectangle(index, ref rect); }
		/// <summary>
		/// See <see cref="IXTileCut.GetTileRectangle(System.Int32)"/>.
		/// </summary>
		public Rectangle GetTileRectangle(int index) { return tileCut.GetTileRectangle(index); }
	}
}
