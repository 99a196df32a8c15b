// Stands in for Managed DirectX: Direct3D buffers, textures and surfaces, held in plain memory that
// the callers lock, write and read back; nothing is uploaded or drawn.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
	/// <summary>Zero-filled unmanaged memory owned by a resource.</summary>
	internal sealed class ResourceMemory
	{
		IntPtr data;
		int size;

		public ResourceMemory(int size)
		{
			this.size = Math.Max(size, 0);
			data = Marshal.AllocHGlobal(Math.Max(this.size, 1));
			unsafe
			{
				byte* p = (byte*)data;
				for (int i = 0; i < this.size; i++)
					p[i] = 0;
			}
		}

		~ResourceMemory()
		{
			Free();
		}

		/// <summary>The address of the memory.</summary>
		/// <exception cref="ObjectDisposedException">The resource was disposed.</exception>
		public IntPtr Data
		{
			get
			{
				if (data == IntPtr.Zero)
					throw new ObjectDisposedException("resource");
				return data;
			}
		}

		public int Size
		{
			get { return size; }
		}

		public GraphicsStream Lock(int offset, int length, LockFlags flags)
		{
			if (offset < 0 || offset > size)
				throw new ArgumentOutOfRangeException("offset");
			if (length <= 0 || offset + length > size)
				length = size - offset;
			return new GraphicsStream(new IntPtr((long)Data + offset), length, true, (flags & LockFlags.ReadOnly) == 0, this);
		}

		public void Free()
		{
			if (data != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(data);
				data = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>A resource of a device.</summary>
	public abstract class Resource : IDisposable
	{
		bool disposed;

		public bool Disposed
		{
			get { return disposed; }
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				Free();
			}
		}

		internal abstract void Free();
	}

	/// <summary>A resource of vertices, held in memory.</summary>
	public class VertexBuffer : Resource
	{
		internal ResourceMemory memory;
		Type vertexType;
		int stride;
		VertexBufferDescription description;
		Array lockedArray;

		/// <summary>A buffer of <paramref name="numVerts"/> vertices of the struct type <paramref name="typeVertexType"/>.</summary>
		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
			: this(Marshal.SizeOf(typeVertexType), numVerts, usage, vertexFormat, pool)
		{
			vertexType = typeVertexType;
		}

		/// <summary>A buffer of <paramref name="sizeOfBufferInBytes"/> bytes.</summary>
		public VertexBuffer(Device device, int sizeOfBufferInBytes, Usage usage, VertexFormats vertexFormat, Pool pool)
			: this(0, 0, usage, vertexFormat, pool)
		{
			memory = new ResourceMemory(sizeOfBufferInBytes);
			description.Size = sizeOfBufferInBytes;
			stride = VertexInformation.GetFormatSize(vertexFormat);
		}

		internal VertexBuffer(int stride, int numVerts, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			this.stride = stride;
			memory = new ResourceMemory(stride * numVerts);
			description.Size = stride * numVerts;
			description.Usage = usage;
			description.VertexFormat = vertexFormat;
			description.Pool = pool;
		}

		internal int Stride
		{
			get { return stride; }
		}

		public VertexBufferDescription Description
		{
			get { return description; }
		}

		/// <summary>Locks <paramref name="sizeToLock"/> bytes from <paramref name="offsetToLock"/> (0 bytes: to the end).</summary>
		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
		{
			return memory.Lock(offsetToLock, sizeToLock, flags);
		}

		/// <summary>Locks the vertices as an array of <paramref name="typeVertex"/> (the buffer's vertex type).</summary>
		public Array Lock(int offsetToLock, Type typeVertex, LockFlags flags, params int[] ranks)
		{
			if (typeVertex != vertexType)
				throw new ArgumentException(null, "typeVertex");
			return Lock(offsetToLock, flags);
		}

		/// <summary>Locks the vertices from byte <paramref name="offsetToLock"/> as an array of the buffer's vertex type; <see cref="Unlock"/> writes the array back.</summary>
		public Array Lock(int offsetToLock, LockFlags flags)
		{
			if (vertexType == null)
				throw new InvalidOperationException("The buffer was not created with a vertex type.");
			int count = (memory.Size - offsetToLock) / stride;
			Array array = Array.CreateInstance(vertexType, count);
			GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				Copy(new IntPtr((long)memory.Data + offsetToLock), handle.AddrOfPinnedObject(), count * stride);
			}
			finally
			{
				handle.Free();
			}
			if ((flags & LockFlags.ReadOnly) == 0)
			{
				lockedArray = array;
				lockedOffset = offsetToLock;
			}
			return array;
		}

		int lockedOffset;

		public void Unlock()
		{
			if (lockedArray == null)
				return;
			GCHandle handle = GCHandle.Alloc(lockedArray, GCHandleType.Pinned);
			try
			{
				Copy(handle.AddrOfPinnedObject(), new IntPtr((long)memory.Data + lockedOffset), lockedArray.Length * stride);
			}
			finally
			{
				handle.Free();
			}
			lockedArray = null;
		}

		internal static unsafe void Copy(IntPtr source, IntPtr destination, int count)
		{
			byte* s = (byte*)source, d = (byte*)destination;
			for (int i = 0; i < count; i++)
				d[i] = s[i];
		}

		internal override void Free()
		{
			memory.Free();
		}
	}

	/// <summary>What a vertex buffer holds.</summary>
	public struct VertexBufferDescription
	{
		public VertexFormats VertexFormat;
		public Usage Usage;
		public Pool Pool;
		public int Size;
	}

	/// <summary>A resource of 16-bit or 32-bit vertex indices, held in memory.</summary>
	public class IndexBuffer : Resource
	{
		internal ResourceMemory memory;
		IndexBufferDescription description;

		/// <summary>A buffer of <paramref name="numberIndices"/> indices of type <paramref name="typeIndexType"/> (short, ushort, int or uint).</summary>
		public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
			: this(Marshal.SizeOf(typeIndexType) == 4, numberIndices, usage, pool)
		{
			indexType = typeIndexType;
		}

		Type indexType;
		Array lockedArray;
		int lockedOffset;

		internal IndexBuffer(bool sixteenBit32, int numberIndices, Usage usage, Pool pool)
		{
			description.Is16BitIndices = !sixteenBit32;
			description.Size = numberIndices * (sixteenBit32 ? 4 : 2);
			description.Usage = usage;
			description.Pool = pool;
			memory = new ResourceMemory(description.Size);
		}

		public IndexBufferDescription Description
		{
			get { return description; }
		}

		/// <summary>Locks <paramref name="sizeToLock"/> bytes from <paramref name="offsetToLock"/> (0 bytes: to the end).</summary>
		public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
		{
			return memory.Lock(offsetToLock, sizeToLock, flags);
		}

		/// <summary>Locks the indices from byte <paramref name="offsetToLock"/> as an array of the buffer's index type; <see cref="Unlock"/> writes the array back.</summary>
		public Array Lock(int offsetToLock, LockFlags flags)
		{
			if (indexType == null)
				throw new InvalidOperationException("The buffer was not created with an index type.");
			int size = Marshal.SizeOf(indexType);
			Array array = Array.CreateInstance(indexType, (memory.Size - offsetToLock) / size);
			GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				VertexBuffer.Copy(new IntPtr((long)memory.Data + offsetToLock), handle.AddrOfPinnedObject(), array.Length * size);
			}
			finally
			{
				handle.Free();
			}
			if ((flags & LockFlags.ReadOnly) == 0)
			{
				lockedArray = array;
				lockedOffset = offsetToLock;
			}
			return array;
		}

		public void Unlock()
		{
			if (lockedArray == null)
				return;
			GCHandle handle = GCHandle.Alloc(lockedArray, GCHandleType.Pinned);
			try
			{
				VertexBuffer.Copy(handle.AddrOfPinnedObject(), new IntPtr((long)memory.Data + lockedOffset), lockedArray.Length * Marshal.SizeOf(indexType));
			}
			finally
			{
				handle.Free();
			}
			lockedArray = null;
		}

		/// <summary>The index at position <paramref name="i"/>.</summary>
		internal unsafe int this[int i]
		{
			get
			{
				if (description.Is16BitIndices)
					return ((ushort*)memory.Data)[i];
				return ((int*)memory.Data)[i];
			}
			set
			{
				if (description.Is16BitIndices)
					((ushort*)memory.Data)[i] = (ushort)value;
				else
					((int*)memory.Data)[i] = value;
			}
		}

		internal override void Free()
		{
			memory.Free();
		}
	}

	/// <summary>What an index buffer holds.</summary>
	public struct IndexBufferDescription
	{
		public Usage Usage;
		public Pool Pool;
		public int Size;
		public bool Is16BitIndices;
	}

	/// <summary>The size and pixel format of a surface.</summary>
	public struct SurfaceDescription
	{
		public Format Format;
		public int Width;
		public int Height;
	}

	/// <summary>A rectangle of pixels in memory.</summary>
	public class Surface : Resource
	{
		ResourceMemory memory;
		SurfaceDescription description;
		bool owned;

		internal Surface(int width, int height, Format format)
			: this(new ResourceMemory(width * height * PixelSize(format)), width, height, format)
		{
			owned = true;
		}

		internal Surface(ResourceMemory memory, int width, int height, Format format)
		{
			this.memory = memory;
			description.Width = width;
			description.Height = height;
			description.Format = format;
		}

		public SurfaceDescription Description
		{
			get { return description; }
		}

		internal int Pitch
		{
			get { return description.Width * PixelSize(description.Format); }
		}

		public GraphicsStream LockRectangle(Rectangle rect, LockFlags flags, out int pitch)
		{
			pitch = Pitch;
			return memory.Lock(rect.Y * pitch + rect.X * PixelSize(description.Format), 0, flags);
		}

		public GraphicsStream LockRectangle(Rectangle rect, LockFlags flags)
		{
			int pitch;
			return LockRectangle(rect, flags, out pitch);
		}

		public GraphicsStream LockRectangle(LockFlags flags, out int pitch)
		{
			pitch = Pitch;
			return memory.Lock(0, 0, flags);
		}

		public void UnlockRectangle()
		{
		}

		internal ResourceMemory Memory
		{
			get { return memory; }
		}

		/// <summary>Bytes per pixel of a format.</summary>
		internal static int PixelSize(Format format)
		{
			switch (format)
			{
				case Format.A8: case Format.P8: case Format.L8: case Format.A4L4: case Format.R3G3B2:
					return 1;
				case Format.R5G6B5: case Format.X1R5G5B5: case Format.A1R5G5B5: case Format.A4R4G4B4:
				case Format.X4R4G4B4: case Format.A8R3G3B2: case Format.A8P8: case Format.A8L8: case Format.L16:
					return 2;
				case Format.R8G8B8:
					return 3;
				case Format.A16B16G16R16: case Format.A16B16G16R16F:
					return 8;
				case Format.A32B32G32R32F:
					return 16;
				default:
					return 4;
			}
		}

		internal override void Free()
		{
			if (owned)
				memory.Free();
		}
	}

	/// <summary>A texture of any kind.</summary>
	public abstract class BaseTexture : Resource
	{
	}

	/// <summary>A mipmapped 2D texture held in memory.</summary>
	public class Texture : BaseTexture
	{
		Surface[] levels;

		public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
		{
			width = Math.Max(width, 1);
			height = Math.Max(height, 1);
			int count = 1;
			for (int w = width, h = height; (numLevels == 0 || count < numLevels) && (w > 1 || h > 1); count++)
			{
				w = Math.Max(w / 2, 1);
				h = Math.Max(h / 2, 1);
			}
			if ((usage & Usage.AutoGenerateMipMap) != 0)
				count = 1;
			levels = new Surface[count];
			for (int i = 0; i < count; i++)
			{
				levels[i] = new Surface(width, height, format);
				width = Math.Max(width / 2, 1);
				height = Math.Max(height / 2, 1);
			}
		}

		/// <summary>An A8R8G8B8 texture of one level holding the bitmap's pixels.</summary>
		public static Texture FromBitmap(Device device, Bitmap image, Usage usage, Pool pool)
		{
			Texture texture = new Texture(device, image.Width, image.Height, 1, usage, Format.A8R8G8B8, pool);
			BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				Surface level = texture.levels[0];
				for (int y = 0; y < image.Height; y++)
					VertexBuffer.Copy(new IntPtr((long)data.Scan0 + y * data.Stride), new IntPtr((long)level.Memory.Data + y * level.Pitch), image.Width * 4);
			}
			finally
			{
				image.UnlockBits(data);
			}
			return texture;
		}

		public int LevelCount
		{
			get { return levels.Length; }
		}

		public TextureFilter AutoGenerateFilterType { get; set; }

		public SurfaceDescription GetLevelDescription(int level)
		{
			return levels[level].Description;
		}

		/// <summary>The surface of a level; it shares the level's memory.</summary>
		public Surface GetSurfaceLevel(int level)
		{
			Surface s = levels[level];
			return new Surface(s.Memory, s.Description.Width, s.Description.Height, s.Description.Format);
		}

		public GraphicsStream LockRectangle(int level, Rectangle rect, LockFlags flags, out int pitch)
		{
			return levels[level].LockRectangle(rect, flags, out pitch);
		}

		public GraphicsStream LockRectangle(int level, LockFlags flags, out int pitch)
		{
			return levels[level].LockRectangle(flags, out pitch);
		}

		public void UnlockRectangle(int level)
		{
		}

		public void GenerateMipSubLevels()
		{
		}

		internal override void Free()
		{
			foreach (Surface s in levels)
				s.Dispose();
		}
	}

	/// <summary>The size and format of an image file.</summary>
	public struct ImageInformation
	{
		public int Width;
		public int Height;
		public int MipLevels;
		public Format Format;
	}

	/// <summary>The texture a device would make for a request.</summary>
	public struct TextureRequirements
	{
		public int Width;
		public int Height;
		public int NumberMipLevels;
		public Format Format;
	}

	/// <summary>Loads and saves textures through System.Drawing (the image formats it reads and writes).</summary>
	public static class TextureLoader
	{
		public static ImageInformation ImageInformationFromFile(string srcFile)
		{
			using (Bitmap image = new Bitmap(srcFile))
				return Information(image);
		}

		public static ImageInformation ImageInformationFromStream(System.IO.Stream stream)
		{
			using (Bitmap image = new Bitmap(stream))
				return Information(image);
		}

		static ImageInformation Information(Bitmap image)
		{
			ImageInformation info = new ImageInformation();
			info.Width = image.Width;
			info.Height = image.Height;
			info.MipLevels = 1;
			info.Format = Image.IsAlphaPixelFormat(image.PixelFormat) ? Format.A8R8G8B8 : Format.X8R8G8B8;
			return info;
		}

		/// <summary>The stand-in makes every texture in A8R8G8B8 and sees no request here (the parameter is out), so it reports that format with no size limit (0).</summary>
		public static void CheckTextureRequirements(Device device, Usage usage, Pool pool, out TextureRequirements textureRequirements)
		{
			textureRequirements = new TextureRequirements();
			textureRequirements.Format = Format.A8R8G8B8;
		}

		/// <summary>Loads an image as an A8R8G8B8 texture of one level (sizes, filters and colour key are not applied).</summary>
		public static Texture FromFile(Device device, string srcFile, int width, int height, int mipLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			using (Bitmap image = new Bitmap(srcFile))
				return Texture.FromBitmap(device, image, usage, pool);
		}

		/// <summary>Loads an image as an A8R8G8B8 texture of one level (sizes, filters and colour key are not applied).</summary>
		public static Texture FromStream(Device device, System.IO.Stream stream, int width, int height, int mipLevels, Usage usage, Format format, Pool pool, Filter filter, Filter mipFilter, int colorKey)
		{
			using (Bitmap image = new Bitmap(stream))
				return Texture.FromBitmap(device, image, usage, pool);
		}

		/// <summary>Writes the first level of a 32-bit texture as an image file.</summary>
		public static void Save(string destFile, ImageFileFormat destFormat, BaseTexture srcTexture)
		{
			Texture texture = (Texture)srcTexture;
			SurfaceDescription d = texture.GetLevelDescription(0);
			if (Surface.PixelSize(d.Format) != 4)
				throw new NotSupportedException("Only 32-bit textures are saved.");
			using (Bitmap image = new Bitmap(d.Width, d.Height, PixelFormat.Format32bppArgb))
			{
				BitmapData data = image.LockBits(new Rectangle(0, 0, d.Width, d.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				int pitch;
				using (GraphicsStream s = texture.LockRectangle(0, LockFlags.ReadOnly, out pitch))
					for (int y = 0; y < d.Height; y++)
						VertexBuffer.Copy(new IntPtr((long)s.InternalData + y * pitch), new IntPtr((long)data.Scan0 + y * data.Stride), d.Width * 4);
				image.UnlockBits(data);
				ImageFormat format = destFormat == ImageFileFormat.Jpg ? ImageFormat.Jpeg
					: destFormat == ImageFileFormat.Bmp || destFormat == ImageFileFormat.Dib ? ImageFormat.Bmp : ImageFormat.Png;
				image.Save(destFile, format);
			}
		}
	}

	/// <summary>D3DX surface files.</summary>
	public static class SurfaceLoader
	{
		/// <summary>Writes the rectangle <paramref name="sourceRectangle"/> of a 32-bit surface as an image file.</summary>
		public static void Save(string destFile, ImageFileFormat destFormat, Surface sourceSurface, Rectangle sourceRectangle)
		{
			SurfaceDescription d = sourceSurface.Description;
			if (Surface.PixelSize(d.Format) != 4)
				throw new NotSupportedException("Only 32-bit surfaces are saved.");
			Rectangle r = Rectangle.Intersect(sourceRectangle, new Rectangle(0, 0, d.Width, d.Height));
			using (Bitmap image = new Bitmap(Math.Max(r.Width, 1), Math.Max(r.Height, 1), PixelFormat.Format32bppArgb))
			{
				BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
				int pitch;
				using (GraphicsStream s = sourceSurface.LockRectangle(r, LockFlags.ReadOnly, out pitch))
					for (int y = 0; y < r.Height; y++)
						VertexBuffer.Copy(new IntPtr((long)s.InternalData + y * pitch), new IntPtr((long)data.Scan0 + y * data.Stride), r.Width * 4);
				image.UnlockBits(data);
				ImageFormat format = destFormat == ImageFileFormat.Jpg ? ImageFormat.Jpeg
					: destFormat == ImageFileFormat.Bmp || destFormat == ImageFileFormat.Dib ? ImageFormat.Bmp : ImageFormat.Png;
				image.Save(destFile, format);
			}
		}
	}
}
