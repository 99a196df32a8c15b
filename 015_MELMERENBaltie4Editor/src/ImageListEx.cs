/*
 * Splits one strip bitmap into equally sized cells, keeps each cell as its own bitmap, and draws
 * or hands out cells by index. The constructor checks that the strip divides evenly, then
 * CreateSources copies each cell's rows from the locked source memory into a new bitmap of the
 * same pixel format. The nested ImageCollection reads and writes its owner's cell array and
 * returns clones on read.
 */
using System;
using System.Drawing;
using System.Globalization;
using Imaging = System.Drawing.Imaging;

namespace MELMEREN.Baltie4.Editor {
	public class ImageListEx {

		public class ImageCollection {
			internal ImageCollection(ImageListEx list) {
				this.imageList = list;
			}
			/// <summary>
			/// Returns a clone, so drawing on or disposing the result leaves the stored cell
			/// untouched.
			/// </summary>
			public Bitmap this[int index] {
				get {
					if(index < 0 || index >= imageList.imageSources.Length)
						throw new ArgumentOutOfRangeException("index");

					return (Bitmap)imageList.imageSources[index].Clone();
				}
				// An index equal to Count appends one cell by growing the array; any index beyond
				// that throws. Stored bitmaps are kept as given, not cloned.
				set {
					if(index < 0 || index > imageList.imageSources.Length)
						throw new ArgumentOutOfRangeException("index");
					if(index == imageList.imageSources.Length) {
						Array.Resize<Bitmap>(ref imageList.imageSources, index + 1);
						imageList.imageSources[index] = value;
					}
					else {
						imageList.imageSources[index] = value;
					}
				}
			}

			public int Count {
				get {
					return imageList.imageSources.Length;
				}
			}
			
			private ImageListEx imageList;
		}

		public Size ImageSize {
			get {
				return size;
			}
		}

		public ImageCollection Images {
			get {
				return images;
			}
		}
		
		public ImageListEx(Bitmap imageSource, Size size) {
			if(imageSource == null)
				throw new ArgumentNullException("imageSource");
			// Both dimensions must be exact multiples of the cell size. A 75-pixel-wide strip with
			// 37-pixel cells throws here.
			if(imageSource.Width % size.Width != 0)
				throw new ArgumentOutOfRangeException("Invalid size : current width = "+imageSource.Width+", expected x*"+size.Width.ToString(CultureInfo.InvariantCulture));
			if(imageSource.Height % size.Height != 0)
				throw new ArgumentOutOfRangeException("Invalid size : current height = "+imageSource.Height+", expected x*"+size.Height.ToString(CultureInfo.InvariantCulture));
			
			this.size = size;
			this.images = new ImageCollection(this);
			CreateSources(imageSource, size);
		}

