/*
 * Implements a read-only tile bank holding only three fixed pseudo-tiles: none (0), border (-1)
 * and impassable (-2). The indexer hands out one shared, lazily created tile object per number,
 * under a lock on SyncRoot. GetPassable treats only the none tile as passable. DrawImage paints
 * border and impassable tiles with one embedded image and the none tile with another, repeating
 * the image over a grid of cells. Members that would change the bank throw
 * InvalidOperationException.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;

using RENSANIA;

namespace MELMEREN.Baltie2D {
    #region Baltie2DSpecialTiles
    class Baltie2DSpecialTiles : Baltie2DTiles {
        public Baltie2DSpecialTiles() : base() {
        }

        /// <summary>
        /// Zero and the negative numbers keep these pseudo-tiles apart from ordinary tile indices.
        /// </summary>
        public const int NoneNum = 0;
        public const int ImpassableNum = -2;
        public const int BorderNum = -1;

        /// <summary>
        /// Count throws because the three special tiles have no counted range to iterate over.
        /// </summary>
        public override int Count { get { throw new InvalidOperationException(); } }
        public override int TileWidth { get { return 0; } }
        public override int TileHeight { get { return 0; } }

        public override Graphics GetGraphics(Baltie2DTile n) {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// These fields are static, so every instance of this bank shares them, and each tile keeps
        /// a reference to whichever bank instance created it first.
        /// </summary>
        private static Baltie2DTile tileNone = null;
        private static Baltie2DTile tileImpassable = null;
        private static Baltie2DTile tileBorder = null;

        public override Baltie2DTile this[int tile] {
            get {
                // Locking keeps two callers from each creating a separate object for the same
                // number, so callers get one instance per number.
                lock(SyncRoot) {
                    switch (tile) {
                        case NoneNum:
                            if (tileNone == null) {
                                tileNone = new Baltie2DTile(this, NoneNum);
                            }
                            return tileNone;
                        case ImpassableNum:
                            if (tileImpassable == null) {
                                tileImpassable = new Baltie2DTile(this, ImpassableNum);
                            }
                            return tileImpassable;
                        case BorderNum:
                            if (tileBorder == null) {
                                tileBorder = new Baltie2DTile(this, BorderNum);
                            }
                            return tileBorder;
                        default:
                            // Any number other than the three constants is rejected.
                            throw new ArgumentOutOfRangeException("tile", tile, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Only none is passable. Border and impassable both block, and any other index throws.
        /// </summary>
        public override bool GetPassable(Baltie2DTile tile) {
            switch (tile.index) {
                case NoneNum: return true;
                case ImpassableNum: return false;
                case BorderNum: return false;
                default: throw new ArgumentOutOfRangeException("tile", tile, string.Empty);
            }
        }

        public override void SetPassable(Baltie2DTile tile, bool value) {
            throw new InvalidOperationException();
        }

        private static Bitmap bmpImpassable = null;
        private static Bitmap bmpNone = null;

        public override void DrawImage(Baltie2DTile tile,
            int tileCountX, int tileCountY, Graphics g, int x, int y,
            int width, int height, Color transparentColor
            ) {
            if (g == null) {
                throw new ArgumentNullException("g");
            }

            // Border and impassable tiles share one image, loaded from the assembly resources on
            // first use and then cached.
            if (tile.BankIndex == ImpassableNum || tile.BankIndex == BorderNum) {
                if (bmpImpassable == null) {
                    Assembly assembly = typeof(Baltie2D).Assembly;
                    bmpImpassable = (Bitmap)InternalUtilities.ImageFromStreamFast(
                        assembly.GetManifestResourceStream("RENSANIA.Images.BorderTile.png"), false
                        );
                }

                // A per-call transparent colour is applied to a clone, so the cached bitmap stays
                // unchanged. The clone is disposed after drawing.
                Bitmap actualBmpImpassable = bmpImpassable;
                if (!transparentColor.IsEmpty) {
                    actualBmpImpassable = (Bitmap)bmpImpassable.Clone();
                    actualBmpImpassable.MakeTransparent(transparentColor);
                }

                // The step is the cell size. For example, with width 32 and tileCountX 2, the step
                // is 16, so columns are drawn at x and x+16. A tileCountX or tileCountY of zero
                // makes this division throw.
                for (int xx = x; xx < x + width; xx += width / tileCountX) {
                    for (int yy = y; yy < y + height; yy += height / tileCountY) {
                        g.DrawImage(actualBmpImpassable, xx, yy, width / tileCountX, height / tileCountY);
                    }
                }

                if (!transparentColor.IsEmpty) {
                    actualBmpImpassable.Dispose();
                }
            }
            else if (tile.BankIndex == NoneNum && Baltie2DTile.DrawEmptyTile) {
                if (bmpNone == null) {
                    Assembly assembly = typeof(Baltie2D).Assembly;
                    bmpNone = (Bitmap)InternalUtilities.ImageFromStreamFast(
                        assembly.GetManifestResourceStream("RENSANIA.Images.NoneTile.png"), false
                        );
                    // Black is made transparent once, at load time, so it applies to every later
                    // draw.
                    bmpNone.MakeTransparent(Color.Black);
                }

                Bitmap actualBmpNone = bmpNone;
                if (!transparentColor.IsEmpty) {
                    actualBmpNone = (Bitmap)bmpNone.Clone();
                    actualBmpNone.MakeTransparent(transparentColor);
                }

                for (int xx = x; xx < x + width; xx += width / tileCountX) {
                    for (int yy = y; yy < y + height; yy += height / tileCountY) {
                        g.DrawImage(actualBmpNone, xx, yy, width / tileCountX, height / tileCountY);
                    }
                }

                if (!transparentColor.IsEmpty) {
                    actualBmpNone.Dispose();
                }
            }
            else {
                // This branch handles a none tile when DrawEmptyTile is off, and any other index.
                g.FillRectangle(Brushes.Transparent, x, y, width, height);
            }
        }

        public override void SetTilesBitmap(Bitmap bitmap, int tile,
            [DefaultValue(1)] int tileCountX, [DefaultValue(1)] int tileCountY
            ) {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// This matches the setters and events that throw.
        /// </summary>
        public override bool IsReadOnly {
            get {
                return true;
            }
        }

        /// <summary>
        /// Subscribing or unsubscribing throws, because this bank never changes.
        /// </summary>
        public override event ModifiedChangedHandler ModifiedChanged {
            add {
                throw new InvalidOperationException();
            }
            remove {
                throw new InvalidOperationException();
            }
        }

    }
    #endregion
}
