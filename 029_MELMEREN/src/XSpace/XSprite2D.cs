using System;
using System.ComponentModel;
using System.Drawing.Design;

using MD3D = Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Special XBillboardSprite that offers 2D sprite functionality.
    /// </summary>
    public class XSprite2D : XBillboardSprite
    {
        #region Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tiles">Tile object.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public XSprite2D(XTextureTiles tiles)
        {
            // The material is assigned before the tiles so the rectangle set by the override
            // applies to a sprite that already uses the double-sided, unlit material.
            material = DoubleSidedNoLightingMaterial;
            TextureTiles = tiles;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="texture">Single base texture.</param>
        public XSprite2D(MD3D.Texture texture) : this(texture == null ?
            null : XSpace.CreateTextureTiles(texture)) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bitmap">Bitmap.</param>
        public XSprite2D(System.Drawing.Bitmap bitmap) : this(bitmap == null ?
            null : XSpace.CreateTextureTiles(bitmap)) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="texture">Base texture.</param>
        /// <param name="countX">Number of tiles along X-axis.</param>
        /// <param name="countY">Number of tiles along Y-axis.</param>
        public XSprite2D(MD3D.Texture texture, int countX, int countY)
            : this(texture == null ? null :
            XSpace.CreateTextureTiles(texture, countX, countY))
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bitmap">Base texture.</param>
        /// <param name="countX">Number of tiles along X-axis.</param>
        /// <param name="countY">Number of tiles along Y-axis.</param>
        public XSprite2D(System.Drawing.Bitmap bitmap, int countX, int countY)
            : this(bitmap == null ? null :
            XSpace.CreateTextureTiles(bitmap, countX, countY))
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        public XSprite2D() : this((XTextureTiles)null) { }

        /// <summary>
        /// SetTextureTiles method (overrides XBillboardSprite's.).
        /// </summary>
        /// <param name="value">A texture tiles object.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override void SetTextureTiles(XTextureTiles value)
        {
            lock (SyncRoot)
            {
                // The base call creates the buffer with the centred, aspect-scaled quad. The code
                // below then replaces its position with a rectangle anchored at the origin.
                base.SetTextureTiles(value);

                if (textureTiles != null &&
                    textureTiles.Texture != null)
                {
                    float width = Width;
                    float height = Height;

                    // A zero scale would divide by zero, so the quad collapses to a point instead.
                    if (TextureTilesScale.Width == 0 ||
                        TextureTilesScale.Height == 0)
                        SetRectangle(new System.Drawing.RectangleF(0, 0, 0, 0));
                    else
                        SetRectangle(new System.Drawing.RectangleF(
                            0, 0, width / TextureTilesScale.Width,
                            height / TextureTilesScale.Height));
                }
            }
        }

        #endregion

        #region Width

        /// <summary>
        /// 2D sprites' width
        ///
        /// <para>Corresponds with the Width of the Texture * TextureTilesScale.Width.</para>
        /// </summary>
        [DefaultValue(0)]
        public virtual int Width
        {
            get
            {
                lock (SyncRoot)
                {
                    // The value is rounded to whole pixels. For example, 33-pixel tiles at scale
                    // 0.5 give 16.5, which rounds to 16 under banker's rounding.
                    return textureTiles == null ? 0 : (int)Math.Round(
                        textureTiles.TileWidth * TextureTilesScale.Width);
                }
            }
        }

        #endregion

        #region Height

        /// <summary>
        /// 2D sprites' height.
        ///
        /// <para>Corresponds with the Height of the Texture * TextureTilesScale.Height.</para>
        /// </summary>
        [DefaultValue(0)]
        public virtual int Height
        {
            get
            {
                lock (SyncRoot)
                {
                    return textureTiles == null ? 0 : (int)Math.Round(
                        textureTiles.TileHeight * TextureTilesScale.Height);
                }
            }
        }

        #endregion

        #region ScaleXY hiding

        /// <summary>
        /// Same as ScaleXYZ property, but hidden.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public float ScaleXY
        {
            get
            {
                return ScaleXYZ;
            }
            set
            {
                ScaleXYZ = value;
            }
        }

        #endregion

        #region Position

        /// <summary>
        /// Position as System.Drawing.Point structure.
        /// </summary>
        public System.Drawing.Point Position
        {
            get
            {
                // The coordinates are truncated toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
                return new System.Drawing.Point((int)position.X,
                    (int)position.Y);
            }
            set
            {
                position.X = value.X;
                position.Y = value.Y;
                // Setting the position always puts the sprite back on the Z = 0 plane.
                position.Z = 0;
            }
        }

        #endregion
    }
}
