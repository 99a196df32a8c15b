/*
 * One font and color entry within a category. Its back color, fore color and font are optional
 * overrides: Color.Empty or null makes the getter return the category's current default instead,
 * so an item without overrides follows later changes to its category. Setters raise StyleChanged
 * only on a real change. The item does not subscribe to its category's StyleChanged, so a change
 * to a category default raises nothing here. LocalizedName behaves like the category's and raises
 * LocalizedNameChanged on change.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	using Location = System.Drawing.Point;
	using Size = System.Drawing.Size;
	using Color = System.Drawing.Color;
	using Image = System.Drawing.Image;
	using Rectangle = System.Drawing.Rectangle;
	using Point = System.Drawing.Point;
	using SystemColors = System.Drawing.SystemColors;

	internal class FontsAndColorsItem : IFontsAndColorsItem
	{
		FontsAndColorsCategory category;
		Font font;
		Color backColor;
		Color foreColor;
		/// <summary>
		/// These public fields bypass the LocalizedName setter, so writing localizedName directly
		/// raises no event.
		/// </summary>
		public string name;
		public string localizedName;

		event EventHandler styleChanged;
		void OnChanged()
		{
			if (this.styleChanged != null)
			{
				this.styleChanged(this, EventArgs.Empty);
			}
		}

		public FontsAndColorsCategory Category
		{
			get
			{
				return this.category;
			}
		}

		public FontsAndColorsItem (FontsAndColorsCategory category, string name, string localizedName)
		{
			// Every getter falls back to the category, so a null category is refused here rather
			// than failing on a later read.
			if (category == null)
			{
				throw new ArgumentNullException("category");
			}
			this.name          = name;
			this.localizedName = localizedName;
			this.category      = category;

			// Empty and null mean the value is taken from the category.
			backColor            = Color.Empty;
			foreColor            = Color.Empty;
			font                 = null;
		}
		/// <summary>
		/// Note that this parameter list takes the back color before the fore color.
		/// </summary>
		public FontsAndColorsItem (FontsAndColorsCategory category, string name, string localizedName, System.Drawing.Color backColor, System.Drawing.Color foreColor, System.Drawing.Font font)
		{
			if (category == null)
			{
				throw new ArgumentNullException("category");
			}
			this.name          = name;
			this.localizedName = localizedName;
			this.category      = category;
			this.backColor     = backColor;
			this.foreColor     = foreColor;
			this.font          = font;
		}

		public System.Drawing.Color BackColor
		{
			get
			{
				// The category default is read on each call, not copied at construction.
				if (this.backColor.IsEmpty)
				{
					return this.category.DefaultBackColor;
				}
				return this.backColor;
			}
			set
			{
				// This uses the same double check as the category. Assigning Color.Empty clears
				// the override and raises StyleChanged even when the color the getter returns
				// stays the same.
				if (value != this.backColor)
				{
					lock (this)
					{
						if (value != this.backColor)
						{
							this.backColor = value;
							OnChanged();
						}
					}
				}
			}
		}
		public event EventHandler StyleChanged
		{
			add
			{ 
				this.styleChanged += value;
			}
			remove
			{
				this.styleChanged -= value;
			}
		}
		public event EventHandler LocalizedNameChanged
		{
			add
			{ 
				this.localizedNameChanged += value;
			}
			remove
			{
				this.localizedNameChanged -= value;
			}
		}

		event EventHandler localizedNameChanged;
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
					if (localizedName != value)
					{
						localizedName = value;
						if (this.localizedNameChanged != null)
						{
							this.localizedNameChanged(this, EventArgs.Empty);
						}
					}
				}
			}
		}
		public System.Drawing.Color ForeColor
		{
			get
			{
				if (this.foreColor.IsEmpty)
				{
					return this.category.DefaultForeColor;
				}
				return this.foreColor;
			}
			set
			{
				if (value != this.foreColor)
				{
					lock (this)
					{
						if (value != this.foreColor)
						{
							this.foreColor = value;
							OnChanged();
						}
					}
				}
			}
		}
		public System.Drawing.Font Font
		{
			get
			{
				if (this.font == null)
				{
					return this.category.DefaultFont;
				}
				return this.font;
			}
			set
			{
				if (this.font != value)
				{
					lock (this)
					{
						if (this.font != value)
						{
							this.font = value;
							OnChanged();
						}
					}
				}
			}
		}
	}
}
