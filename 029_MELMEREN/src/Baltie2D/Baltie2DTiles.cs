/*
 * Abstract base for a tile set. Subclasses supply the count, tile size, indexer, passability,
 * graphics and one full DrawImage, and this class layers convenience overloads on top. Every
 * DrawImage overload, whether it takes a tile object or an int index and a point or a rectangle,
 * ends in the abstract DrawImage with tile counts, a destination rectangle and a transparent
 * color; int indexes are first resolved through the indexer. GetTilesBitmap renders tiles into a
 * new bitmap along that same path. A default image set is created on first request from an
 * embedded resource, and a modified flag raises ModifiedChanged whenever it changes.
 */
using System;
using System.Drawing;
using System.IO;
using MELMEREN.XUtility;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MELMEREN.Baltie2D
{
    public abstract class Baltie2DTiles : XDisposableObject
    {
        /// <summary>
        /// Shared cached default set, created on first request and replaced only when force is
        /// true.
        /// </summary>
        private static Baltie2DImageTiles defaultTiles;
        public static Baltie2DImageTiles GetDefaultTiles()
        {
            return Baltie2DTiles.GetDefaultTiles(false);
        }
        /// <summary>
        /// The lock makes concurrent first calls build a single instance, and force=true always
        /// loads a new set from the embedded resource and replaces the cached one. The file name is
        /// taken from the bank's default name for offset 0, keeping only the file part, and is also
        /// stored as the original name.
        /// </summary>
        public static Baltie2DImageTiles GetDefaultTiles(bool force)
        {
            lock (typeof(Baltie2DTiles))
            {
                if (defaultTiles == null || force)
                {
                    defaultTiles = new Baltie2DImageTiles(
                            typeof(Baltie2DTiles).Assembly.GetManifestResourceStream("RENSANIA.Images.Baltie2DTiles.sgppng"));
                    defaultTiles._fileName = Path.GetFileName(
                                                Baltie2DTilesBank.GetDefaultTilesFileName(0, false));
                    defaultTiles._originalFileName = defaultTiles._fileName;
                }
                return defaultTiles;
            }
        }

        /// <summary>
        /// Renders a block of tileCountX by tileCountY tiles, starting at tile, into a new bitmap;
        /// counts of zero or less become 1. For 32 by 32 tiles and counts of 3 and 2, the bitmap is
        /// 96 by 64. The DefaultValue attributes are metadata only, so callers still pass every
        /// argument, and the caller owns the returned bitmap.
        /// </summary>
        public Bitmap GetTilesBitmap(int tile,
                                        [DefaultValue(1)]
                                        int tileCountX,
                                        [DefaultValue(1)]
                                        int tileCountY)
        {
            if (tileCountX <= 0)
                tileCountX = 1;
            if (tileCountY <= 0)
                tileCountY = 1;
            Bitmap bmp = new Bitmap(this.TileWidth * tileCountX, this.TileHeight * tileCountY);
            Graphics g = Graphics.FromImage(bmp);
            // Clearing to transparent and then drawing with SourceCopy writes tile pixels, alpha
            // included, without blending, so the transparent parts of a tile stay at alpha 0 in
            // the result.
            g.Clear(Color.Transparent);
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
            // The int overload resolves the tile through this[tile] and draws it at its natural
            // block size with Color.Empty.
            this.DrawImage(tile, tileCountX, tileCountY, g, 0, 0);
            g.Dispose();
            return bmp;
        }
        public Bitmap GetTilesBitmap(
            [LiteralType("Tile")]
            [DefaultValue(1)]
            int tile)
        {
            return this.GetTilesBitmap(tile, 1, 1);
        }
        /// <summary>
        /// Uses the tile's local index, so the tile is expected to belong to this set; a null tile
        /// throws NullReferenceException.
        /// </summary>
        public Bitmap GetTilesBitmap(
            Baltie2DTile tile)
        {
            return this.GetTilesBitmap(tile.index, 1, 1);
        }
        public Bitmap GetTilesBitmap(
            Baltie2DTile tile,
            [DefaultValue(1)]
            int tileCountX,
            [DefaultValue(1)]
            int tileCountY)
        {
            return this.GetTilesBitmap(tile.Index, tileCountX, tileCountY);
        }

        /// <summary>
        /// Writes a bitmap back into tileCountX by tileCountY tiles starting at tile; subclasses
        /// implement the storage.
        /// </summary>
        public abstract void SetTilesBitmap(Bitmap bitmap,
                                            [LiteralType("Tile")]
                                            [DefaultValue(1)]
                                            int tile, 
                                            [DefaultValue(1)]
                                            int tileCountX, 
                                            [DefaultValue(1)]
                                            int tileCountY);
        /// <summary>
        /// The single-tile forms reject a null bitmap with ArgumentNullException before delegating
        /// with counts of 1.
        /// </summary>
        public void SetTilesBitmap(Bitmap bitmap,
                                   [DefaultValue(1)]
                                   [LiteralType("Tile")]
                                   int tile)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            this.SetTilesBitmap(bitmap, tile, 1, 1);
        }
        public void SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            this.SetTilesBitmap(bitmap, tile.index, 1, 1);
        }
        public void SetTilesBitmap(Bitmap bitmap, Baltie2DTile tile,
                                   [DefaultValue(1)]
                                   int tileCountX,
                                   [DefaultValue(1)]
                                   int tileCountY)
        {
            this.SetTilesBitmap(bitmap, tile.index, tileCountX, tileCountY);
        }
        /// <summary>
        /// Builds a new Size from TileWidth and TileHeight on each read.
        /// </summary>
        public Size TileSize
        {
            get { return new Size(this.TileWidth, this.TileHeight); }
        }
        /// <summary>
        /// Resolves the index with the indexer and hands the tile to the abstract GetGraphics.
        /// </summary>
        public Graphics GetGraphics([DefaultValue(1)]
                                    [LiteralType("Tile")]
                                    int tile)
        {
            return GetGraphics(this[tile]);
        }
        public abstract int Count { get; }
        public abstract int TileWidth { get; }
        public abstract int TileHeight { get; }
        public abstract Baltie2DTile this[int tile] { get; }
        public abstract Graphics GetGraphics(Baltie2DTile tile);
        public abstract bool GetPassable(Baltie2DTile tile);
        public abstract void SetPassable(Baltie2DTile tile, bool value);
        /// <summary>
        /// The one drawing method that subclasses implement, and every overload below ends here.
        /// transparentColor is Color.Empty when the calling overload takes no color.
        /// </summary>
        public abstract void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, int x, int y, int width, int height, Color transparentColor);
        /// <summary>
        /// The single-tile overloads draw one tile; those without a width and height use TileWidth
        /// and TileHeight as the destination size.
        /// </summary>
        public void DrawImage(Baltie2DTile tile, Graphics g, int x, int y, int width, int height)
        {
            this.DrawImage(tile, 1, 1, g, x, y, width, height);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, int x, int y, int width, int height, Color transparentColor)
        {
            this.DrawImage(tile, 1, 1, g, x, y, width, height, transparentColor);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, Rectangle rectangle)
        {
            this.DrawImage(tile, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, Rectangle rectangle, Color transparentColor)
        {
            this.DrawImage(tile, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, transparentColor);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, int x, int y)
        {
            this.DrawImage(tile, 1, 1, g, x, y, TileWidth, TileHeight);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, int x, int y, Color transparentColor)
        {
            this.DrawImage(tile, 1, 1, g, x, y, TileWidth, TileHeight, transparentColor);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, Point point)
        {
            this.DrawImage(tile, 1, 1, g, point.X, point.Y, TileWidth, TileHeight);
        }
        public void DrawImage(Baltie2DTile tile, Graphics g, Point point, Color transparentColor)
        {
            this.DrawImage(tile, 1, 1, g, point.X, point.Y, TileWidth, TileHeight, transparentColor);
        }
        /// <summary>
        /// With tile counts and no size, the destination is the block's natural size; for example,
        /// 2 by 1 tiles of 32 by 32 draw into 64 by 32.
        /// </summary>
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, int x, int y)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, x, y, TileWidth * tileCountX, TileHeight * tileCountY);
        }
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, int x, int y, Color transparentColor)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, x, y, TileWidth * tileCountX, TileHeight * tileCountY, transparentColor);
        }
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, Point point)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, point.X, point.Y, TileWidth * tileCountX, TileHeight * tileCountY);
        }
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, Point point, Color transparentColor)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, point.X, point.Y, TileWidth * tileCountX, TileHeight * tileCountY, transparentColor);
        }
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, Rectangle rectangle)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, Rectangle rectangle, Color transparentColor)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, transparentColor);
        }
        /// <summary>
        /// Overloads without a color end here and pass Color.Empty.
        /// </summary>
        public void DrawImage(Baltie2DTile tile, int tileCountX, int tileCountY, Graphics g, int x, int y, int width, int height)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, x, y, width, height, Color.Empty);
        }
        /// <summary>
        /// The int overloads mirror the tile-object ones and all reach the int overload with
        /// counts, size and color, which looks the tile up with this[tile].
        /// </summary>
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, int x, int y, int width, int height)
        {
            this.DrawImage(tile, 1, 1, g, x, y, width, height);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, int x, int y, int width, int height, Color transparentColor)
        {
            this.DrawImage(tile, 1, 1, g, x, y, width, height, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, Rectangle rectangle)
        {
            this.DrawImage(tile, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, Rectangle rectangle, Color transparentColor)
        {
            this.DrawImage(tile, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, int x, int y)
        {
            this.DrawImage(tile, 1, 1, g, x, y, TileWidth, TileHeight);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, int x, int y, Color transparentColor)
        {
            this.DrawImage(tile, 1, 1, g, x, y, TileWidth, TileHeight, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                 int tile, Graphics g, Point point)
        {
            this.DrawImage(tile, 1, 1, g, point.X, point.Y, TileWidth, TileHeight);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, Graphics g, Point point, Color transparentColor)
        {
            this.DrawImage(tile, 1, 1, g, point.X, point.Y, TileWidth, TileHeight, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, int x, int y)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, x, y, TileWidth * tileCountX, TileHeight * tileCountY);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, int x, int y, Color transparentColor)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, x, y, TileWidth * tileCountX, TileHeight * tileCountY, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, Point point)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, point.X, point.Y, TileWidth * tileCountX, TileHeight * tileCountY);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, Point point, Color transparentColor)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, point.X, point.Y, TileWidth * tileCountX, TileHeight * tileCountY, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, Rectangle rectangle)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, Rectangle rectangle, Color transparentColor)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, transparentColor);
        }
        public void DrawImage([DefaultValue(1)]
                                [LiteralType("Tile")]
                                int tile, int tileCountX, int tileCountY, Graphics g, int x, int y, int width, int height)
        {
            this.DrawImage(tile, tileCountX, tileCountY, g, x, y, width, height, Color.Empty);
        }
        /// <summary>
        /// This is the only int overload that resolves the index, so whatever the indexer does with
        /// a given index applies to every int-based call.
        /// </summary>
        public void DrawImage([DefaultValue(1)]
                               [LiteralType("Tile")]
                               int tile,
                                int tileCountX, int tileCountY, Graphics g, int x, int y, int width, int height, Color transparentColor)
        {
            this.DrawImage(this[tile], tileCountX, tileCountY, g, x, y, width, height, transparentColor);
        }
        public abstract bool IsReadOnly { get; }
        /// <summary>
        /// Backing delegate for ModifiedChanged. Add and remove are synchronized on the instance,
        /// so concurrent subscriptions do not overwrite each other.
        /// </summary>
        private ModifiedChangedHandler modifiedChanged;
        public virtual event ModifiedChangedHandler ModifiedChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { modifiedChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { modifiedChanged -= value; }
        }
        /// <summary>
        /// Raises ModifiedChanged with this set as the sender, and does nothing when there are no
        /// handlers.
        /// </summary>
        protected void OnModifiedChanged(EventArgs e)
        {
            if (modifiedChanged != null)
                modifiedChanged(this, e);
        }
        private bool isModified = false;
        /// <summary>
        /// The setter raises ModifiedChanged only when the value actually changes, so setting true
        /// twice fires once. The check and the event both run under SyncRoot, so handlers run while
        /// that lock is held; the getter reads without locking.
        /// </summary>
        public virtual bool IsModified
        {
            get
            {
                return isModified;
            }
            set
            {
                lock (SyncRoot)
                    if (isModified != value)
                    {
                        isModified = value;
                        OnModifiedChanged(EventArgs.Empty);
                    }
            }
        }
        /// <summary>
        /// Position of this set's first tile in the bank. A negative value means the bank does not
        /// hold this set, and both Baltie2DTile.BankIndex and GetBankDefaultFileName treat it that
        /// way.
        /// </summary>
        public int BankOffset
        {
            get { return Baltie2DTilesBank.Instance.GetTilesOffset(this); }
        }
        /// <summary>
        /// Returns null for a set outside the bank; otherwise it returns the bank's default file
        /// name for this offset, local or not as requested.
        /// </summary>
        public string GetBankDefaultFileName(bool local)
        {
            int offset = this.BankOffset;
            if (offset < 0)
                return null;
            else
                return Baltie2DTilesBank.GetDefaultTilesFileName(offset, local);
        }
    }
}
