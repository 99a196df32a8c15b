/*
 * Draws a glyph's image from a bitmap cache shared by all instances, keyed first by the glyph's
 * runtime type and then by a per-image key, which defaults to the image index. DrawImage calls
 * CheckImage, which fetches through GetImage only when ImageIndex changed or the held image was
 * cleared, and records its size. ReloadImage, also run on system colour changes, clears the image
 * and sets a flag so the next GetImage replaces the cached entry with a new bitmap.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Drawing.Imaging;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs {
	[Serializable]
	public abstract class CachedImageGlyph : StandartImageGlyph {
		protected CachedImageGlyph(IconCommand command) : base(command) { }

		#region ImageCache
		/// <summary>
		/// Static, so every instance shares it; the outer key is the Type and each inner table maps
		/// image keys to bitmaps.
		/// </summary>
		static Hashtable imagesHash = new Hashtable();
		Image image;
		bool forceReload;

		protected void ReloadImage() {
			lock(this) {
				image = null;
				forceReload = true;
			}
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			image = null;
		}
		public override Glyph Clone() {
			CachedImageGlyph g = (CachedImageGlyph)base.Clone();
			g.oldIndex = oldIndex;
			g.image = image;
			g.width = width;
			g.forceReload = forceReload;
			g.height = height;
			return g;
		}
		protected virtual object GetImageHashCode() {
			return "ImageIndex=" + ImageIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
		protected virtual Bitmap GetImage() {
			// Locking SyncRoot covers creating the per-type table as well as the lookup and store.
			lock(imagesHash.SyncRoot) {
				Hashtable imagesByClassHash = (Hashtable)imagesHash[GetType()];
				if(imagesByClassHash == null) {
					imagesByClassHash = new Hashtable();
					imagesHash[GetType()] = imagesByClassHash;
				}
				object hashCode = GetImageHashCode();
				Bitmap img = null;
				// With forceReload set, the cached bitmap is skipped, and the new CreateBitmap
				// result overwrites it at the store below.
				if(!forceReload)
					img = (Bitmap)imagesByClassHash[hashCode];
				if(img == null)
					img = CreateBitmap();
				forceReload = false;
				imagesByClassHash[hashCode] = img;
				return img;
			}
		}
		protected virtual Bitmap CreateBitmap() {
			if(ImageIndex >= 0)
				return GraphicsTheme.ImageList.Images[ImageIndex];
			return null;
		}
		#endregion
		#region CachedImage

		int width, height;
		int oldIndex = -1;
		protected int ImageWidth { get { return width; } }
		protected Image ImageSource { get { return image; } }
		protected int ImageHeight { get { return height; } }

		protected internal override void OnSystemColorsChanged(EventArgs e) {
			base.OnSystemColorsChanged(e);
			ReloadImage();
		}
		protected void CheckImage() {
			int newIndex = ImageIndex;
			if(oldIndex != newIndex || image == null) {
				// The index is still -1 with no image, so there is nothing to load and the sizes
				// are zeroed without touching the cache.
				if(oldIndex == newIndex && newIndex == -1) {
					width = 0;
					height = 0;
					oldIndex = newIndex;
					image = null;
				} else {
					image = GetImage();
					if(image == null) {
						width = 0;
						height = 0;
					} else {
						width = image.Width;
						height = image.Height;
					}
					oldIndex = newIndex;
				}
			}
		}
		protected override void DrawImage(DrawGlyphEventArgs e) {
			CheckImage();
			if(image != null) {
				// The image is drawn at its natural size, inset one pixel from the top-left corner
				// of the bounds.
				e.Graphics.DrawImage(image, new Rectangle(e.Bounds.X + 1, e.Bounds.Y + 1, width, height), 0, 0, width, height, GetGraphicsUnit(), GetStandartImageAttributes());
			}
		}
		protected virtual ImageAttributes GetStandartImageAttributes() {
			return GetImageAttributes();
		}
		#endregion
	}
}
