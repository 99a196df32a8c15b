using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// ImageListManager allow 
	/// efficient adding images from different image lists,
	/// efficient adding image strips,
	/// efficient adding images maintaining some additional names,
	/// efficient retreiving images maintaining some additional names,
	/// image size auto adjusting
	/// Use <see cref="ImageList"/> property to get a final <see cref="ImageList"/> object.
	/// </summary>
	public class ImageListManager : DisposableObject, IImageListProvider, INameToIndexTranslator
	{
		/// <summary>
		/// Every image held by the list is this size. Other sizes are either rescaled or rejected.
		/// </summary>
		private static readonly Size ImageSize = new Size(16, 16);

		private readonly ImageList imageList;
		private readonly Hashtable names;
		private Hashtable bitmaps;

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageListManager"/> class.
		/// </summary>
		public ImageListManager()
		{
			imageList = new ImageList();
			imageList.ImageSize = ImageSize;
			// 24-bit depth is set in the constructor, before any image is added.
			imageList.ColorDepth = ColorDepth.Depth24Bit;
			names = new Hashtable();
		}

		/// <summary>
		/// Releases unmanaged and optionally managed resources
		/// </summary>
		/// <param name="disposing"><B>true</B> to release both managed and unmanaged resources; 
		/// <B>false</B> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				imageList.Dispose();
				names.Clear();
			}

			base.Dispose (disposing);
		}

		/// <summary>
		/// Append image to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		/// <param name="imageList">Source image list.</param>
		/// <param name="imageIndex">Icon index.</param>
		public void AddImage(string iconName, ImageList imageList, int imageIndex)
		{
			AddImage(iconName, imageList, imageIndex, true);
		}

		/// <summary>
		/// Append image to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		/// <param name="imageList">Source image list.</param>
		/// <param name="imageIndex">Icon index.</param>
		/// <param name="resize">Is image sould be resized if nessesary?</param>
		public void AddImage(string iconName, ImageList imageList, int imageIndex, bool resize)
		{
			if (imageList == null)
			{
				throw new System.ArgumentNullException("imageList");
			}
			// A size mismatch is only an error when resize is false; otherwise InternalAddImage
			// rescales the image.
			if (imageList.ImageSize.Width != ImageSize.Width || imageList.ImageSize.Height != ImageSize.Height)
			{
				if (!resize)
				{
					throw new ArgumentException("Image have to have size equals to " + ImageSize.ToString());
				}
			}

			InternalAddImage(iconName, imageList, imageIndex);
		}

		/// <summary>
		/// Append image to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		/// <param name="bitmap">Image.</param>
		private void InternalAddImage(string iconName, Image bitmap)
		{
			// An empty name is rejected as well as null, although both raise
			// ArgumentNullException.
			if (iconName == null || iconName.Length == 0)
			{
				throw new System.ArgumentNullException("iconName");
			}

			lock(this)
			{
				// The image is drawn stretched onto a 16x16 bitmap. For example, a 32x32 image is
				// halved; a 16x24 image loses its aspect ratio.
				if (bitmap.Width != ImageSize.Width || bitmap.Height != ImageSize.Height)
				{
					Bitmap smallerBitmap = new Bitmap(ImageSize.Width, ImageSize.Height);
					
					using (Graphics g = Graphics.FromImage(smallerBitmap))
					{
						g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
						g.DrawImage(bitmap, 0, 0, ImageSize.Width, ImageSize.Height);
					}

					bitmap = smallerBitmap;
				}

				imageList.Images.Add(bitmap);
			
				// Reusing a name points it at the new index, and the cached bitmap for the old
				// index is dropped. The old image stays in the list.
				DeleteCache(iconName);
				names[iconName] = imageList.Images.Count-1;
			}
		}

		/// <summary>
		/// Append image to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		/// <param name="imageList">Source image list.</param>
		/// <param name="imageIndex">Icon index.</param>
		private void InternalAddImage(string iconName, ImageList imageList, int imageIndex)
		{
			// The image list returns a copy of the stored image as a Bitmap, which is then resized
			// if needed.
			InternalAddImage(iconName, (Bitmap)imageList.Images[imageIndex]);
		}

		/// <summary>
		/// Append image to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		/// <param name="image">Source bitmap.</param>
		public void AddImage(string iconName, Image image)
		{
			AddImage(iconName, image, true);
		}

		/// <summary>
		/// Append image to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		/// <param name="image">Source image.</param>
		/// <param name="resize">Is image sould be resized if nessesary?</param>
		public void AddImage(string iconName, Image image, bool resize)
		{
			if (image == null)
			{
				throw new System.ArgumentNullException("image");
			}

			// Only Bitmap instances are accepted, so a metafile is rejected here.
			if (!(image is Bitmap))
			{
				throw new System.ArgumentNullException("image");
			}

			if (image.Width != ImageSize.Width || image.Height != ImageSize.Height)
			{
				if (!resize)
				{
					throw new ArgumentException("Image have to have size equals to " + ImageSize.ToString());
				}
			}

			InternalAddImage(iconName, image);
		}

		/// <summary>
		/// Append images to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon names.</param>
		/// <param name="imageList">Source image list.</param>
		/// <param name="imageIndex">Icon indices.</param>
		public void AddImageRange(string[] iconName, ImageList imageList, int[] imageIndex)
		{
			AddImageRange(iconName, imageList, imageIndex, true);
		}

		/// <summary>
		/// Append images to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon names.</param>
		/// <param name="imageList">Source image list.</param>
		/// <param name="imageIndex">Icon indices.</param>
		/// <param name="resize">Is images sould be resized if nessesary?</param>
		public void AddImageRange(string[] iconName, ImageList imageList, int[] imageIndex, bool resize)
		{
			if (iconName == null)
			{
				throw new System.ArgumentNullException("iconName");
			}
			if (imageList == null)
			{
				throw new System.ArgumentNullException("imageList");
			}
			if (iconName.Length != imageIndex.Length)
			{
				throw new System.ArgumentNullException("iconName");
			}
			if (imageList.ImageSize.Width != ImageSize.Width || imageList.ImageSize.Height != ImageSize.Height)
			{
				if (!resize)
				{
					throw new ArgumentException("Image have to have size equals to " + ImageSize.ToString());
				}
			}

			lock(this)
			{
				for(int i = 0; i < iconName.Length; i++)
				{
					InternalAddImage(iconName[i], imageList, imageIndex[i]);
				}
			}
		}

		/// <summary>
		/// Append images to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon names.</param>
		/// <param name="image">Source images.</param>
		public void AddImageRange(string[] iconName, Image[] image)
		{
			AddImageRange(iconName, image, true);
		}

		/// <summary>
		/// Append images to an image list adjusting result image size to standard size.
		/// </summary>
		/// <param name="iconName">Icon names.</param>
		/// <param name="image">Source images.</param>
		/// <param name="resize">Is images sould be resized if nessesary?</param>
		public void AddImageRange(string[] iconName, Image[] image, bool resize)
		{
			if (iconName == null)
			{
				throw new System.ArgumentNullException("iconName");
			}
			if (image == null)
			{
				throw new System.ArgumentNullException("image");
			}
			if (image == null)
			{
				throw new System.ArgumentNullException("image");
			}

			lock(this)
			{
				for(int i = 0; i < iconName.Length; i++)
				{
					AddImage(iconName[i], image[i], resize);
				}
			}
		}

		/// <summary>
		/// Retreive an index of image in image list by its name.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		public int GetImageIndex(string iconName)
		{
			if (iconName == null)
			{
				throw new ArgumentNullException("iconName");
			}

			object result = names[iconName];

			if (result == null)
			{
				return -1;
			}
			return (int)result;
		}

		/// <summary>
		/// Gets resulting image list object.
		/// </summary>
		public ImageList ImageList
		{
			get { return imageList; }
		}

		/// <summary>
		/// Append image strip to resulting image list.
		/// </summary>
		/// <param name="iconNames">Icon names (null entry names skips indexing the icon).</param>
		/// <param name="image">Image strip.</param>
		public void AddImageStrip(string[] iconNames, Image image)
		{
			InternalAddImageStrip(iconNames, image, null);
		}

		/// <summary>
		/// Append image strip to resulting image list.
		/// </summary>
		/// <param name="iconNames">Icon names (null entry names skips indexing the icon).</param>
		/// <param name="iconIndices">Icon indices within the strip.</param>
		/// <param name="image">Image strip.</param>
		public void AddImageStrip(string[] iconNames, Image image, int[] iconIndices)
		{
			if (iconIndices == null)
			{
				throw new ArgumentNullException("iconIndices");
			}

			InternalAddImageStrip(iconNames, image, iconIndices);
		}

		private void InternalAddImageStrip(string[] iconNames, Image image, int[] iconIndices)
		{
			if (iconNames == null)
			{
				throw new ArgumentNullException("iconNames");
			}
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			if (iconIndices != null && iconIndices.Length != iconNames.Length)
			{
				throw new ArgumentException("Invalid indices length", "iconIndices");
			}
			// Only the height is checked. AddStrip cuts the strip into 16-pixel-wide images.
			if (image.Height != ImageSize.Height)
			{
				throw new ArgumentException("Invalid image size", "image");
			}

			lock(this)
			{
				// Indices in the strip are relative to its first image, which lands at the list's
				// current count. For example, with 10 images already in the list, strip index 3
				// becomes index 13.
				int minIndex = imageList.Images.Count;
				imageList.Images.AddStrip(image);

				for (int i = 0; i < iconNames.Length; i++)
				{
					string iconName = iconNames[i];

					if (iconName != null)
					{
						DeleteCache(iconName);
						names[iconName] = minIndex + (iconIndices != null ? iconIndices[i] : i);
					}
				}
			}
		}

		private void DeleteCache(string iconName)
		{
			if (iconName == null)
			{
				throw new ArgumentNullException("iconName");
			}

			if (bitmaps != null)
			{
				// The entry is set to null, which GetBitmap treats the same as a missing entry.
				bitmaps[iconName] = null;
			}
		}

		/// <summary>
		/// Gets a bitmap by icon name. Cache-enabled.
		/// </summary>
		/// <param name="iconName">Icon name.</param>
		public Bitmap GetBitmap(string iconName)
		{
			if (iconName == null)
			{
				throw new ArgumentNullException("iconName");
			}

			// The cache avoids pulling a new copy out of the image list on every call.
			if (bitmaps != null && bitmaps[iconName] != null)
			{
				return (Bitmap)bitmaps[iconName];
			}

			int imageIndex = GetImageIndex(iconName);
			if (imageIndex == -1)
			{
				return null;
			}

			if (bitmaps == null)
			{
				bitmaps = new Hashtable();
			}
			Bitmap result = (Bitmap)ImageList.Images[imageIndex];
			bitmaps[iconName] = result;

			return result;
		}

		/// <summary>
		/// Gets a name to index map.
		/// </summary>
		public INameToIndexTranslator NameMap
		{
			get { return this; }
		}

		int INameToIndexTranslator.this[string name]
		{
			get { return GetImageIndex(name); }
		}
	}
}
