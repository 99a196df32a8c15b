using System;
using System.Collections;
using System.Drawing;

using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Provides means for sharing <see cref="System.Drawing.Font">fonts</see> on demand.
	/// </summary>
	public sealed class FontManager : IDisposable
	{
		/// <summary>
		/// Cache key compared by value: family, size in points and style.
		/// </summary>
		private class Key
		{
			public readonly FontFamily Family;
			public readonly float EmSize;
			public readonly FontStyle Style;

			public Key(FontFamily family, float emSize, FontStyle style)
			{
				if (family == null)
				{
					throw new ArgumentNullException("fontName");
				}

				this.Family = family;
				this.EmSize = emSize;
				this.Style = style;
			}

			public override int GetHashCode()
			{
				return this.Family.GetHashCode() ^ this.EmSize.GetHashCode() ^ this.Style.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (obj == this)
				{
					return true;
				}

				return this.Equals(obj as Key);
			}

			public bool Equals(Key key)
			{
				return key != null && key.EmSize == this.EmSize && key.Style == this.Style && key.Family.Equals(this.Family);
			}
		}

		/// <summary>
		/// Holds fonts only weakly, so a font that no caller keeps can be collected and is rebuilt
		/// on the next request.
		/// </summary>
		private Hashtable fontCache;

		/// <summary>
		/// Gets font instance for tdhe specified prototype <see cref="System.Drawing.Font">font</see> and <see cref="FontStyle">style</see>
		/// collectively describing the font object being constructed.
		/// If font instance does not exist, it is created on demand.
		/// </summary>
		public Font this[Font prototype, FontStyle style]
		{
			get
			{
				if (prototype == null)
				{
					throw new ArgumentNullException("prototype");
				}

				// The prototype's size is passed in points, not in its own unit.
				return this[prototype.FontFamily, prototype.SizeInPoints, style];
			}
		}

		/// <summary>
		/// Gets font instance for tdhe specified prototype <see cref="FontFamily">font family</see>, size in <see cref="GraphicsUnit.Point">point</see>, and <see cref="FontStyle">style</see>
		/// collectively describing the font object being constructed.
		/// If font instance does not exist, it is created on demand.
		/// </summary>
		public Font this[FontFamily family, float emSize, FontStyle style]
		{
			get
			{
				Key key = new Key(family, emSize, style);
				
				// Create font cache on demand
				if (this.fontCache == null)
				{
					this.fontCache = new Hashtable();
				}

				// First get weak reference to the font instance, if any
				WeakReference weakFontReference = (WeakReference)this.fontCache[key];

				// Dereference the font instance, if it exists
				Font font = weakFontReference == null ? null : (Font)weakFontReference.Target;
				
				// Create font instance on demand
				if (font == null)
				{
					font = XFontUtility.CreateFont(family, emSize, style);

					// Create or update the weak reference
					if (weakFontReference == null)
					{
						weakFontReference = new WeakReference(font);
					}
					else
					{
						// The entry is kept and retargeted when its font has been collected, so no
						// new key object is stored.
						weakFontReference.Target = font;
					}

					// Store the weak reference
					this.fontCache[key] = weakFontReference;
				}

				return font;
			}
		}

		/// <summary>
		/// Clears this font cache.
		/// </summary>
		public void Clear()
		{
			if (this.fontCache == null)
			{
				return;
			}

			// If there exist any weak references
			foreach (DictionaryEntry pair in this.fontCache)
			{
				WeakReference weakFontReference = (WeakReference)pair.Value;

				// Dereference the font instance, if it exists
				Font font = (Font)weakFontReference.Target;

				// Dispose the font instance
				if (font != null)
				{
					font.Dispose();
				}
			}

			// Clear the fonts
			this.fontCache.Clear();
		}

		/// <summary>
		/// Calls <see cref="Clear">Clear()</see> and releases its unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// If there's a font cache
			if (this.fontCache != null)
			{
				// Dispose it
				this.Clear();
				// And free it
				this.fontCache = null;
			}
		}
	}
}
