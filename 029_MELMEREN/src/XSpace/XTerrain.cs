/*
 * Builds and edits a height-field terrain as a Direct3D mesh: a grid of width × length vertices
 * whose Y values come from a grayscale height bitmap, joined as two triangles per grid cell and
 * covered by a colour map plus a detail texture. The static CreateTerrain and CreateRandomTerrain
 * overloads check their arguments and all end in the private constructor, which fills the vertex
 * and index buffers and, when no texture is given, paints one from the 256-entry colour ramp built
 * by the static constructor. Height edits use a counted BeginUpdate/EndUpdate bracket. The
 * outermost BeginUpdate copies vertex positions into lockedVertexs, and setters change that copy
 * and set writed. The matching outermost EndUpdate writes the positions back, recomputes normals
 * and may repaint the colour texture, so every BeginUpdate must be paired with one EndUpdate.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Globalization;
using System.IO;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using FillMode = System.Drawing.Drawing2D.FillMode;

using MELMEREN.XUtility;

#endregion

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Sprite that represent terrain
	/// </summary>
	public sealed class XTerrain : XMeshSprite
	{
		#region Consts

		/// <summary>
		/// The constructor rejects grids where width * length * 2 exceeds this value, and index
		/// data is written as 16-bit ushort values. For example, 100 × 100 gives 20000 and is
		/// accepted, while 128 × 128 gives 32768 and is rejected.
		/// </summary>
		private const int MaxFaces = 32767;

		#endregion

		#region Public consts

		/// <summary>
		/// Default terrain width
		/// </summary>
		public const int DefaultWidth = 100;

		/// <summary>
		/// Default terrain length
		/// </summary>
		public const int DefaultLength = 100;

		/// <summary>
		/// Default terrain max height
		/// </summary>
		public const float DefaultHeight = 200.0f;

		/// <summary>
		/// Default terrain low level
		/// </summary>
		public const byte DefaultTerrainLowLevel = 0;

		/// <summary>
		/// Default terrain high level
		/// </summary>
		public const byte DefaultTerrainHighLevel = 255;

		#endregion

		#region Static fields

		/// <summary>
		/// Lookup table from a 0–255 height level to a colour, filled once by the static
		/// constructor and shared by every instance; entry 0 is forced to black.
		/// </summary>
		private static Color[] defaultTerrainColors;
		/// <summary>
		/// Shared by all terrains as the second material layer; created on first use by
		/// TerrainDetailTexture and created again if it has been disposed.
		/// </summary>
		private static Texture terrainDetailTexture;
		/// <summary>
		/// DecreaseStep and IncreaseStep are the deltas used by the two-argument DecreaseAt and
		/// IncreaseAt; DecreaseAt applies its delta negated through IncreaseAt.
		/// </summary>
		private const float DecreaseStep = 0.5f;
		private const float IncreaseStep = 0.5f;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the detail texture.
		/// </summary>
		/// <value>The terrain detail texture.</value>
		public static Texture TerrainDetailTexture
		{
			get
			{
				// Locking on the type object makes concurrent first callers create only one
				// texture.
				lock (typeof(XTerrain))
				{
					// A texture that is disposed but still referenced is treated like a missing
					// one and replaced.
					if (terrainDetailTexture == null ||
						terrainDetailTexture.Disposed)
					{
						terrainDetailTexture = XSpace.CreateTexture(typeof(XTerrain),
							"RENSANIA.Images.TerrainDetailTexture.png");
					}
					return terrainDetailTexture;
				}
			}
		}

		#endregion

		#region Private static utility methods



		/// <summary>
		/// Every pixel gets standartColor, so all vertices share one level. With Gray (128, 128,
		/// 128) and height 200, the level is 128 and Y = 128 × 200 / 255 − 100 ≈ 0.39. The caller
		/// owns the returned bitmap.
		/// </summary>
		private static Bitmap CreateFlatHieghtMap(int width, int length)
		{
			Bitmap result = new Bitmap(width, length);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.Clear(standartColor);
			}
			return result;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Static field initializers run before the static constructor body, so this value is set
		/// before any terrain is built.
		/// </summary>
		private static Color standartColor = Color.Gray;

		/// <summary>
		/// Paints a 10-stop gradient across a 256 × 1 pixel bitmap and reads the pixels back into
		/// defaultTerrainColors. The method is unsafe because it walks the locked pixel data with a
		/// raw pointer.
		/// </summary>
		static unsafe XTerrain()
		{
			using (Bitmap bmp = new Bitmap(256, 1, PixelFormat.Format24bppRgb))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					// The White and DarkGreen end colours given here are overridden once
					// InterpolationColors is assigned, so only the ten blend stops decide the
					// output.
					LinearGradientBrush B = new LinearGradientBrush(
						new Rectangle(0, 0, 256, 1),
						Color.White,
						Color.DarkGreen, 180.0f);

					ColorBlend cBlend = new ColorBlend(10);
					cBlend.Colors = new Color[10] 
					{
						Color.White,			Color.Gray,          
						Color.Olive,			Color.ForestGreen,
						Color.LimeGreen,		Color.PeachPuff,
						Color.SeaShell,			Color.DarkTurquoise,
						Color.Navy,				Color.Black
					};

					// GDI+ requires the positions to start at 0, end at 1 and match the number of
					// colours; otherwise assigning the blend fails.
					cBlend.Positions = new float[10] 
					{
						0.0f,			0.11f,			0.15f,
						0.32f,			0.43f,			0.50f,
						0.52f,			0.60f,			0.85f,
						1.00f
					};

					B.InterpolationColors = cBlend;

					g.FillRectangle(B, new Rectangle(0, 0, 256, 1));

					B.Dispose();
				}

				// The first pixel is overwritten after the fill, so level 0 maps to black whatever
				// the blend gives there.
				bmp.SetPixel(0, 0, Color.Black);

				BitmapData bData = bmp.LockBits(new Rectangle(0, 0, 256, 1),
					ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				// Finished
				defaultTerrainColors = new Color[256];
				// The bitmap is a single row, so Stride never matters and the pointer simply steps
				// 3 bytes per pixel.
				byte* dst = (byte*)bData.Scan0.ToPointer();
				for (int i = 0; i < 256; i++)
				{
					// Bytes are taken in memory order as R, G, B. The texture writers in this file
					// write color.R, G, B back in the same order, so a table colour makes the
					// round trip into a 24-bit bitmap unchanged.
					defaultTerrainColors[i] = Color.FromArgb(
						dst[0], dst[1], dst[2]);
					dst += 3;
				}

				bmp.UnlockBits(bData);
			}
		}

		#endregion

		#region Private fields

		/// <summary>
		/// World-space spacing between neighbouring vertices on X and Z; it also sets the detail
		/// layer scale. With the value 10, a 100-vertex row spans 99 × 10 = 990 units.
		/// </summary>
		private int terrainScaleFactor = 10;
		/// <summary>
		/// terrainLowLevel and terrainHighLevel bound the ramp indices used when the constructor
		/// paints a generated texture; the defaults use the full 0–255 range.
		/// </summary>
		private int terrainLowLevel = DefaultTerrainLowLevel;
		private int terrainHighLevel = DefaultTerrainHighLevel;
		private int width;
		private int length;
		private float height;
		private bool allowUpdatingTexture = true;
		/// <summary>
		/// Nesting depth of BeginUpdate calls. Only the 0→1 step copies vertices and only the 1→0
		/// step writes them back.
		/// </summary>
		private int updating = 0;
		/// <summary>
		/// Positions copied from the vertex buffer by the outermost BeginUpdate; element 0 is
		/// vertex lockedStart, and lockedLength elements follow.
		/// </summary>
		private Vector3[] lockedVertexs;
		private int lockedStart;
		private int lockedLength;
		/// <summary>
		/// Set by the height setters after they change lockedVertexs; without it, the outermost
		/// EndUpdate discards the copy instead of writing it back.
		/// </summary>
		private bool writed;

		#endregion

		#region Private methods

		/// <summary>
		/// Prepares the terrain for updating from certain range
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <returns>True if start blocking</returns>
		private bool BeginUpdateFromRange(int x, int z)
		{
			// A one-vertex range: start and end are the same point, so the copied length is 1.
			return BeginUpdateFromRange(x, z, x, z);
		}

		/// <summary>
		/// Prepares the terrain for updating from certain range
		/// </summary>
		/// <param name="minX"></param>
		/// <param name="minZ"></param>
		/// <param name="maxX"></param>
		/// <param name="maxZ"></param>
		/// <returns>True if start blocking</returns>
		private bool BeginUpdateFromRange(int minX, int minZ, int maxX, int maxZ)
		{
			// Vertices are stored row by row, so the range runs from the linear index of (minX,
			// minZ) to that of (maxX, maxZ) inclusive and covers whole rows in between. With width
			// 100 and points (3,5) to (4,6), start is 503, end is 604 and length is 102.
			return BeginUpdate(
				GetPosition(minX, minZ),
				GetPosition(maxX, maxZ) - GetPosition(minX, minZ) + 1);
		}

		/// <summary>
		/// Prepares the terrain for updating from certain range
		/// </summary>
		/// <param name="start">Start placement</param>
		/// <param name="length">Length</param>
		/// <returns>True if start blocking</returns>
		private bool BeginUpdate(int start, int length)
		{
			// A length of 0 is allowed and means the whole grid, as BeginUpdate() uses it.
			if (start < 0)
				throw new ArgumentOutOfRangeException("start", start,
					RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			if (length < 0)
				throw new ArgumentOutOfRangeException("length", length,
					RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			// The locks are taken as SyncRoot, then Mesh, then the inner Direct3D mesh, and
			// EndUpdate keeps the same order. Code that takes these locks must keep that order so
			// two threads cannot wait on each other.
			lock (SyncRoot)
			{
				lock (Mesh)
				{
					lock (Mesh.Mesh)
					{
						// Only the outermost call takes a copy. A nested call's start and length
						// are ignored, so nested reads and writes must fall inside the range the
						// outer call copied.
						if (updating == 0)
						{
							lockedStart = start;
							// For example, a 100 × 100 grid with length 0 copies 10000 vertices
							// starting at start.
							lockedLength = (length == 0) ? this.length * width :
								length;
							int[] indexs = new int[lockedLength];
							for (int i = 0; i < lockedLength; i++)
								indexs[i] = i + start;
							lockedVertexs = XSpaceUtility.GetMeshVertices(Mesh.Mesh, indexs);
							writed = false;
							// Returns true only to the call that actually took the copy; nested
							// calls get false.
							updating++;
							return true;
						}
						updating++;
						return false;
					}
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Prepares the terrain for updating
		/// </summary>
		public void BeginUpdate()
		{
			// Start 0 with length 0 copies every vertex, so any point can be read or written until
			// the matching EndUpdate.
			BeginUpdate(0, 0);
		}

		/// <summary>
		/// Replace locked vertex
		/// </summary>
		/// <returns></returns>
		public void EndUpdate()
		{
			// Whether the colour texture is repainted follows the AllowUpdatingTexture property at
			// the time of the call.
			EndUpdate(this.AllowUpdatingTexture);
		}

		/// <summary>
		/// Replace locked vertex
		/// </summary>
		/// <returns></returns>
		public unsafe void EndUpdate(bool allowUpdatingTexture)
		{
			lock (SyncRoot)
			{
				lock (Mesh)
				{
					// A nested EndUpdate only lowers the count. When the count is already 0,
					// nothing happens, so an extra EndUpdate is ignored.
					if (this.updating > 1)
					{
						this.updating--;
					}
					else if (this.updating == 1)
					{
						this.updating--;
						// If nothing was written, the copy is simply dropped and the next
						// outermost BeginUpdate reads fresh data from the buffer.
						if (this.writed)
						{

							lock (Mesh.Mesh)
							{
								VertexBuffer vertexBuffer = Mesh.Mesh.VertexBuffer;
								int size;
								int positionOffset;
								int normalOffset;
								// Obtains the byte size of one vertex and the offset of the
								// position within it, so only the position fields are overwritten.
								XSpaceUtility.GetVertexFormatSizeAndOffsets(Mesh.Mesh.VertexFormat,
									out size, out positionOffset, out normalOffset);
								// Only the byte range of the copied vertices is locked:
								// lockedStart × size bytes in, lockedLength × size bytes long.
								GraphicsStream graphicsStream = vertexBuffer.Lock(
									lockedStart * size, lockedLength * size, 0);
								// Only positions are written back; normals are rebuilt afterwards
								// by ComputeNormals from the new positions.
								graphicsStream.Seek(positionOffset, System.IO.SeekOrigin.Current);
								for (int i = 0; i < lockedLength; i++)
								{
									GraphicsStreamUtility.Write(graphicsStream, lockedVertexs[i]);
									graphicsStream.Seek(size - positionOffset -
										GraphicsStreamUtility.Vector3Size, System.IO.SeekOrigin.Current);
								}
								graphicsStream.Close();
								vertexBuffer.Unlock();
							}
							// Recomputes normals for the whole mesh so lighting follows the
							// changed heights.
							Mesh.ComputeNormals();
							if (allowUpdatingTexture)
							{
								Bitmap bmp = null;
								// Either the current layer-0 texture is drawn scaled to width ×
								// length as the base image, or a new bitmap of that size is used.
								// Each vertex in the copied range then overwrites its own pixel,
								// and pixels of vertices outside the range keep the base image.
								if (lockedStart != 0 &&
									lockedLength == (length * width) &&
									Material.Layers[0].Texture != null)
								{
									bmp = new Bitmap(width, length,
										PixelFormat.Format24bppRgb);
									using (Graphics g = Graphics.FromImage(bmp))
									{
										using (Bitmap b = XSpaceUtility.CreateBitmap(
											Material.Layers[0].Texture))
										{
											g.DrawImage(b, 0, 0, width, length);
										}
									}
								}
								else
								{
									bmp = new Bitmap(width, length,
										PixelFormat.Format24bppRgb);
								}
								using (bmp)
								{
									// The repainted texture has one pixel per vertex: pixel (w, h)
									// gets GetHeightColor of vertex (w, h). lastSrc keeps the row
									// start, because Stride may exceed width × 3.
									BitmapData bData = bmp.LockBits(new Rectangle(0, 0, width, length),
										ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
									byte* dst = (byte*)bData.Scan0.ToPointer();
									byte* lastSrc;
									lastSrc = dst;
									for (int h = 0; h < length; h++)
									{
										dst = lastSrc;
										for (int w = 0; w < width; w++)
										{
											int vertexPosition = GetLockedVertexPosition(w, h);
											// Vertices outside the copied range are skipped, and
											// the pointer still advances 3 bytes to stay on the
											// matching pixel.
											if (vertexPosition >= 0 &&
												vertexPosition < lockedVertexs.Length)
											{
												Color col = GetHeightColor(
													lockedVertexs[vertexPosition].Y);
												*dst++ = col.R;
												*dst++ = col.G;
												*dst++ = col.B;
											}
											else
											{
												dst++;
												dst++;
												dst++;
											}
										}
										lastSrc += bData.Stride;
									}
									bmp.UnlockBits(bData);
									// The new texture replaces layer 0. It is one pixel per
									// vertex, smaller than the blurred, enlarged texture the
									// constructor generates.
									Material.Layers[0].Texture = XSpace.CreateTexture(bmp);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// clone the sprite
		/// </summary>
		/// <returns></returns>
		public override XSprite Clone()
		{
			// The grid dimensions, height and level settings are copied onto the object returned
			// by base.Clone.
			XTerrain result = (XTerrain)base.Clone();
			result.width = this.width;
			result.allowUpdatingTexture = this.allowUpdatingTexture;
			result.height = this.height;
			result.length = this.length;
			result.terrainScaleFactor = this.terrainScaleFactor;
			result.terrainLowLevel = this.terrainLowLevel;
			result.terrainHighLevel = this.terrainHighLevel;
			return result;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets whether allow updating texture.
		/// </summary>
		public bool AllowUpdatingTexture
		{
			get
			{
				// Read by the parameterless EndUpdate to decide whether a write-back also repaints
				// the layer-0 texture.
				return this.allowUpdatingTexture;
			}
			set
			{
				this.allowUpdatingTexture = value;
			}
		}

		/// <summary>
		/// Gets terrain width
		/// </summary>
		public int Width
		{
			get
			{
				// A count of vertices along X, not world units; the world extent is (Width − 1) ×
				// terrainScaleFactor.
				return this.width;
			}
		}

		/// <summary>
		/// Gets terrain length
		/// </summary>
		public int Length
		{
			get
			{
				return this.length;
			}
		}

		/// <summary>
		/// Gets the terrain max height
		/// </summary>
		public float Height
		{
			get
			{
				// Vertical range: height-map levels 0 to 255 give vertex Y values from −Height/2
				// to +Height/2.
				return this.height;
			}
		}

		/// <summary>
		/// Gets position of point
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		private int GetPosition(int x, int z)
		{
			// Only negative coordinates are rejected here; upper bounds are checked by the public
			// callers.
			if (x < 0)
				throw new ArgumentOutOfRangeException("x", x,
					RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			if (z < 0)
				throw new ArgumentOutOfRangeException("z", z,
					RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
			// Row-major index, so (3, 5) on a grid 100 wide gives 503; checked makes overflow
			// throw OverflowException instead of wrapping.
			return checked((this.width * z) + x);
		}

		private int GetLockedVertexPosition(int x, int z)
		{
			// Converts a grid point to an index into lockedVertexs by subtracting the copy's
			// start. The result is negative for points before the copied range, which callers must
			// not index with.
			return checked(
				GetPosition(x, z) - lockedStart);
		}

		/// <summary>
		/// Gets height at point
		/// </summary>
		/// <param name="z"></param>
		/// <returns></returns>
		public float GetHeightAt(int x, int z)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			// The read is wrapped in a one-vertex bracket. Inside an outer update,
			// BeginUpdateFromRange only nests, so the value comes from the outer copy and the
			// index is taken relative to that copy's start.
			lock (SyncRoot)
			{
				BeginUpdateFromRange(x, z);
				// The returned value is the world-space Y, centred on 0, not the 0–255 level of
				// the height map.
				float result = lockedVertexs[GetLockedVertexPosition(x, z)].Y;
				EndUpdate();
				return result;
			}
		}

		/// <summary>
		/// Gets interpolared height at vertex with offset
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		public float GetHeightAt(float x, float z)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			lock (SyncRoot)
			{
				// Whole-number coordinates go straight to the integer overload with no
				// interpolation.
				if ((int)x == x && (int)z == z)
				{
					return GetHeightAt((int)x, (int)z);
				}
				// Get closest
				int minX = checked((int)Math.Floor((double)x));
				int minZ = checked((int)Math.Floor((double)z));
				// On the last column or row, the upper corner clamps onto the lower one, so that
				// axis contributes zero slope.
				int maxX = checked(Math.Min(minX + 1, this.width - 1));
				int maxZ = checked(Math.Min(minZ + 1, this.length - 1));
				// Whichever grid corner, (minX, minZ) or (maxX, maxZ), is nearer by XMath.Distance
				// selects the triangle used. The interpolation then starts from that corner and
				// adds the slope along each axis.
				double lowerDist = XMath.Distance(minX, minZ, x, z);
				double reverseDist = XMath.Distance(maxX, maxZ, x, z);
				double result = 0.0;
				// An outer bracket over the cell's range makes the three nested GetHeightAt calls
				// share a single copy.
				BeginUpdateFromRange(minX, minZ, maxX, maxZ);
				if (reverseDist > lowerDist)
				{
					float height1 = GetHeightAt(minX, minZ);
					float height2 = GetHeightAt(maxX, minZ);
					float height3 = GetHeightAt(minX, maxZ);
					// For x = 2.3 and z = 5.4 with the lower corner chosen, the result is h(2,5) +
					// 0.3 × (h(3,5) − h(2,5)) + 0.4 × (h(2,6) − h(2,5)).
					result = height1 +
						(x - minX) * (height2 - height1) +
						(z - minZ) * (height3 - height1);
				}
				else
				{
					float height1 = GetHeightAt(maxX, maxZ);
					float height2 = GetHeightAt(minX, maxZ);
					float height3 = GetHeightAt(maxX, minZ);
					result = height1 +
						(maxX - x) * (height2 - height1) +
						(maxZ - z) * (height3 - height1);
				}
				EndUpdate();
				return (float)result;
			}
		}

		/// <summary>
		/// Set height
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="newHeight"></param>
		/// <returns></returns>
		public float SetHeightAt(int x, int z, float newHeight)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			lock (SyncRoot)
			{
				// A whole-grid bracket; when it is the outermost one, EndUpdate writes back every
				// vertex and may repaint the texture.
				BeginUpdate();
				lockedVertexs[GetLockedVertexPosition(x, z)].Y = newHeight;
				// Marks the copy as changed so the outermost EndUpdate writes it back; a nested
				// EndUpdate defers that to the outer one.
				writed = true;
				EndUpdate();
				return newHeight;
			}
		}

		/// <summary>
		/// Set height
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="newHeight"></param>
		/// <returns></returns>
		public float SetHeightAt(int x, int z, float newHeight, [DefaultValue(1)] int radius)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (radius <= 0)
				throw new ArgumentOutOfRangeException("radius", radius, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			lock (SyncRoot)
			{
				// Every point of the square gets the same newHeight, so a larger radius leaves a
				// flat plateau rather than a slope.
				BeginUpdate();
				checked
				{
					// Loops over a square of side 2*radius-1. The offset makes the square run from
					// x-radius+1 to x+radius-1, so with radius 1 only the single point (x, z) is
					// written. Points off the grid are skipped.
					for (int rx = 0; rx < radius * 2 - 1; rx++)
					{
						for (int rz = 0; rz < radius * 2 - 1; rz++)
						{
							int rX = x - rx + radius - 1;
							int rZ = z - rz + radius - 1;
							if (rX >= 0 && rX < this.width && rZ >= 0 && rZ < this.length)
							{
								lockedVertexs[GetLockedVertexPosition(rX, rZ)].Y = newHeight;
							}
						}
					}
				}
				// The flag stays set through nested calls until the outermost EndUpdate consumes
				// it.
				writed = true;
				EndUpdate();
				return newHeight;
			}
		}

		/// <summary>
		/// Increase the terrains height by
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		public float IncreaseAt(int x, int z)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			// Raises one point by IncreaseStep (0.5) through the radius-1 overload.
			return IncreaseAt(x, z, IncreaseStep, 1);
		}

		/// <summary>
		/// Decrease the terrains height
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		public float DecreaseAt(int x, int z)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			// Lowers one point by DecreaseStep (0.5) through the radius-1 overload.
			return DecreaseAt(x, z, DecreaseStep, 1);
		}

		/// <summary>
		/// Increase the terrains height by
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public float IncreaseAt(int x, int z, [DefaultValue(IncreaseStep)] float delta)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			try
			{
				// The outer whole-grid bracket makes the nested GetHeightAt and SetHeightAt share
				// one copy, so the write-back and any texture repaint happen once, in the finally
				// block.
				BeginUpdate();
				// With radius 1, only (x, z) changes; the result is its previous height plus
				// delta.
				return SetHeightAt(x, z, GetHeightAt(x, z) + delta, 1);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Increase the terrains height by
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public float IncreaseAt(int x, int z, [DefaultValue(IncreaseStep)] float delta,
			[DefaultValue(1)] int radius)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (radius <= 0)
				throw new ArgumentOutOfRangeException("radius", radius, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			try
			{
				BeginUpdate();
				// Only the centre height is read, and the whole square is set to that value plus
				// delta. For example, a centre of 10, delta 0.5 and radius 2 make a 3 × 3 square
				// all equal to 10.5.
				return SetHeightAt(x, z, GetHeightAt(x, z) + delta, radius);
			}
			finally
			{
				// finally keeps the bracket balanced when SetHeightAt throws.
				EndUpdate();
			}
		}

		/// <summary>
		/// Decrease the terrains height by delta
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public float DecreaseAt(int x, int z, [DefaultValue(DecreaseStep)] float delta)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			// Decreasing is increasing by the negated delta.
			return IncreaseAt(x, z, -delta, 1);
		}

		/// <summary>
		/// Decrease the terrains height by delta
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="delta"></param>
		/// <returns></returns>
		public float DecreaseAt(int x, int z, [DefaultValue(DecreaseStep)] float delta,
			[DefaultValue(1)] int radius)
		{
			if (x < 0 || x >= this.width)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (z < 0 || z >= this.length)
				throw new ArgumentOutOfRangeException("z", z, string.Empty);
			if (radius <= 0)
				throw new ArgumentOutOfRangeException("radius", radius, string.Empty);
			// Decreasing is increasing by the negated delta over the same square.
			return IncreaseAt(x, z, -delta, radius);
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain()
		{
			// Uses the defaults: 100 × 100 vertices and a height of 200.
			return CreateRandomTerrain(DefaultWidth, DefaultLength, DefaultHeight);
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length)
		{
			return CreateRandomTerrain(width, length, DefaultHeight);
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, int mountain)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			// The generated height map is disposed once CreateTerrain returns; the constructor
			// reads all its pixels before that.
			using (Bitmap bmp = CreateRandomHeightMap(width, length, mountain))
			{
				return CreateTerrain(width, length, height, bmp);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			// mountain 0 gives the default blob count, size and brightness in
			// CreateRandomHeightMap.
			using (Bitmap bmp = CreateRandomHeightMap(width, length, 0))
			{
				return CreateTerrain(width, length, height, bmp);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length, Bitmap texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			using (Bitmap bmp = CreateRandomHeightMap(width, length, 0))
			{
				// Uses DefaultHeight; the bitmap texture is turned into a Direct3D texture by the
				// matching CreateTerrain overload.
				return CreateTerrain(width, length, DefaultHeight, bmp, texture);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length, Texture texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			using (Bitmap bmp = CreateRandomHeightMap(width, length, 0))
			{
				return CreateTerrain(width, length, DefaultHeight, bmp, texture);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, int mountain, Bitmap texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			using (Bitmap bmp = CreateRandomHeightMap(width, length, mountain))
			{
				return CreateTerrain(width, length, height, bmp, texture);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, int mountain, Texture texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			using (Bitmap bmp = CreateRandomHeightMap(width, length, mountain))
			{
				return CreateTerrain(width, length, height, bmp, texture);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, Bitmap texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			using (Bitmap bmp = CreateRandomHeightMap(width, length, 0))
			{
				return CreateTerrain(width, length, height, bmp, texture);
			}
		}

		/// <summary>
		/// Create random terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateRandomTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, Texture texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			using (Bitmap bmp = CreateRandomHeightMap(width, length, 0))
			{
				return CreateTerrain(width, length, height, bmp, texture);
			}
		}

		/// <summary>
		/// Create flat terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain()
		{
			// The map is 100 × 100, the same as DefaultWidth and DefaultLength, so the constructor
			// uses it without resizing.
			Bitmap map = CreateFlatHieghtMap(100, 100);
			return CreateTerrain(DefaultWidth, DefaultLength, DefaultHeight, map);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain(Bitmap heightMap)
		{
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			// The bitmap's width becomes the vertex count along X and its height the count along
			// Z; a null texture makes the constructor paint one from the heights.
			return CreateTerrain(heightMap.Width, heightMap.Height, DefaultHeight, heightMap, (Texture)null);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain(Bitmap heightMap, Bitmap texture)
		{
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			// A bitmap texture is converted with XSpace.CreateTexture, and null stays null so a
			// texture is generated instead.
			return CreateTerrain(heightMap.Width, heightMap.Height, DefaultHeight, heightMap,
				texture != null ? XSpace.CreateTexture(texture) : null);
		}

		/// <summary>
		/// Create flat terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			// A flat gray map at the requested size, so no resize happens in the constructor.
			Bitmap map = CreateFlatHieghtMap(width, length);
			return CreateTerrain(width, length, DefaultHeight, map);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			Bitmap heightMap)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			return CreateTerrain(width, length, DefaultHeight, heightMap, (Texture)null);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			Bitmap heightMap,
			Bitmap texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			return CreateTerrain(width, length, DefaultHeight, heightMap,
				(texture != null) ? XSpace.CreateTexture(texture) : null);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			Bitmap heightMap,
			Texture texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			return CreateTerrain(width, length, DefaultHeight, heightMap, texture);
		}

		/// <summary>
		/// Create flat terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			Bitmap map = CreateFlatHieghtMap(width, length);
			return CreateTerrain(width, length, height, map);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height,
			Bitmap heightMap)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			return CreateTerrain(width, length, height, heightMap, (Texture)null);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, Bitmap heightMap,
			Bitmap texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			return CreateTerrain(width, length, height, heightMap,
				(texture != null) ? XSpace.CreateTexture(texture) : null);
		}

		/// <summary>
		/// Create terrain
		/// </summary>
		/// <returns></returns>
		public static XTerrain CreateTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, Bitmap heightMap,
			Texture texture)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			if (height <= 0)
				throw new ArgumentOutOfRangeException("height", height, string.Empty);
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			// Every public creation overload ends here after its own argument checks.
			return new XTerrain(width, length, height, heightMap, texture);
		}

		private unsafe XTerrain([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length,
			[DefaultValue(DefaultHeight)] float height, Bitmap heightMap,
			Texture texture)
		{
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			// checked makes very large sizes throw OverflowException before the MaxFaces
			// comparison.
			if (checked(width * length * 2) > MaxFaces)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			this.width = width;
			this.length = length;
			this.height = height;
			// A height map of another size is resized into a temporary copy, which the finally
			// block disposes. The caller's bitmap is never disposed here.
			bool heightMapCreated = heightMap.Width != width ||
				heightMap.Height != length;
			Bitmap realHeightMap = heightMap;
			if (heightMapCreated)
				realHeightMap = XImageUtility.ResizeImage(heightMap, width, length, true);
			try
			{
				XScreen screen = XSpace.DefaultScreen;
				// Ensures the shared screen's device is ready before buffers are created on it.
				screen.CheckDevicePrepared();
				// Allocates (width − 1) × (length − 1) × 2 faces and width × length vertices; for
				// 100 × 100 that is 19602 faces and 10000 vertices.
				Mesh mesh = new Mesh((width - 1) * (length - 1) * 2,
					width * length, screen.MeshCreationFlags,
					PositionNormal2Textured.Format, screen.Device);
				VertexBuffer buffer = mesh.VertexBuffer;
				// Locking with size 0 maps the whole buffer. Vertices are written in the
				// generator's row-major order, which matches GetPosition.
				GraphicsStream graphicsStream = buffer.Lock(0, 0, 0);
				// texture is passed by reference: when it is null, the generator paints a colour
				// map and stores the new texture in it.
				foreach (PositionNormal2Textured p in
					GeneratePositionNormalTexturedWithHeight(width, length,
					realHeightMap, height, ref texture))
				{
					PositionNormal2Textured vertex = p;
					GraphicsStreamUtility.Write(graphicsStream, &vertex);
				}
				buffer.Unlock();
				// Fill in the index data
				GraphicsStream stm = mesh.LockIndexBuffer(LockFlags.NoSystemLock);
				try
				{
					// Each grid cell becomes two triangles sharing the diagonal between (j+1, row
					// i) and (j, row i+1). On a grid 100 wide, cell (0, 0) yields 100, 0, 1 and
					// 100, 1, 101.
					for (int i = 0; i < this.length - 1; i++)
					{
						int rowStart = (i * this.width);
						int rowUpStart = ((i + 1) * this.width);
						for (int j = 0; j < this.width - 1; j++)
						{
							GraphicsStreamUtility.Write(stm, (ushort)(rowUpStart + j));
							GraphicsStreamUtility.Write(stm, (ushort)(rowStart + j));
							GraphicsStreamUtility.Write(stm, (ushort)(rowStart + j + 1));
							GraphicsStreamUtility.Write(stm, (ushort)(rowUpStart + j));
							GraphicsStreamUtility.Write(stm, (ushort)(rowStart + j + 1));
							GraphicsStreamUtility.Write(stm, (ushort)(rowUpStart + j + 1));
						} // for (int j = 0 ; j < width - 1 ; j++)
					} // for (int i = 0 ; i < length - 1 ; i++)
				}
				finally
				{
					// Unlocks the index buffer even when a write fails.
					mesh.UnlockIndexBuffer();
				}
				// Replaces the placeholder normals written by the generator with normals computed
				// from the triangles.
				mesh.ComputeNormals();
				Mesh = new XMaterialMesh(mesh, CreateMaterial(texture), 1);
				// Culling is off, so the surface is drawn from above and below whatever the
				// triangle winding.
				Mesh.Material.CullMode = XMaterialCullMode.None;
				Mesh.Material.Layers[0].Addressing = TextureAddress.Mirror;
			}
			finally
			{
				if (heightMapCreated)
				{
					realHeightMap.Dispose();
					realHeightMap = null;
				}
			}
		}

		/// <summary>
		/// Layer 0 passes the colour map through unchanged (SelectArg1). Layer 1 combines the
		/// detail texture with it using AddSigned, which in Direct3D adds both colours and
		/// subtracts 0.5, so mid-gray detail leaves the colour as it is.
		/// </summary>
		private XMaterial CreateMaterial(Texture texture)
		{
			XMaterial result = new XMaterial();
			result.AddLayer(new XTextureLayer(texture));
			result.AddLayer(new XTextureLayer(TerrainDetailTexture));
			XTextureLayerOperation operation = new XTextureLayerOperation();
			operation.ColorArgument1 = TextureArgument.TextureColor;
			operation.ColorOperation = TextureOperation.SelectArg1;
			XTextureLayerOperation operation2 = new XTextureLayerOperation();
			operation2.ColorArgument1 = TextureArgument.Current;
			operation2.ColorArgument2 = TextureArgument.TextureColor;
			operation2.ColorOperation = TextureOperation.AddSigned;
			result.TextureFiltering = XTextureFiltering.Linear;
			result.Layers[0].Operation = operation;
			result.Layers[0].Addressing = TextureAddress.Mirror;
			result.Layers[1].Operation = operation2;
			// With terrainScaleFactor 10, the detail coordinates are scaled by 1/40.
			result.Layers[1].Scale = new Vector2(
				1.0f / (4 * terrainScaleFactor),
				1.0f / (4 * terrainScaleFactor));
			return result;
		}

		/// <summary>
		/// Create random Bitmap that can be used as terrains height.
		/// </summary>
		public static Bitmap CreateRandomHeightMap()
		{
			// Uses the default 100 × 100 size with mountain 0.
			return CreateRandomHeightMap(DefaultWidth, DefaultLength, 0);
		}

		/// <summary>
		/// Create random Bitmap that can be used as terrains height.
		/// </summary>
		public static Bitmap CreateRandomHeightMap([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length)
		{
			return CreateRandomHeightMap(width, length, 0);
		}

		/// <summary>
		/// Create random Bitmap that can be used as terrains height.
		/// </summary>
		public static Bitmap CreateRandomHeightMap([DefaultValue(DefaultWidth)] int width,
			[DefaultValue(DefaultLength)] int length, int mountain)
		{
			// Draws soft blobs onto a black 256 × 256 bitmap; overlapping blobs add brightness,
			// and brighter pixels become higher ground. mountain raises the blob count (500 +
			// mountain / 4), lowers the largest blob size (128 − mountain / 80, at least 40) and
			// raises the brightness bound (50 + mountain / 60). For mountain 4000 that gives 1500
			// blobs, a maximum size of 78 and a bound of 116.
			if (width < 2)
				throw new ArgumentOutOfRangeException("width", width, string.Empty);
			if (length < 2)
				throw new ArgumentOutOfRangeException("length", length, string.Empty);
			Bitmap bmp = new Bitmap(256, 256);
			GraphicsPath gp = new GraphicsPath(FillMode.Alternate);
			PathGradientBrush pgb;

			// Blob edges fade to fully transparent black, so each blob blends softly into what is
			// already drawn under SourceOver.
			Color[] surround = new Color[] { Color.FromArgb(0, Color.Black) };

			int diametrc = 5;
			int maxSize = 128 - mountain / 80;
			if (maxSize < 40) maxSize = 40;
			int coeff = 50 + mountain / 60;
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.Black);
				g.CompositingMode = CompositingMode.SourceOver;
				// A new unseeded Random is created per call, so results differ from run to run.
				Random rnd = new Random();

				int calls = 500 + mountain / 4;
				for (int i = 0; i < calls; i++)
				{
					// minSqr ranges from 5 to maxSize − 1 and is the blob's diameter. Its top-left
					// corner falls between −minSqr and minSqr + 127 on each axis, so blobs may
					// extend past the 256-pixel edges.
					int minSqr = rnd.Next(maxSize - diametrc) + diametrc;
					int size = (minSqr * 2) + 128;
					gp.Reset();
					gp.AddEllipse((int)(rnd.NextDouble() * size) - minSqr, (int)(rnd.NextDouble() * size) - minSqr, minSqr, minSqr);

					using (pgb = new PathGradientBrush(gp))
					{
						pgb.SurroundColors = surround;
						// With integer division, coeff − minSqr × (coeff / minSqr) equals coeff
						// mod minSqr. For coeff 50 and minSqr 20 that is 10, so the centre alpha
						// is below 10; for minSqr above 50 it is the full 50.
						pgb.CenterColor = Color.FromArgb(
							(int)(rnd.NextDouble() * (coeff - (minSqr * (coeff / minSqr)))), Color.White);
						g.FillPath(pgb, gp);
					}
				}
				g.Flush();
			}
			// A 256 × 256 request returns the drawing itself; any other size returns a resized
			// copy and disposes the drawing. The caller owns the result.
			if (width == bmp.Width && length == bmp.Height)
				return bmp;
			Bitmap result = XImageUtility.ResizeImage(bmp, width, length);
			bmp.Dispose();
			return result;
		}

		/// <summary>
		/// Generate position and normal data for a flat strip with heightMap.
		/// </summary>
		/// <param name="verticesAlongWidth">Vertices along the strip's width
		///   (at least two).</param>
		/// <param name="verticesAlongLength">Vertices along the strip's length
		///   (at least two).</param>
		/// <param name="maxHeight">Maximum height of the heightSource values.</param>
		/// <returns>Position and normal data for a strip.</returns>
		private PositionNormal2Textured[] GeneratePositionNormalTexturedWithHeight(
			int verticesAlongWidth, int verticesAlongLength, Bitmap heightMap,
			float maxHeight, ref Texture texture)
		{
			if (verticesAlongLength < 2)
				throw new ArgumentOutOfRangeException("verticesAlongLength",
					verticesAlongLength, "Can't create a strip with the specified dimensions.");
			if (verticesAlongWidth < 2)
				throw new ArgumentOutOfRangeException("verticesAlongWidth",
					verticesAlongWidth, "Can't create a strip with the specified dimensions.");
			if (heightMap == null)
				throw new ArgumentNullException("heightMap");
			// Surface of textured strip.
			// Texture coordinates: u is left to right across strip, v is top to
			// bottom.  Texture coordinates given in strip of quads.
			BitmapData heightSrc = heightMap.LockBits(new Rectangle(0, 0,
				verticesAlongWidth, verticesAlongLength), ImageLockMode.ReadOnly,
				PixelFormat.Format24bppRgb);
			BitmapData textureDst = null;
			Bitmap newTexDat = null;
			int textureWidth = 0;
			int textureHeight = 0;
			if (texture == null)
			{
				// Each vertex gets a 3-pixel step, and the last row and column add one pixel, so
				// 100 vertices give 3 × 100 − 2 = 298 pixels.
				textureWidth = (verticesAlongWidth - 1) * 2 + verticesAlongWidth;
				textureHeight = (verticesAlongLength - 1) * 2 + verticesAlongLength;
				newTexDat = new Bitmap(textureWidth, textureHeight,
					PixelFormat.Format24bppRgb);
				textureDst = newTexDat.LockBits(new Rectangle(0, 0,
					textureWidth, textureHeight), ImageLockMode.WriteOnly,
					PixelFormat.Format24bppRgb);
			}
			else
			{
				SurfaceDescription description = texture.GetLevelDescription(0);
				textureWidth = description.Width;
				textureHeight = texture.GetLevelDescription(0).Height;
			}
			// Build vertices for vertex buffer.
			PositionNormal2Textured[] vertices =
				new PositionNormal2Textured[verticesAlongWidth *
				verticesAlongLength];
			try
			{
				unsafe
				{
					// Generate the final vertices for the surface. This is just the
					// height map scaled and translated appropriately. The normal is
					// just straight up - so most lighting won't work on the surface :(
					byte* src = (byte*)heightSrc.Scan0.ToPointer();
					byte* lastSrc = (byte*)heightSrc.Scan0.ToPointer();
					// Centres the grid on the origin: with 100 vertices and scale factor 10, X
					// runs from −495 to 495.
					float rowOriginX = (verticesAlongWidth - 1.0f) / 2.0f;
					float rowOriginZ = (verticesAlongLength - 1.0f) / 2.0f;
					// Y = level × maxHeight / 255 − maxHeight / 2; with maxHeight 200, level 0
					// gives −100 and level 255 gives +100.
					float originHeight = (float)maxHeight / 2.0f;
					float windowHeight = (float)maxHeight / 255.0f;
					for (int i = 0; i < verticesAlongLength; i++)
					{
						for (int j = 0; j < verticesAlongWidth; j++)
						{
							// get vertex centered at 0,0
							PositionNormal2Textured v = new PositionNormal2Textured();
							v.X = (j - rowOriginX) * terrainScaleFactor;
							// Averages the three channel bytes into one level, so the channel
							// order does not matter and a coloured map still gives a single
							// height.
							float height = (float)((*src++) + (*src++) + (*src++)) / 3;
							float absH = height * windowHeight;
							v.Y = absH - originHeight;
							v.Z = (i - rowOriginZ) * terrainScaleFactor;
							v.Nx = 0;
							v.Ny = -1;
							v.Nz = 0;
							// Both texture coordinate sets run from 0 to 1 across the grid: u
							// follows the column and v the row.
							v.Tu2 = v.Tu1 = j / (float)(verticesAlongWidth - 1);
							v.Tv2 = v.Tv1 = i / (float)(verticesAlongLength - 1);

							vertices[i * verticesAlongWidth + j] = v;
						} // for (j...)
						// lastSrc advances by Stride and src restarts from it, because a padded
						// row can be longer than 3 × width bytes.
						src += heightSrc.Stride;
						lastSrc += heightSrc.Stride;
						src = lastSrc;
					} // for (i...)
					if (newTexDat != null)
					{
						byte* dst = (byte*)textureDst.Scan0.ToPointer();
						byte* lastDst = (byte*)textureDst.Scan0.ToPointer();
						src = (byte*)heightSrc.Scan0.ToPointer();
						lastSrc = (byte*)heightSrc.Scan0.ToPointer();
						for (int i = 0; i < verticesAlongLength; i++)
						{
							for (int j = 0; j < verticesAlongWidth; j++)
							{
								float height = (float)((*src++) + (*src++) + (*src++)) / 3;
								// Scales the level into the range from terrainLowLevel to
								// terrainHighLevel; with the defaults, level 128 gives index 128.
								Color color = defaultTerrainColors[
									(byte)((height / 255.0f) * (terrainHighLevel -
									terrainLowLevel)) +
									terrainLowLevel];
								// Each vertex owns a block starting at pixel (3j, 3i), which gets
								// its full colour. The pixels toward the next vertex on an axis
								// get 75% and then 25% of it, and that neighbour adds the mirrored
								// 25% and 75%. Pixel 3j+1 thus ends as 0.75 A + 0.25 B and pixel
								// 3j+2 as 0.25 A + 0.75 B.
								byte r = color.R;
								byte g = color.G;
								byte b = color.B;
								// color
								*dst++ = r;
								*dst++ = g;
								*dst++ = b;
								// position
								byte r75 = (byte)(color.R * 0.75);
								byte g75 = (byte)(color.G * 0.75);
								byte b75 = (byte)(color.B * 0.75);
								byte r60 = (byte)(color.R * 0.6);
								byte g60 = (byte)(color.G * 0.6);
								byte b60 = (byte)(color.B * 0.6);
								byte r25 = (byte)(color.R * 0.25);
								byte g25 = (byte)(color.G * 0.25);
								byte b25 = (byte)(color.B * 0.25);
								// Diagonal weights are close to products of the axis weights: 0.75
								// × 0.75 ≈ 0.56 for 0.6, 0.75 × 0.25 ≈ 0.19 for 0.17, and 0.25 ×
								// 0.25 ≈ 0.06 for 0.06.
								byte r17 = (byte)(color.R * 0.17);
								byte g17 = (byte)(color.G * 0.17);
								byte b17 = (byte)(color.B * 0.17);
								byte r6 = (byte)(color.R * 0.06);
								byte g6 = (byte)(color.G * 0.06);
								byte b6 = (byte)(color.B * 0.06);
								// Every branch below starts and ends with dst on pixel (3j+1, 3i),
								// just after the vertex's own pixel, because each branch's
								// relative offsets rely on that position.
								if (j > 0 && i > 0)
								{
									// Steps back two rows and three pixels to (3j−2, 3i−2) to add
									// this vertex's diagonal share into the block of the
									// upper-left vertex.
									dst -= (2 * textureDst.Stride) + 9;
									*dst++ += r6;
									*dst++ += g6;
									*dst++ += b6;
									*dst++ += r17;
									*dst++ += g17;
									*dst++ += b17;
									dst += textureDst.Stride - 6;
									*dst++ += r17;
									*dst++ += g17;
									*dst++ += b17;
									*dst++ += r60;
									*dst++ += g60;
									*dst++ += b60;
									dst += textureDst.Stride + 3;
								}
								if (j < verticesAlongWidth && i > 0)
								{
									// Moves to (3j, 3i−2) to add this vertex's share into the
									// block of the vertex above; on the last column, the pixels to
									// the right are skipped.
									dst -= (2 * textureDst.Stride) + 3;
									*dst++ += r25;
									*dst++ += g25;
									*dst++ += b25;
									if (j + 1 < verticesAlongWidth)
									{
										*dst++ += r17;
										*dst++ += g17;
										*dst++ += b17;
										*dst++ += r6;
										*dst++ += g6;
										*dst++ += b6;
										dst += textureDst.Stride - 9;
									}
									else
									{
										dst += textureDst.Stride - 3;
									}
									*dst++ += r75;
									*dst++ += g75;
									*dst++ += b75;
									if (j + 1 < verticesAlongWidth)
									{
										*dst++ += r60;
										*dst++ += g60;
										*dst++ += b60;
										*dst++ += r17;
										*dst++ += g17;
										*dst++ += b17;
										dst += textureDst.Stride - 6;
									}
									else
									{
										dst += textureDst.Stride;
									}
								}
								if (j > 0 && i < verticesAlongLength)
								{
									// Moves back to (3j−2, 3i) to add this vertex's share into the
									// block of the left vertex, including its lower rows when this
									// is not the last row.
									dst -= 9;
									*dst++ += r25;
									*dst++ += g25;
									*dst++ += b25;
									*dst++ += r75;
									*dst++ += g75;
									*dst++ += b75;
									if (i + 1 < verticesAlongLength)
									{
										dst += textureDst.Stride - 6;
										*dst++ += r17;
										*dst++ += g17;
										*dst++ += b17;
										*dst++ += r60;
										*dst++ += g60;
										*dst++ += b60;
										dst += textureDst.Stride - 6;
										*dst++ += r6;
										*dst++ += g6;
										*dst++ += b6;
										*dst++ += r17;
										*dst++ += g17;
										*dst++ += b17;
										dst -= 2 * textureDst.Stride;
									}
									dst += 3;
								}
								// The vertex's own block is assigned with =, not added. Row-major
								// order writes it before the vertices to the right and below add
								// their shares into it with +=.
								if (j + 1 < verticesAlongWidth && i + 1 < verticesAlongLength)
								{
									*dst++ = r75;
									*dst++ = g75;
									*dst++ = b75;
									*dst++ = r25;
									*dst++ = g25;
									*dst++ = b25;
									dst += textureDst.Stride - 9;
									*dst++ = r75;
									*dst++ = g75;
									*dst++ = b75;
									*dst++ = r60;
									*dst++ = g60;
									*dst++ = b60;
									*dst++ = r17;
									*dst++ = g17;
									*dst++ = b17;
									dst += textureDst.Stride - 9;
									*dst++ = r25;
									*dst++ = g25;
									*dst++ = b25;
									*dst++ = r17;
									*dst++ = g17;
									*dst++ = b17;
									*dst++ = r6;
									*dst++ = g6;
									*dst++ = b6;
									dst -= 2 * textureDst.Stride;
								}
								else
								{
									// On the last row or column, the block is only one pixel high
									// or wide, so only the pixels along the remaining axis are
									// written.
									if (j + 1 < verticesAlongWidth)
									{
										*dst++ = r75;
										*dst++ = g75;
										*dst++ = b75;
										*dst++ = r25;
										*dst++ = g25;
										*dst++ = b25;
									}
									if (i + 1 < verticesAlongLength)
									{
										dst += textureDst.Stride - 3;
										*dst++ = r75;
										*dst++ = g75;
										*dst++ = b75;
										dst += textureDst.Stride - 3;
										*dst++ = r25;
										*dst++ = g25;
										*dst++ = b25;
										dst -= 2 * textureDst.Stride;
									}
								}
							}
							// The next vertex row starts three pixel rows lower, measured from the
							// start of the previous row.
							dst = lastDst + (textureDst.Stride * 3);
							lastDst = dst;
							src += heightSrc.Stride;
							lastSrc += heightSrc.Stride;
							src = lastSrc;
						} // for (i...)
					}
				} // unsafe
				heightMap.UnlockBits(heightSrc);
				heightSrc = null;
			}
			finally
			{
				// The generated bitmap is unlocked, blurred with XImageUtility.GaussianBlur at 4
				// and doubled in size, so 298 × 298 becomes 596 × 596. It then becomes the texture
				// handed back through the ref parameter.
				if (newTexDat != null)
				{
					newTexDat.UnlockBits(textureDst);
					// using captures the bitmap current on entry, so each earlier bitmap is
					// disposed while newTexDat already holds its replacement.
					using (newTexDat)
					{
						newTexDat = XImageUtility.GaussianBlur(newTexDat, 4);
					}
					using (newTexDat)
					{
						newTexDat = XImageUtility.ResizeImage(newTexDat,
							newTexDat.Width * 2, newTexDat.Height * 2);
					}
					texture = XSpace.CreateTexture(newTexDat);
					newTexDat.Dispose();
				}
			}
			return vertices;
		}

		private Color GetHeightColor(float y)
		{
			// Converts a world-space Y back to a 0–255 level and clamps it; with height 200, Y 0
			// gives 127 and Y 100 gives 255. Unlike the constructor's painting, terrainLowLevel
			// and terrainHighLevel are not applied here.
			int index = (int)(((y + height / 2.0f) / height) * 255.0f);
			if (index < 0) index = 0;
			if (index >= defaultTerrainColors.Length)
				index = defaultTerrainColors.Length - 1;
			return defaultTerrainColors[index];
		}

		#endregion
	}
}
