/*
 * Represents one tile by its owning set (Baltie2DTiles) and its position in that set, and maps it
 * to a global bank index through Baltie2DTilesBank.Instance. The arithmetic operators, Equals,
 * ToString and the IConvertible members all work on that bank index, so tiles act like integers
 * that are looked up again in the bank. Drawing, sizing, passability and graphics calls go to the
 * owning set with the tile's local index. Three shared special tiles (None, Border, Impassable)
 * come from a static special bank and get fixed bank numbers. Transparency is found by scanning
 * the tile's bitmap once and is then cached.
 */
using System;
using System.Drawing;

namespace MELMEREN.Baltie2D
{
    public class Baltie2DTile : IConvertible
    {
        /// <summary>
        /// Must stay declared above None, Border and Impassable. Static field initializers run in
        /// textual order, and those fields read from this bank, so if it were declared later it
        /// would still be null when they are built.
        /// </summary>
        internal static Baltie2DSpecialTiles specialBank = new Baltie2DSpecialTiles();
        /// <summary>
        /// These three instances are recognised by reference in BankIndex, which gives them their
        /// special numbers instead of an offset in the main bank.
        /// </summary>
        public static readonly Baltie2DTile
                        None = specialBank[Baltie2DSpecialTiles.NoneNum],
                        Border = specialBank[Baltie2DSpecialTiles.BorderNum],
                        Impassable = specialBank[Baltie2DSpecialTiles.ImpassableNum];
        /// <summary>
        /// Owning tile set; all drawing, size, passability and graphics calls are forwarded to it.
        /// </summary>
        internal Baltie2DTiles tiles;
        /// <summary>
        /// Position in the owning set, not in the global bank; BankIndex derives the global number
        /// from it.
        /// </summary>
        internal int index;
        /// <summary>
        /// Marks that transparent already holds a computed value, so IsTransparent scans the bitmap
        /// on first read only.
        /// </summary>
        internal bool setTransparent;
        internal bool transparent;
        private static bool drawEmptyTile = false;
        public static bool DrawEmptyTile
        {
            get { return drawEmptyTile; }
            set { drawEmptyTile = value; }
        }
        /// <summary>
        /// Looks the number up as a global bank index, so for tiles registered in the bank it is
        /// the inverse of BankIndex.
        /// </summary>
        public static Baltie2DTile ConvertToTile(int index)
        {
            return Baltie2DTilesBank.Instance[index];
        }
        /// <summary>
        /// Text that does not parse as an int yields None rather than an exception; for example,
        /// "abc" gives None while "12" gives bank entry 12.
        /// </summary>
        public static Baltie2DTile ConvertToTile(string index)
        {
            int i;
            if (!int.TryParse(index, out i))
                return Baltie2DTile.None;
            return Baltie2DTilesBank.Instance[i];
        }
        /// <summary>
        /// Builds a new Baltie2DTileDrawable over the same set and local index, so it draws the
        /// same image. It is a separate object, so the reference checks in BankIndex do not treat
        /// it as one of the special tiles.
        /// </summary>
        public static Baltie2DTileDrawable ConvertToTile(Baltie2DTile tile)
        {
            return new Baltie2DTileDrawable(tile.tiles, tile.index);
        }
        /// <summary>
        /// Every tile arithmetic operator follows this pattern: it computes on BankIndex and
        /// fetches the result from the bank. For example, a tile with bank index 10 plus 3 returns
        /// bank entry 13. A null tile operand gives bank entry 0 instead of throwing.
        /// </summary>
        public static Baltie2DTile operator+(Baltie2DTile tile, int index)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex + index];
        }
        public static Baltie2DTile operator +(int index, Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex + index];
        }
        /// <summary>
        /// With two tiles, both bank indices are combined; if either tile is null, the result is
        /// bank entry 0.
        /// </summary>
        public static Baltie2DTile operator +(Baltie2DTile tile1, Baltie2DTile tile2)
        {
            if(tile1 == null || tile2 == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile1.BankIndex + tile2.BankIndex];
        }

        public static Baltie2DTile operator -(Baltie2DTile tile, int index)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex - index];
        }

        /// <summary>
        /// Operand order matters here: index - tile subtracts the tile's bank index from the
        /// number, so 20 minus a tile with bank index 5 gives bank entry 15.
        /// </summary>
        public static Baltie2DTile operator -(int index, Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[index - tile.BankIndex];
        }

        public static Baltie2DTile operator -(Baltie2DTile tile1, Baltie2DTile tile2)
        {
            if (tile1 == null || tile2 == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile1.BankIndex - tile2.BankIndex];
        }

        public static Baltie2DTile operator *(Baltie2DTile tile, int index)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex * index];
        }

        public static Baltie2DTile operator *(int index, Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex * index];
        }

        public static Baltie2DTile operator *(Baltie2DTile tile1, Baltie2DTile tile2)
        {
            if (tile1 == null || tile2 == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile1.BankIndex * tile2.BankIndex];
        }

        /// <summary>
        /// Integer division truncates toward zero; for example, bank index 7 divided by 2 looks up
        /// entry 3.
        /// </summary>
        public static Baltie2DTile operator /(Baltie2DTile tile, int index)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex / index];
        }

        public static Baltie2DTile operator /(int index, Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[index / tile.BankIndex];
        }

        public static Baltie2DTile operator /(Baltie2DTile tile1, Baltie2DTile tile2)
        {
            if (tile1 == null || tile2 == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile1.BankIndex / tile2.BankIndex];
        }

        /// <summary>
        /// The remainder follows C# rules and keeps the sign of the left operand; for example, 7 %
        /// 3 looks up entry 1.
        /// </summary>
        public static Baltie2DTile operator %(Baltie2DTile tile, int index)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex % index];
        }

        public static Baltie2DTile operator %(int index, Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[index % tile.BankIndex];
        }

        public static Baltie2DTile operator %(Baltie2DTile tile1, Baltie2DTile tile2)
        {
            if (tile1 == null || tile2 == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile1.BankIndex % tile2.BankIndex];
        }

        /// <summary>
        /// Returns the next bank entry rather than changing this tile, so tile++ rebinds the
        /// variable to the tile at bank index + 1.
        /// </summary>
        public static Baltie2DTile operator ++(Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex + 1];
        }

        /// <summary>
        /// Likewise, this steps to the tile at bank index - 1.
        /// </summary>
        public static Baltie2DTile operator --(Baltie2DTile tile)
        {
            if (tile == null)
                return Baltie2DTilesBank.Instance[0];
            return Baltie2DTilesBank.Instance[tile.BankIndex - 1];
        }

        /// <summary>
        /// Equality is by bank index. A tile therefore equals a boxed int of the same number and
        /// any tile object with the same bank index; for example, Equals(5) is true for the tile
        /// whose BankIndex is 5.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj is int)
                return (int)obj == this.BankIndex;
            if (obj is Baltie2DTile)
                return ((Baltie2DTile)obj).BankIndex == this.BankIndex;
            return false;
        }

        /// <summary>
        /// The text is the bank index, which ConvertToTile(string) parses back to the same bank
        /// entry.
        /// </summary>
        public override string ToString()
        {
            return BankIndex.ToString();
        }
        public Baltie2DTiles Tiles
        {
            get { return tiles; }
        }
        internal Color transparencyCrossColor = Color.Empty;
        /// <summary>
        /// Tiles are created only inside the assembly or by subclasses; tile is the local position
        /// stored in index.
        /// </summary>
        protected internal Baltie2DTile(Baltie2DTiles tiles, int tile)
        {
            this.tiles = tiles;
            this.index = tile;
        }
        /// <summary>
        /// Passability is stored by the owning set, keyed by this tile.
        /// </summary>
        public bool IsPassable
        {
            get { return tiles.GetPassable(this); }
            set { tiles.SetPassable(this, value); }
        }
        /// <summary>
        /// Set to true only while isTileTransparent fetches the tile bitmap, so code run from that
        /// fetch can tell it is serving a transparency check.
        /// </summary>
        internal static bool IsGettingTransparency = false;
        /// <summary>
        /// The scan runs on first read only. Later reads return the cached result even if the tile
        /// image has changed since, until setTransparent is cleared.
        /// </summary>
        public bool IsTransparent
        {
            get
            {
                if (!setTransparent)
                {
                    transparent = isTileTransparent();
                    setTransparent = true;
                }
                return transparent;
            }
        }
        /// <summary>
        /// None, Border and Impassable are never transparent. Only tiles of a Baltie2DImageTiles
        /// set are inspected; tiles of any other set report false.
        /// </summary>
        private bool isTileTransparent()
        {
            int i = this.BankIndex;
            if (i == Baltie2DSpecialTiles.NoneNum || i == Baltie2DSpecialTiles.BorderNum || i == Baltie2DSpecialTiles.ImpassableNum)
                return false;
            if (this.tiles is Baltie2DImageTiles)
            {
                Baltie2DImageTiles tiles = this.tiles as Baltie2DImageTiles;
                IsGettingTransparency = true;
                // The bitmap is rendered with SourceCopy over a transparent background (see
                // GetTilesBitmap), so a pixel with alpha 0 marks a transparent spot in the tile
                // itself.
                Bitmap bmp = tiles.GetTilesBitmap(index); 
                IsGettingTransparency = false;
                if (bmp == null)
                    return false;
                bool hasTransparency = false;
                // Scans column by column and stops at the first fully transparent pixel. A fully
                // opaque tile is scanned completely; for example, a 32 by 32 tile takes 1024
                // GetPixel calls.
                for (int i2 = 0; !hasTransparency && i2 < bmp.Width; i2++)
                    for (int i3 = 0; !hasTransparency && i3 < bmp.Height; i3++)
                        if (bmp.GetPixel(i2, i3).A == 0)
                            hasTransparency = true;
                return hasTransparency;
            }
            return false;
        }
        public bool IsReadOnly
        {
            get { return tiles.IsReadOnly; }
        }
        public int Index
        {
            get { return index; }
        }
        /// <summary>
        /// Gives the global number of the tile. The three special tiles get fixed numbers; any
        /// other tile gets its set's offset in the bank plus the local index, so offset 256 and
        /// index 5 give 261.
        /// </summary>
        public int BankIndex
        {
            get
            {
                if (object.ReferenceEquals(this, Baltie2DTile.Border))
                    return Baltie2DSpecialTiles.BorderNum;
                if (object.ReferenceEquals(this, Baltie2DTile.Impassable))
                    return Baltie2DSpecialTiles.ImpassableNum;
                if (object.ReferenceEquals(this, Baltie2DTile.None))
                    return Baltie2DSpecialTiles.NoneNum;
                Baltie2DTilesBank bank = Baltie2DTilesBank.Instance;
                int offset = bank.GetTilesOffset(this.tiles);
                // A set that the bank does not hold yields -(1000 + index); for example, index 5
                // gives -1005.
                if (offset < 0)
                    return -(1000 + this.Index);
                return offset + this.Index;
            }
        }
        public int Width
        {
            get { return tiles.TileWidth; }
        }
        public int Height
        {
            get { return tiles.TileHeight; }
        }
        public Size Size
        {
            get { return tiles.TileSize; }
        }
        /// <summary>
        /// Goes through the set's int overload, which looks the tile up again by local index before
        /// calling the abstract GetGraphics.
        /// </summary>
        public Graphics GetGraphics()
        {
            return tiles.GetGraphics(this.index);
        }
        /// <summary>
        /// Marks the whole owning set as modified; the set's ModifiedChanged event fires only if
        /// the set was not already modified.
        /// </summary>
        public void SetModified()
        {
            tiles.IsModified = true;
        }
        /// <summary>
        /// Every DrawImage overload passes the local index to the set, which resolves it with its
        /// indexer and ends in the set's single abstract DrawImage.
        /// </summary>
        public void DrawImage(Graphics g, int x, int y, int width, int height)
        {
            tiles.DrawImage(this.index, g, x, y, width, height);
        }
        public void DrawImage(Graphics g, int x, int y, int width, int height, Color transparentColor)
        {
            tiles.DrawImage(this.index, g, x, y, width, height, transparentColor);
        }
        public void DrawImage(Graphics g, Rectangle rectangle)
        {
            this.DrawImage(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        public void DrawImage(Graphics g, Rectangle rectangle, Color transparentColor)
        {
            this.DrawImage(g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, transparentColor);
        }
        /// <summary>
        /// Without a size, the tile is drawn at the set's tile size.
        /// </summary>
        public void DrawImage(Graphics g, int x, int y)
        {
            tiles.DrawImage(this.index, g, x, y);
        }
        public void DrawImage(Graphics g, int x, int y, Color transparentColor)
        {
            tiles.DrawImage(this.index, g, x, y, transparentColor);
        }
        public void DrawImage(Graphics g, Point point)
        {
            this.DrawImage(g, point.X, point.Y);
        }
        public void DrawImage(Graphics g, Point point, Color transparentColor)
        {
            this.DrawImage(g, point.X, point.Y, transparentColor);
        }
        #region IConvertible Member
        /// <summary>
        /// The numeric conversions below all return BankIndex, while char and DateTime conversions
        /// throw InvalidCastException.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }
        /// <summary>
        /// True for every tile except None.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            return this.BankIndex != Baltie2DSpecialTiles.NoneNum;
        }
        public byte ToByte(IFormatProvider provider)
        {
            return (byte)this.BankIndex;
        }
        public char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public DateTime ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
        public decimal ToDecimal(IFormatProvider provider)
        {
            return this.BankIndex;
        }
        public double ToDouble(IFormatProvider provider)
        {
            return this.BankIndex;
        }
        public Int16 ToInt16(IFormatProvider provider)
        {
            return (Int16)this.BankIndex;
        }
        public Int32 ToInt32(IFormatProvider provider)
        {
            return this.BankIndex;
        }
        public Int64 ToInt64(IFormatProvider provider)
        {
            return this.BankIndex;
        }
        public SByte ToSByte(IFormatProvider provider)
        {
            return (SByte)this.BankIndex;
        }
        public float ToSingle(IFormatProvider provider)
        {
            return this.BankIndex;
        }
        public string ToString(IFormatProvider provider)
        {
            return this.BankIndex.ToString();
        }
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return typeof(Baltie2DTile);
        }
        /// <summary>
        /// The unsigned conversions drop the sign of BankIndex, so an unregistered tile with bank
        /// index -1005 converts to 1005.
        /// </summary>
        public UInt16 ToUInt16(IFormatProvider provider)
        {
            return (UInt16)Math.Abs(this.BankIndex);
        }
        public UInt32 ToUInt32(IFormatProvider provider)
        {
            return (UInt32)Math.Abs(this.BankIndex);
        }
        public UInt64 ToUInt64(IFormatProvider provider)
        {
            return (UInt64)Math.Abs(this.BankIndex);
        }
        #endregion
    }
}
