/*
 * A named group of font and color settings that keeps a default font, fore color and back color
 * for the entries in Items, and raises StyleChanged whenever one of those defaults changes. Its
 * getters never return an empty color or a null font: unset values fall back to black, white and a
 * Tahoma 8 font shared by all categories. FontsAndColorsItem reads these defaults whenever its own
 * values are unset, so changing a category default changes what such items report. LocalizedName
 * raises LocalizedNameChanged only when the name actually changes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Services
{
	using Location = System.Drawing.Point;
	using Size = System.Drawing.Size;
	using Color = System.Drawing.Color;
	using Image = System.Drawing.Image;
	using Rectangle = System.Drawing.Rectangle;
	using Point = System.Drawing.Point;
	using SystemColors = System.Drawing.SystemColors;

	internal class FontsAndColorsCategory : IFontsAndColorsCategory 
	{
		/// <summary>
		/// Fixed at construction; FontsAndColorsService.AddCategory uses the same string as this
		/// category's key.
		/// </summary>
		string name;
		string localizedName;

		event EventHandler styleChanged;
		public event EventHandler StyleChanged
		{
			add
			{ 
				styleChanged += value;
			}
			remove
			{
				styleChanged -= value;
			}
		}
		event EventHandler localizedNameChanged;
		public event EventHandler LocalizedNameChanged
		{
			add
			{ 
				localizedNameChanged += value;
			}
			remove
			{
				localizedNameChanged -= value;
			}
		}
		public string Name
		{
			get
			{
				return this.name;
			}
		}
		public string LocalizedName
		{
			get
			{
				return this.localizedName;
			}
			set
			{
				lock (this)
				{
					// Setting the same string again raises nothing, and the handlers run while the
					// lock is held.
					if (this.localizedName != value)
					{
						this.localizedName = value;
						if (this.localizedNameChanged != null)
						{
							this.localizedNameChanged(this, EventArgs.Empty);
						}
					}
				}
			}
		}
		/// <summary>
		/// Raised by each of the three default setters, and only after the field has changed.
		/// </summary>
		void OnChanged()
		{
			if (styleChanged != null)
			{
				styleChanged(this, EventArgs.Empty); 
			}
		}

		//-----------------------------------------------------------------------
		public FontsAndColorsCategory (string name, string localizedName)
		{
			// Constructors that take no font or colors use the shared default font, black fore
			// color and white back color.
			this.name          = name;
			this.localizedName = localizedName;

			defaultFont          = _defaultFont;
			defaultForeColor     = System.Drawing.Color.Black;
			defaultBackColor     = System.Drawing.Color.White;
		}
		public FontsAndColorsCategory (string name, string localizedName, System.Drawing.Font font)
		{
			defaultFont = font;
			this.name = name;
			this.localizedName = localizedName;
			defaultForeColor     = System.Drawing.Color.Black;
			defaultBackColor     = System.Drawing.Color.White;

		}

		public FontsAndColorsCategory (string name, string localizedName, System.Drawing.Color foreColor, System.Drawing.Color backColor, System.Drawing.Font font)
		{
			defaultFont = font;
			this.name = name;
			this.localizedName = localizedName;
			defaultForeColor     = foreColor;
			defaultBackColor     = backColor;
		}
		public FontsAndColorsCategory (string name, string localizedName, System.Drawing.Color foreColor, System.Drawing.Color backColor)
		{
			defaultFont = FontsAndColorsCategory._defaultFont;
			defaultForeColor = foreColor;
			defaultBackColor = backColor;
			this.name = name;
			this.localizedName = localizedName;
		}
		public FontsAndColorsCategory (string name, string localizedName, System.Drawing.Color foreColor)
		{
			defaultFont = FontsAndColorsCategory._defaultFont;
			defaultForeColor     = foreColor;
			defaultBackColor     = System.Drawing.Color.White;
			this.name            = name;
			this.localizedName   = localizedName;
		}

		/// <summary>
		/// The static initializer runs before any constructor, so the constructors above can copy
		/// this font; every category without a font of its own shares this one instance.
		/// </summary>
		static System.Drawing.Font _defaultFont = XFontUtility.CreateFont("Tahoma", 8f);
		System.Drawing.Font defaultFont;
		System.Drawing.Color defaultForeColor;
		System.Drawing.Color defaultBackColor;

		/// <summary>
		/// Keyed by item name and holding FontsAndColorsItem objects added through
		/// FontsAndColorsService.AddFontAndColor, which rejects duplicate names.
		/// </summary>
		public Hashtable Items = new Hashtable();

		public System.Drawing.Color DefaultForeColor
		{
			get
			{
				// Setting Color.Empty works as a reset, after which the getter reports black.
				if (this.defaultForeColor.IsEmpty)
				{
					return System.Drawing.Color.Black;
				}
				return this.defaultForeColor;
			}
			set
			{
				// The unlocked compare skips the lock when nothing changes, and the recheck inside
				// the lock makes concurrent setters with the same value raise StyleChanged only
				// once. Color equality also compares name state, so Color.Red and
				// Color.FromArgb(255, 0, 0) count as different and do raise it.
				if (value != this.defaultForeColor)
				{
					lock (this)
					{
						if (value != this.defaultForeColor)
						{
							this.defaultForeColor = value;
							OnChanged();
						}
					}
				}
			}
		}
		public System.Drawing.Color DefaultBackColor
		{
			get
			{
				if (this.defaultBackColor.IsEmpty)
				{
					return System.Drawing.Color.White;
				}
				return this.defaultBackColor;
			}
			set
			{
				if (value != this.defaultBackColor)
				{
					lock (this)
					{
						if (value != this.defaultBackColor)
						{
							this.defaultBackColor = value;
							OnChanged();
						}
					}
				}
			}
		}
		public System.Drawing.Font DefaultFont
		{
			get
			{
				// A null font, whether from a constructor or from the setter, falls back to the
				// shared default.
				if (this.defaultFont == null)
				{
					return _defaultFont;
				}
				return this.defaultFont;
			}
			set
			{
				if (value != this.defaultFont)
				{
					lock (this)
					{
						if (value != this.defaultFont)
						{
							this.defaultFont = value;
							OnChanged();
						}
					}
				}
			}
		}
	}
}
