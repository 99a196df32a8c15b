/*
 * Draws a sprite as one textured quad whose texture coordinates show a single tile, the current
 * frame, of a tiled texture. Assigning TextureTiles goes to SetTextureTiles, which builds a
 * four-vertex buffer on the first call from a static unit quad widened by the tile aspect and
 * tinted by the color filter; later calls only refresh texture coordinates through SetFrame. Frame
 * and ColorFilter edit that buffer by read, change and write-back, and the render queue later
 * draws it as a triangle strip. Members lock SyncRoot, then the vertex buffer, then the texture,
 * in that order.
 */
using System;
using System.Globalization;

using MDX = Microsoft.DirectX;
using MD3D = Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Wrap DirectX texture in an object inherited from XSprite class.
    ///
    /// <para>
    /// When the sprite is rendered, the texture is drawn as a textured quad
    /// using the sprite's material.
    /// </para>
    ///
    /// <para>
    /// Uses XWorld.DefaultTextureTilesScale scale to map texture pixels onto
    /// a world.
    /// </para>
    ///
    /// Used as a base class for <see cref="XSprite2D"/>.
    /// </summary>
    public class XBillboardSprite : XMaterialSprite, IXRenderable,
        IXRenderableMaterial, IXRenderableTransform, IXRenderablePrimitive,
        IXFrameAnimation
    {
        /// <summary>
        /// Unit quad centered on the origin in the z=0 plane, facing -Z. The order is bottom-left,
        /// top-left, bottom-right, top-right, so the four vertices form two strip triangles;
        /// PrepareSetRectangle and PrepareSetFrame depend on it (0 and 1 share the left edge, 0 and
        /// 2 the bottom). It is cloned before any change.
        /// </summary>
        private static readonly PositionNormalColoredTextured[]
            billboardVertices = new PositionNormalColoredTextured[]
        {
            new PositionNormalColoredTextured(-0.5f, -0.5f, 0, 0, 0, -1, System.Drawing.Color.White, 0, 1),
            new PositionNormalColoredTextured(-0.5f,  0.5f, 0, 0, 0, -1, System.Drawing.Color.White, 0, 0),
            new PositionNormalColoredTextured( 0.5f, -0.5f, 0, 0, 0, -1, System.Drawing.Color.White, 1, 1),
            new PositionNormalColoredTextured( 0.5f,  0.5f, 0, 0, 0, -1, System.Drawing.Color.White, 1, 0)
        };

        /// <summary>
        /// Created on first use and shared by every sprite that keeps the default, so a change to
        /// this instance reaches them all.
        /// </summary>
        private static XMaterial defaultMaterial;
        private static XMaterial dsnlMaterial;

        /// <summary>
        /// Default material for XBillboardSprite.
        ///
        /// <para>
        /// Transparent texture material.
        /// </para>
        /// </summary>
        public static XMaterial DefaultMaterial
        {
            get
            {
                // Locks on the type object so that two threads reading this property at once
                // create only one instance.
                lock (typeof(XBillboardSprite))
                {
                    if (defaultMaterial == null)
                    {
                        defaultMaterial = new XMaterial(
                            "<XBillboardSprite default>");

                        defaultMaterial.Blending = XBlending.Alpha;

                        // The layer has no texture of its own; Render binds the current tile
                        // texture to stage 0. PutRenderable and Render both index layer 0, so the
                        // material needs it.
                        XTextureLayer layer = new XTextureLayer(null);
                        defaultMaterial.AddLayer(layer);
                    }
                    return defaultMaterial;
                }
            }
        }

        /// <summary>
        /// Double sided, no lighting material.
        ///
        /// <para>Transparent, double sided texture material, with no lighting.
        /// </para>
        /// </summary>
        public static XMaterial DoubleSidedNoLightingMaterial
        {
            get
            {
                lock (typeof(XBillboardSprite))
                {
                    if (dsnlMaterial == null)
                    {
                        dsnlMaterial = new XMaterial("<XBillboardSprite DSNL>");

                        dsnlMaterial.Blending = XBlending.Alpha;
                        // With no culling and no lighting, the quad shows from both sides with its
                        // texture and vertex colors unshaded.
                        dsnlMaterial.CullMode = XMaterialCullMode.None;
                        dsnlMaterial.Lighting = false;

                        XTextureLayer layer = new XTextureLayer(null);
                        dsnlMaterial.AddLayer(layer);
                    }
                    return dsnlMaterial;
                }
            }
        }

        /// <summary>
        /// Reaches the geometry only through the virtual SetTextureTiles, which the setter runs
        /// again with the current tiles.
        /// </summary>
        private System.Drawing.SizeF textureTilesScale;

        /// <summary>
        /// Scale of the texture pixels as mapped to a world.
        ///
        /// <para>Relative to the XWorld.DefaultTextureTilesScale.</para>
        /// </summary>
        public System.Drawing.SizeF TextureTilesScale
        {
            get
            {
                return textureTilesScale;
            }
            set
            {
                lock (SyncRoot)
                {
                    // Skips the rebuild when the same scale is assigned again.
                    if (textureTilesScale != value)
                    {
                        textureTilesScale = value;
                        if (TextureTiles != null)
                            SetTextureTiles(TextureTiles);
                    }
                }
            }
        }

        #region Construction

        /// <summary>
        /// Written into every vertex's diffuse color when the buffer is first built and whenever
        /// ColorFilter changes.
        /// </summary>
        internal System.Drawing.Color colorFilter = System.Drawing.Color.White;

        /// <summary>
        /// Constructor.
        /// </summary>
        public XBillboardSprite()
        {
            material = DefaultMaterial;
            textureTilesScale = XWorld.DefaultTextureTilesScale;
        }

        /// <summary>
        /// OnParentChanged method.
        /// </summary>
        /// <param name="sender">Sprite on which the method is invoked.</param>
        /// <param name="oldParent">Old parent.</param>
        /// <param name="newParent">New parent.</param>        
        protected override void OnParentChanged(XSprite sender,
            XSprite oldParent, XSprite newParent)
        {
            base.OnParentChanged(sender, oldParent, newParent);

            // The sprite takes the world's scale after a move into a world; when detached, World
            // is null and the current scale stays.
            if (World != null)
                TextureTilesScale = World.TextureTilesScale;
        }
        
        #endregion

        [System.ComponentModel.EditorBrowsable(
            System.ComponentModel.EditorBrowsableState.Advanced)]
        protected override void PutRenderable(XRenderQueue queue,
            XRenderContext context)
        {
            // Turns texture layer 0 back on each time the sprite is queued. It needs a non-null
            // material with at least one layer.
            material.layers[0].IsTextureLayerDisabled = false;
            queue.Add(this);
        }

        #region SetTextureTiles (methods)

        /// <summary>
        /// Set texture as tiles.
        /// </summary>
        /// <param name="texture">Base texture.</param>
        /// <param name="countX">Number of tiles along X axis.</param>
        /// <param name="countY">Number of tiles along Y axis.</param>
        /// <param name="tileWidth">Width of each tile, in pixels.</param>
        /// <param name="tileHeight">Height of each tile, in pixels.</param>
        public void SetTextureTiles(MD3D.Texture texture, int countX,
            int countY, int tileWidth, int tileHeight)
        {
            // A null texture clears the tiles. The vertex buffer is kept, but Render then draws
            // nothing.
            if (texture == null)
            {
                TextureTiles = null;
                return;
            }

            TextureTiles = XSpace.CreateTextureTiles(texture,
                countX, countY, tileWidth, tileHeight);
        }

        /// <summary>
        /// Set texture as tiles.
        /// </summary>
        /// <param name="bitmap">Base texture.</param>
        /// <param name="countX">Number of tiles along X axis.</param>
        /// <param name="countY">Number of tiles along Y axis.</param>
        [XUtility.DefaultMethod]
        public void SetTextureTiles(System.Drawing.Bitmap bitmap, int countX, int countY)
        {
            if (bitmap == null)
            {
                TextureTiles = null;
                return;
            }

            TextureTiles = XSpace.CreateTextureTiles(bitmap, countX, countY);
        }

        /// <summary>
        /// Set texture as tiles.
        /// </summary>
        /// <param name="texture">Base texture.</param>
        /// <param name="countX">Number of tiles along X axis.</param>
        /// <param name="countY">Number of tiles along Y axis.</param>
        public void SetTextureTiles(MD3D.Texture texture, int countX, int countY)
        {
            if (texture == null)
            {
                TextureTiles = null;
                return;
            }

            TextureTiles = XSpace.CreateTextureTiles(texture, countX, countY);
        }
        
        /// <summary>
        /// Set texture as single tile.
        /// </summary>
        /// <param name="bitmap">Bitmap.</param>
        public void SetTextureTiles(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                TextureTiles = null;
                return;
            }

            TextureTiles = XSpace.CreateTextureTiles(bitmap);
        }

        /// <summary>
        /// Set texture as single tile.
        /// </summary>
        /// <param name="texture">Base texture.</param>
        public void SetTextureTiles(MD3D.Texture texture)
        {
            if (texture == null)
            {
                TextureTiles = null;
                return;
            }

            TextureTiles = XSpace.CreateTextureTiles(texture);
        }
        
        /// <summary>
        /// When overridden in a derived class, sets the texture tiles object.
        /// </summary>
        /// <param name="value">A texture tiles object.</param>
        [System.ComponentModel.EditorBrowsable(
            System.ComponentModel.EditorBrowsableState.Advanced)]
        public virtual void SetTextureTiles(XTextureTiles value)
        {
            // Stores the tiles and, when a texture is present, builds or updates the vertex
            // buffer. Null tiles or a null texture only set the field.
            lock (SyncRoot)
            {
                textureTiles = value;
                
                if (textureTiles != null &&
                    textureTiles.Texture != null)
                {
                    // The full texture size in pixels, used by PrepareSetFrame to turn tile pixel
                    // rectangles into 0 to 1 texture coordinates.
                    textureSize = XSpaceUtility.GetTextureSize(textureTiles.Texture);

                    // The cast avoids integer division. A 64×32 tile gives aspect 2, so the quad
                    // spans x from -1 to 1 and y from -0.5 to 0.5.
                    float aspect = (float)textureTiles.TileWidth/
                        textureTiles.TileHeight;
                    int length = billboardVertices.Length;
                    XScreen screen = XSpace.DefaultScreen;
                    // The device must be ready before a vertex buffer can be created on it.
                    screen.CheckDevicePrepared();

                    // Clamps the current frame to the new tile count, e.g. frame 5 with 4 tiles
                    // becomes 3.
                    if (frame >= FrameCount)
                        frame = FrameCount - 1;

                    // Aspect and tint are written only when the buffer is created; after that,
                    // only texture coordinates are refreshed, through SetFrame.
                    if (vertexBuffer == null)
                    {
                        vertexBuffer = XSpace.CreateVertexBuffer(screen,
                            typeof(PositionNormalColoredTextured),
                            length, MD3D.VertexFormats.PositionNormal
                            | MD3D.VertexFormats.Diffuse | MD3D.VertexFormats.Texture1,
                            MD3D.Pool.Managed);

                        lock (vertexBuffer)
                        {
                            MDX.GraphicsStream locked;
                            // Locks without reading the old contents, since every vertex comes
                            // from the static template.
                            VertexBufferLockWriteOnly(out locked);

                            // Cloning keeps the shared template unchanged for other sprites.
                            PositionNormalColoredTextured[] vertices =
                                (PositionNormalColoredTextured[])billboardVertices.Clone();

                            try
                            {
                                for (int i = 0; i < length; i++)
                                {
                                    vertices[i].X *= aspect;
                                    vertices[i].SetColor(colorFilter);
                                }

                                // Validates the frame and fills in texture coordinates. If it
                                // throws, the finally block still writes and unlocks the buffer.
                                PrepareSetFrame(vertices, frame);
                            }
                            finally
                            {
                                VertexBufferUnlock(locked, vertices);
                            }
                        }
                    }
                    else
                        SetFrame(frame);
                }
            }
        }
        
        #endregion

        #region TextureTiles

        /// <summary>
        /// Material texture tiles object.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public XTextureTiles TextureTiles
        {
            get
            {
                return textureTiles;
            }
            set
            {
                lock (SyncRoot)
                    SetTextureTiles(value);
            }
        }

        internal XTextureTiles textureTiles;

        #endregion

        #region Vertex buffer and Set / PrepareSet methods

        /// <summary>
        /// SetRectangle method.
        /// </summary>
        /// <param name="value">The value.</param>
        protected void SetRectangle(System.Drawing.RectangleF value)
        {
            // Reads all four vertices, replaces their positions, and writes them back.
            MDX.GraphicsStream locked;
            PositionNormalColoredTextured[] vertices =
                VertexBufferLock(out locked, false);

            try { PrepareSetRectangle(vertices, value); }
            finally { VertexBufferUnlock(locked, vertices); }
        }

        /// <summary>
        /// Moves the quad from centered to anchored at the rectangle's corner, with size scaled by
        /// TextureTilesScale. Rect (0,0,32,16) with scale (0.5,0.5) gives x 0 to 16 and y 0 to 8.
        /// </summary>
        private void PrepareSetRectangle(PositionNormalColoredTextured[] v,
            System.Drawing.RectangleF value)
        {
            v[0].X = v[1].X = value.X;
            v[2].X = v[3].X = value.X + value.Width * TextureTilesScale.Width;
            v[0].Y = v[2].Y = value.Y;
            v[1].Y = v[3].Y = value.Y + value.Height * TextureTilesScale.Height;
        }

        /// <summary>
        /// Locks the whole buffer with no flags. The caller must unlock it through one of the
        /// VertexBufferUnlock overloads.
        /// </summary>
        internal void VertexBufferLockWriteOnly(out MDX.GraphicsStream s)
        {
            s = vertexBuffer.Lock(0, 0, 0);
        }

        /// <summary>
        /// Copies each vertex struct out of the locked stream into a managed array, which leaves
        /// the stream position at the end. Pair it with the two-argument unlock, which rewinds
        /// before writing.
        /// </summary>
        internal unsafe PositionNormalColoredTextured[] VertexBufferLock(
            out MDX.GraphicsStream s, bool readOnly)
        {
            s = vertexBuffer.Lock(0, 0, readOnly ? MD3D.LockFlags.ReadOnly : 0);
            PositionNormalColoredTextured[] data = new
                PositionNormalColoredTextured[billboardVertices.Length];

            for (int i = 0; i < data.Length; i++)
            {
                PositionNormalColoredTextured v;
                GraphicsStreamUtility.ReadInternal(s, &v,
                    GraphicsStreamUtility.PositionNormalColoredTexturedSize);
                data[i] = v;
            }

            return data;
        }

        /// <summary>
        /// Releases the lock without writing anything back.
        /// </summary>
        internal void VertexBufferUnlock(MDX.GraphicsStream s)
        {
            s.Dispose();
            vertexBuffer.Unlock();
        }

        internal unsafe void VertexBufferUnlock(MDX.GraphicsStream s,
            PositionNormalColoredTextured[] v)
        {
            // Rewinding is needed because VertexBufferLock left the position after the last
            // vertex.
            s.Position = 0;

            for (int i = 0; i < v.Length; i++)
            {
                PositionNormalColoredTextured p = v[i];
                GraphicsStreamUtility.Write(s, &p);
            }

            s.Dispose();
            vertexBuffer.Unlock();
        }

        /// <summary>
        /// SetFrame method.
        /// </summary>
        /// <param name="value">Frame.</param>
        protected void SetFrame(int value)
        {
            // Throws when no tiles with a texture have been set, because the buffer is created
            // only then.
            if (vertexBuffer == null)
                throw new System.InvalidOperationException();

            // Render and ColorFilter take the same lock, so a draw never sees the buffer half
            // rewritten.
            lock (vertexBuffer)
            {
                MDX.GraphicsStream locked;
                PositionNormalColoredTextured[] vertices =
                    VertexBufferLock(out locked, false);

                try { PrepareSetFrame(vertices, value); }
                finally { VertexBufferUnlock(locked, vertices); }
            }
        }

        /// <summary>
        /// Validates the index against the tile count, stores it, and maps the tile's pixel
        /// rectangle to texture coordinates. A 256×128 texture with tile (64,0,64,64) gives left
        /// 0.25, right 0.5, top 0 and bottom 0.5.
        /// </summary>
        private void PrepareSetFrame(PositionNormalColoredTextured[] v,
            int value)
        {
            if (value < 0 || textureTiles == null || value >= textureTiles.Count)
                throw new ArgumentOutOfRangeException("value", value,
                    RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture,
                    "XBillboardSprite.FrameIndexError"));

            frame = value;
            System.Drawing.Rectangle rect = textureTiles.GetTileRectangle(frame);

            float left = (float)rect.Left / textureSize.Width;
            float right = (float)rect.Right / textureSize.Width;
            float top = (float)rect.Top / textureSize.Height;
            float bottom = (float)rect.Bottom / textureSize.Height;

            v[0].Tu = v[1].Tu = left;
            v[2].Tu = v[3].Tu = right;
            // Top goes to the upper vertices 1 and 3 (y = +0.5), because texture v grows downward.
            v[1].Tv = v[3].Tv = top;
            v[0].Tv = v[2].Tv = bottom;
        }

        #endregion

        #region Frame

        /// <summary>
        /// Actual frame in the frame list.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int Frame
        {
            get
            {
                return frame;
            }
            set
            {
                lock (SyncRoot)
                {
                    // Reassigning the current frame does nothing. Any other value with no buffer
                    // yet throws InvalidOperationException from SetFrame.
                    if (frame != value)
                        SetFrame(value);
                }
            }
        }
        
        /// <summary>
        /// Set in SetTextureTiles from the texture; frame holds the index into textureTiles.
        /// </summary>
        internal System.Drawing.Size textureSize;
        internal int frame;

        /// <summary>
        /// Number of frames in the frame list.
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int FrameCount
        {
            get
            {
                // Zero while no tiles are assigned.
                lock (SyncRoot)
                    return textureTiles == null ? 0 : textureTiles.Count;
            }
        }
        
        #endregion
        
        #region Material
        
        internal XMaterial material;

        /// <summary>
        /// Sprites' material object.
        /// </summary>
        public override XMaterial Material
        {
            get
            {
                return material;
            }
            set
            {
                lock (SyncRoot)
                    material = value;
            }
        }
        
        /// <summary>
        /// Called by the component model through the Reset/ShouldSerialize naming pattern. The
        /// comparison is by reference to the shared default instance.
        /// </summary>
        private void ResetMaterial()
        {
            material = DefaultMaterial;
        }

        private bool ShouldSerializeMaterial()
        {
            return material != DefaultMaterial;
        }

        #endregion
        
        #region Material color properties

        /// <summary>
        /// The color of the material.
        ///
        /// <para>Same as the ColorFilter property.</para>
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color Color
        {
            get
            {
                // Color is a second name for ColorFilter, so serializing only ColorFilter covers
                // both.
                return ColorFilter;
            }
            set
            {
                ColorFilter = value;
            }
        }

        private void ResetColor()
        {
            ResetColorFilter();
        }

        private bool ShouldSerializeColor()
        {
            return ShouldSerializeColorFilter();
        }

        /// <summary>
        /// Sprites' color filter object.
        /// </summary>
        public System.Drawing.Color ColorFilter
        {
            get
            {
                return colorFilter;
            }
            set
            {
                lock (SyncRoot)
                {
                    // Compares ARGB values, so a named color and an unnamed one with the same
                    // value count as equal and cause no buffer rewrite.
                    if (colorFilter.ToArgb() != value.ToArgb())
                    {
                        colorFilter = value;

                        // With no tiles or no vertex buffer there is nothing to update. The stored
                        // tint is applied later, when the buffer is created.
                        if (textureTiles == null || vertexBuffer == null)
                            return;

                        int length = billboardVertices.Length;
                        lock (vertexBuffer)
                        {
                            MDX.GraphicsStream locked;
                            PositionNormalColoredTextured[] vertices =
                                VertexBufferLock(out locked, false);

                            try
                            {
                                for (int i = 0; i < length; i++)
                                    vertices[i].SetColor(colorFilter);
                            }
                            finally { VertexBufferUnlock(locked, vertices); }
                        }
                    }
                }
            }
        }

        private void ResetColorFilter()
        {
            colorFilter = System.Drawing.Color.White;
        }

        private bool ShouldSerializeColorFilter()
        {
            // The != operator also compares the color's name state, so
            // Color.FromArgb(255,255,255,255) is not equal to Color.White here and gets
            // serialized.
            return colorFilter != System.Drawing.Color.White;
        }

        /// <summary>
        /// Colors alpha channel as float.
        /// </summary>
        [System.ComponentModel.DefaultValue(1.0f)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public float Alpha
        {
            get
            {
                // Maps the byte 0 to 255 onto 0 to 1, e.g. A = 128 gives about 0.502.
                return colorFilter.A / 255.0f;
            }
            set
            {
                lock (SyncRoot)
                {
                    // Math.Round rounds half to even: 0.5 × 255 = 127.5 becomes 128. A value
                    // outside 0 to 1 gives a channel outside 0 to 255, and FromArgb throws
                    // ArgumentException.
                    ColorFilter = System.Drawing.Color.FromArgb(
                        (int)Math.Round(value * 255.0), colorFilter);
                }
            }
        }

        internal override bool cdIsBoundingEmpty
        {
            get
            {
                // The quad has no extent when any scale axis is zero.
                return Scale.X == 0 || Scale.Y == 0 || Scale.Z == 0;
            }
        }

        /// <summary>
        /// Colors red channel as float.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.DefaultValue(1.0f)]
        public float RedFilter
        {
            get
            {
                return colorFilter.R / 255.0f;
            }
            set
            {
                lock (SyncRoot)
                {
                    ColorFilter = System.Drawing.Color.FromArgb(colorFilter.A,
                        (int)Math.Round(value * 255.0), colorFilter.G,
                        colorFilter.B);
                }
            }
        }

        /// <summary>
        /// Colors green channel as float.
        /// </summary>
        [System.ComponentModel.DefaultValue(1.0f)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public float GreenFilter
        {
            get
            {
                return colorFilter.G / 255.0f;
            }
            set
            {
                lock (SyncRoot)
                {
                    ColorFilter = System.Drawing.Color.FromArgb(colorFilter.A,
                        colorFilter.R, (int)Math.Round(value * 255.0),
                        colorFilter.B);
                }
            }
        }

        /// <summary>
        /// Colors blue channel as float.
        /// </summary>
        [System.ComponentModel.DefaultValue(1.0f)]
        [System.ComponentModel.DesignerSerializationVisibility(
            System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public float BlueFilter
        {
            get
            {
                return colorFilter.B / 255.0f;
            }
            set
            {
                lock (SyncRoot)
                {
                    ColorFilter = System.Drawing.Color.FromArgb(colorFilter.A,
                        colorFilter.R, colorFilter.G,
                        (int)Math.Round(value * 255.0));
                }
            }
        }
        
        /// <summary>
        /// Handed to the renderer through IXRenderableTransform.GetDepthBias.
        /// </summary>
        [System.ComponentModel.DefaultValue(0f)]
        public float DepthBias
        {
            get
            {
                return depth;
            }
            set
            {
                lock (SyncRoot)
                    depth = value;
            }
        }

        internal float depth;

        #endregion

        #region Clone

        /// <summary>
        /// Create a deep copy of the sprite.
        /// </summary>
        /// <returns>Cloned sprite.</returns>
        public override XSprite Clone()
        {
            lock (SyncRoot)
            {
                // Clearing vertexBuffer before assigning the tiles makes SetTextureTiles create a
                // new buffer for the clone instead of reusing this one. The tiles object itself is
                // shared.
                XBillboardSprite result = (XBillboardSprite)base.Clone();

                result.vertexBuffer = null;
                result.TextureTiles = TextureTiles;

                return result;
            }
        }
        
        #endregion
        
        #region IXRenderableTransform
        
        float IXRenderableTransform.GetDepthBias()
        {
            return depth;
        }
        
        #endregion

        #region IXRenderableMaterial

        /// <summary>
        /// Holds four vertices. It is created on first use by SetTextureTiles and released in
        /// Dispose.
        /// </summary>
        MD3D.VertexBuffer vertexBuffer;
        
        XMaterial IXRenderableMaterial.GetMaterial()
        {
            return material;
        }

        #endregion

        #region IXFrameAnimation

        /// <summary>
        /// AutoAnimate method (implements IXFrameAnimation).
        /// </summary>
        /// <param name="time">Time.</param>
        /// <param name="timeDiff">Time difference.</param>
        protected override void AutoAnimate(double time, double timeDiff)
        {
            base.AutoAnimate(time, timeDiff);

            if (material != null)
                material.OnAutoAnimate(time, timeDiff);
        }
        
        #endregion
        
        #region IXRenderablePrimitive

        /// <summary>
        /// Draws only when tiles and a texture are set, and locks the vertex buffer and then the
        /// texture.
        /// </summary>
        void IXRenderablePrimitive.Render(XRenderContext context)
        {
            if (textureTiles != null &&
                textureTiles.Texture != null)
            {
                if (vertexBuffer == null)
                    throw new System.InvalidOperationException();

                lock (vertexBuffer)
                {
                    MD3D.Texture texture = textureTiles.Texture;
                    lock (texture)
                    {
                        MD3D.Device d3dDevice = context.Device;
                        XScreen.DeviceStateCache stateCache =
                            context.Screen.DeviceState;

                        // Turns off any vertex shader and sets the vertex format only when it
                        // differs, so no state change is issued when nothing changed.
                        if (d3dDevice.VertexShader != null)
                            d3dDevice.VertexShader = null;
                        if (d3dDevice.VertexFormat != (MD3D.VertexFormats.PositionNormal
                            | MD3D.VertexFormats.Diffuse | MD3D.VertexFormats.Texture1))
                            d3dDevice.VertexFormat = MD3D.VertexFormats.PositionNormal
                                | MD3D.VertexFormats.Diffuse | MD3D.VertexFormats.Texture1;

                        // Layer 0 sets up texture stage 0; the tile texture is then bound through
                        // the state cache.
                        if (material != null)
                            material.Layers[0].SetRenderTexture(context.Screen, 0,
                                context.Caps);
                        stateCache.SetTexture(d3dDevice, 0, texture);
                        d3dDevice.SetStreamSource(0, vertexBuffer, 0);

                        try
                        {
                            // One strip of 4 vertices makes 2 triangles. The counters are
                            // incremented before the draw, so a failed draw is still counted.
                            context.NumberOfRenderedVertices += 4;
                            context.NumberOfRenderedFaces += 2;
                            d3dDevice.DrawPrimitives(MD3D.PrimitiveType.TriangleStrip, 0, 2);
                        }
                        catch (Exception e)
                        {
                            // The failure is reported to the screen and then rethrown to the
                            // caller.
                            context.Screen.ReportDrawPrimitivesFailed(e, 1);
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The render lock is SyncRoot, the same lock the property setters use.
        /// </summary>
        object IXRenderablePrimitive.RenderLock
        {
            get
            {
                return SyncRoot;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be released; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // When disposing is false, the buffer is left alone. base.Dispose runs in finally,
                // so it still runs if releasing the buffer throws.
                if (disposing && vertexBuffer != null)
                {
                    vertexBuffer.Dispose();
                    vertexBuffer = null;
                }
            }
            finally { base.Dispose(disposing); }
        }

        #endregion
    }
}