		private void CreateSources(Bitmap source, Size size) {
			// Cells are numbered row by row. A 74x54 strip with 37x27 cells gives stepX 2, stepY 2
			// and four cells, and column 0 of row 1 is index 0+1*2 = 2.
			int stepX = source.Width/size.Width;
			int stepY = source.Height/size.Height;
			int imageCount = stepX*stepY;
			this.imageSources = new Bitmap[imageCount];
			Imaging.PixelFormat pixelFormat = source.PixelFormat;
			Imaging.BitmapData dataSource = source.LockBits(new Rectangle(0,0,source.Width,source.Height), Imaging.ImageLockMode.ReadOnly, pixelFormat);
			unsafe {
				int pixelSize;
				// Bytes per pixel for each supported format. Any other format, such as 1bpp or
				// 4bpp indexed, throws NotSupportedException.
				switch(pixelFormat) {
					case Imaging.PixelFormat.Format8bppIndexed:
						pixelSize = 1;
						break;
					case Imaging.PixelFormat.Format16bppArgb1555:
						pixelSize = 2;
						break;
					case Imaging.PixelFormat.Format16bppGrayScale:
						pixelSize = 2;
						break;
					case Imaging.PixelFormat.Format16bppRgb555:
						pixelSize = 2;
						break;
					case Imaging.PixelFormat.Format16bppRgb565:
						pixelSize = 2;
						break;
					case Imaging.PixelFormat.Format24bppRgb:
						pixelSize = 3;
						break;
					case Imaging.PixelFormat.Format32bppArgb:
						pixelSize = 4;
						break;
					case Imaging.PixelFormat.Format32bppPArgb:
						pixelSize = 4;
						break;
					case Imaging.PixelFormat.Format32bppRgb:
						pixelSize = 4;
						break;
					case Imaging.PixelFormat.Format48bppRgb:
						pixelSize = 6;
						break;
					case Imaging.PixelFormat.Format64bppArgb:
						pixelSize = 8;
						break;
					case Imaging.PixelFormat.Format64bppPArgb:
						pixelSize = 8;
						break;
					default :
						throw new NotSupportedException(pixelFormat.ToString());
				}
				
				Imaging.ColorPalette palette = null;
				// Indexed cells get the source palette, so the copied index bytes keep their
				// colors.
				if((pixelFormat & Imaging.PixelFormat.Indexed) == Imaging.PixelFormat.Indexed) {
					palette = source.Palette;
				}
				byte* sourcePtr = (byte*)dataSource.Scan0;
				for(int row = 0; row < stepY; row++) {
					for(int column = 0; column < stepX; column++) {
						// sourcePtr marks the top-left byte of the current cell. currentPtr steps
						// down its rows by the source stride and destPtr by the new bitmap's
						// stride, since row padding can differ.
						byte* currentPtr = sourcePtr;
						int i = column + row*stepX;
						this.imageSources[i] = new Bitmap(size.Width, size.Height, pixelFormat);
						if((pixelFormat & Imaging.PixelFormat.Indexed) == Imaging.PixelFormat.Indexed) {
							this.imageSources[i].Palette = palette;
						}
						
						Imaging.BitmapData imageDataDest = imageSources[i].LockBits(new Rectangle(0,0,size.Width, size.Height), Imaging.ImageLockMode.WriteOnly, pixelFormat);
						byte* destPtr = (byte*)imageDataDest.Scan0;
						for(int ii = 0; ii < size.Height; ii++) {
							XUtility.XMemory.Copy((IntPtr)destPtr, (IntPtr)currentPtr, size.Width*pixelSize);
							destPtr += imageDataDest.Stride;
							currentPtr += dataSource.Stride;
						}
						imageSources[i].UnlockBits(imageDataDest);

						// Moves right by one cell width in bytes; a 37-pixel cell at 4 bytes per
						// pixel moves 148 bytes.
						sourcePtr += (uint)size.Width*(uint)pixelSize;
					}
					// After the last column sourcePtr is one strip width to the right of the row
					// start. Subtracting the strip width in bytes and adding cell height times
					// stride reaches the next cell row. Example: width 74, 4 bytes, stride 296,
					// height 27 gives -296 + 7992.
					sourcePtr += -source.Width*pixelSize + dataSource.Stride*size.Height;
				}
			}
			source.UnlockBits(dataSource);
		}

		public void Draw(Graphics g, int x, int y, int width, int height, int index) {
			if(index < 0 || index >= this.imageSources.Length)
				throw new ArgumentOutOfRangeException("index");
			// Draws unscaled when the requested size equals the cell size; otherwise it stretches
			// the cell to width by height.
			if(size.Width == width && height==size.Height) {
				g.DrawImageUnscaled(this.imageSources[index], x, y);
			}
			else
				g.DrawImage(this.imageSources[index], x, y, width, height);
		}		

		public void Draw(Graphics g, int x, int y, int index) {
			if(index < 0 || index >= imageSources.Length)
				throw new ArgumentOutOfRangeException("index");
			g.DrawImageUnscaled(imageSources[index], x, y);
		}
	
		private Bitmap[] imageSources;
		private Size size;
		private ImageCollection images;
	}
}
