/*
 * Wraps a System.Drawing.Color with implicit conversions to and from Color and to and from an
 * index in the default Baltie color table, and installs a color-aware random generator into XMath
 * from its static constructor. The == and != operators compare ARGB values, while ToString prints
 * the table name when the color is in that table. The generator picks a random table color when
 * given one or two table colors and otherwise defers to the base generator.
 */
using System;
using System.Drawing;
using MELMEREN.XSpace;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie2D
{
	public class BaltieColor
	{
		/// <summary>
		/// Runs before the first use of any BaltieColor member, including Empty, so XMath's
		/// generator is replaced from then on.
		/// </summary>
		static BaltieColor()
		{
			XMath.RandomGenerator = new XBaltieRandomGenerator();
		}

		public static readonly BaltieColor Empty = new BaltieColor(Color.Empty);

		private Color color;

		public Color ColorValue
		{
			get
			{
				return color; 
			}
			set
			{
				color = value;
			}
		}

		public BaltieColor(Color color)
		{
			this.color = color;
		}

		public BaltieColor(int r, int g, int b) : this(Color.FromArgb(r, g, b))
		{
		}

		public static implicit operator int (BaltieColor baltieColor)
		{
			return BaltieColors.GetIndexDefaultBaltieColor(baltieColor);
		}

		public static implicit operator BaltieColor (int index)
		{
			return BaltieColors.GetDefaultBaltieColor(index);
		}

		public static implicit operator BaltieColor(Color color)
		{
			return new BaltieColor(color);
		}

		public static implicit operator Color(BaltieColor color)
		{
			return color.color;
		}

		public static bool operator == (BaltieColor color1, BaltieColor color2)
		{
			// Compares ARGB integers, so a named color and an unnamed one of the same value are
			// equal here; Equals uses Color's own ==, which also compares the name.
			return color1.color.ToArgb() == color2.color.ToArgb();
		}

		public static bool operator != (BaltieColor color1, BaltieColor color2)
		{
			return color1.color.ToArgb() != color2.color.ToArgb();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is BaltieColor) && !(obj is Color))
			{
				return false;
			}
			Color other = obj is Color ? (Color)obj : ((BaltieColor)obj).color;
			return other == color;
		}

		public override string ToString()
		{
			int index = BaltieColors.GetIndexDefaultBaltieColor(this);
			if (index > -1)
			{
				return BaltieColors.DefaultBaltieColorsNames[index];
			}
			return base.ToString();
		}
	}

	public class XBaltieRandomGenerator : XMath.XRandomGenerator
	{
		public override T Random<T> (params T[] values) 
		{
			// Only one or two BaltieColor arguments get the table treatment; anything else, or a
			// color not in the table (index below 0), goes to the base generator.
			if (values == null || values.Length < 1 || values.Length > 2 || typeof(T) != typeof(BaltieColor)) 
			{
				return base.Random(values);
			}
			int index = BaltieColors.GetIndexDefaultBaltieColor(values[0] as BaltieColor);
			if (index < 0) 
			{
				return base.Random(values);
			}
			int random;
			if (values.Length == 1) 
			{
				random = base.Random(index);
				return (T)(object)BaltieColors.GetDefaultBaltieColor(random);
			}
			int end = BaltieColors.GetIndexDefaultBaltieColor(values[1] as BaltieColor);
			if (end < 0) 
			{
				return base.Random(values);
			}
			// With two colors base.Random gets the first index and the second plus one, e.g. table
			// colors at 2 and 5 pass (2, 6).
			random = base.Random(index, end + 1);
			return (T)(object)BaltieColors.GetDefaultBaltieColor(random);
		}
	}
}
