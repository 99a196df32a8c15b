/*
 * Holds a colour as integer hue, luminosity and saturation, each on a scale from 0 to 240, and
 * converts to and from RGB with integer arithmetic. Each division adds half the divisor first so
 * it rounds. The absolute Change methods and FromHLS throw outside 0 to 240, while the relative
 * Change methods clamp first. Alpha is not kept: FromRGB ignores it and ToRGB returns an opaque
 * colour.
 */
using System;
using System.Drawing;

namespace MELMEREN.Windows.Forms
{
	[Obsolete("Use MELMEREN.XUtility.XColorUtility")]
	public struct HLSColor
	{
		/// <summary>
		/// Both scales are 240. Range is used for hue steps and HLSMax for bounds and for scaling
		/// luminosity and saturation.
		/// </summary>
		private const int	Range = 240;
		private const int	HLSMax = 240;
 
		private int	hue;
		private int saturation;
		private int luminosity;

		public override string ToString()
		{
			return "{H=" + this.Hue + ",L=" + this.Luminosity + ",S=" + this.Saturation + "}";
		}

		private HLSColor( int hue, int luminosity, int saturation )
		{
			this.hue = hue;
			this.luminosity = luminosity;
			this.saturation = saturation;
		}

		public static HLSColor FromRGB( Color color )
		{
			int red = color.R;
			int green = color.G;
			int blue = color.B;

			int max = Math.Max( Math.Max( red, green ), blue );
			int min = Math.Min( Math.Min( red, green ), blue );

			int Rdelta,Gdelta,Bdelta;          //intermediate value: % of spread from max
 
			int sum = max + min;
			// Luminosity is the midpoint of the largest and smallest channel, rescaled to 240.
			// Example for pure red (255, 0, 0): (255 * 240 + 255) / 510 = 120.
			int l = ( sum * HLSMax + 255 ) / ( 2 * 255 );

			int h = 0;
			int s = 0;

			int delta = max - min;

			if ( delta == 0 )
			{	//It's gray
				// Hue has no meaning for grays, so a fixed 160 is stored with saturation 0. ToRGB
				// ignores hue when saturation is 0.
				h = ( Range * 2 ) / 3;			//Hue is undefined for gray
				s = 0;
			}
			else
			{	//It is a color

				if ( l <= Range / 2 )
				{
					// Saturation divides the spread by the sum when the colour is dark, and by 510
					// minus the sum when it is light. Example for red: (255 * 240 + 127) / 255 =
					// 240.
					s = ( delta * HLSMax + sum / 2 ) / sum;
				}
				else
				{
					s = ( delta * HLSMax + ( 2 * 255 - sum ) / 2 ) / ( 2 * 255 - sum );
				}

				// Each delta is how far a channel is below the maximum, scaled to 0 to 40 (one
				// sixth of the hue circle). For red, Rdelta is 0 and Gdelta and Bdelta are 40, so
				// h = 40 - 40 = 0.
				Rdelta = ( ( ( max - red ) * ( Range / 6 ) ) + ( delta / 2 ) ) / delta;
				Gdelta = ( ( ( max - green ) * ( Range / 6 ) ) + ( delta / 2 ) ) / delta;
				Bdelta = ( ( ( max - blue ) * ( Range / 6 ) ) + ( delta / 2 ) ) / delta;
  
				if ( red == max )   //Must be checked before others so -, etc. don't apply
				{
					h = Bdelta - Gdelta;
				}
				else if ( green == max )
				{
					h = ( Range / 3 ) + Rdelta - Bdelta;
				}
				else
				{	//blue == maxRGB
					h = ( 2 * Range / 3 ) + Gdelta - Rdelta;
				}
				
				//Cap the hue
				if ( h < 0 )
				{
					h += HLSMax;
				}
				if ( h > Range )
				{
					h -= Range;
				}
			}

			return new HLSColor( h, l, s );
		}

		/// <summary>
		/// Every component must lie in 0 to 240 inclusive. The absolute Change methods route
		/// through here and throw on out-of-range input.
		/// </summary>
		public static HLSColor FromHLS( int hue, int luminosity, int saturation )
		{
			if ( hue < 0 || hue > HLSMax )
			{
				throw new ArgumentOutOfRangeException( "hue" );
			}
			if ( luminosity < 0 || luminosity > HLSMax )
			{
				throw new ArgumentOutOfRangeException( "luminosity" );
			}
			if ( saturation < 0 || saturation > HLSMax )
			{
				throw new ArgumentOutOfRangeException( "saturation" );
			}

			return new HLSColor( hue, luminosity, saturation );
		}

		public int Hue
		{
			get
			{
				return this.hue;
			}
		}

		public int Luminosity
		{
			get
			{
				return this.luminosity;
			}
		}

		public int Saturation
		{
			get
			{
				return this.saturation;
			}
		}
		public override bool Equals( object o )
		{
			if ( o is HLSColor )
			{
				HLSColor c = (HLSColor) o;
				if ( this.hue == c.hue
					&& this.saturation == c.saturation
					&& this.luminosity == c.luminosity )
				{
					return true;
				}
			}

			return false;
		}

		public static HLSColor ChangeHue( HLSColor color, int newHue )
		{
			return HLSColor.FromHLS( newHue, color.luminosity, color.saturation );
		}

		public static HLSColor ChangeLuminosity( HLSColor color, int newLuminosity )
		{
			return HLSColor.FromHLS( color.hue, newLuminosity, color.saturation );
		}

		public static HLSColor ChangeSaturation( HLSColor color, int newSaturation )
		{
			return HLSColor.FromHLS( color.hue, color.luminosity, newSaturation );
		}

		public static HLSColor ChangeHueRelative( HLSColor color, int newHueRelative )
		{
			// The sum is clamped to 0 or 240 rather than wrapped, so hue 230 plus 20 gives 240,
			// not 10.
			int newHue = color.hue + newHueRelative;

			if (newHue < 0)
			{
				newHue = 0;
			}

			if (newHue > HLSMax)
			{
				newHue = HLSMax;
			}

			return HLSColor.FromHLS( newHue, color.luminosity, color.saturation );
		}

		public static HLSColor ChangeLuminosityRelative( HLSColor color, int newLuminosityRelative )
		{
			int newLuminosity = color.luminosity + newLuminosityRelative;

			if (newLuminosity < 0)
			{
				newLuminosity = 0;
			}

			if (newLuminosity > HLSMax)
			{
				newLuminosity = HLSMax;
			}

			return HLSColor.FromHLS( color.hue, newLuminosity, color.saturation );
		}

		public static HLSColor ChangeSaturationRelative( HLSColor color, int newSaturationRelative )
		{
			int newSaturation = color.saturation + newSaturationRelative;

			if (newSaturation < 0)
			{
				newSaturation = 0;
			}

			if (newSaturation > HLSMax)
			{
				newSaturation = HLSMax;
			}

			return HLSColor.FromHLS( color.hue, color.luminosity, newSaturation );
		}

		public override int GetHashCode()
		{
			return hue << 6 | saturation << 2 | luminosity;
		}

		public static Color ColorFromHLS( int hue, int luminosity, int saturation )
		{
			return FromHLS( hue, luminosity, saturation ).ToRGB();
		}

		public static Color ColorFromHLS( HLSColor color )
		{
			return color.ToRGB();
		}

		public Color ToRGB()
		{
			byte red, green, blue;

			if ( this.saturation == 0 )
			{
				// Gray case: for example, luminosity 120 gives 120 * 255 / 240 = 127.5, truncated
				// to 127 for all three channels.
				red = green = blue = (byte) ( this.luminosity * 255 / HLSMax );
			}
			else
			{
				int magic1;
				int magic2;

				if ( this.luminosity <= HLSMax / 2 )
				{
					magic2 = ( this.luminosity * ( HLSMax + this.saturation ) + HLSMax / 2 ) / HLSMax;
				}
				else
				{
					magic2 = this.luminosity + this.saturation - ( this.luminosity * this.saturation + HLSMax / 2 ) / HLSMax;
				}
				// The two bounds are the lowest and highest channel level in the 0 to 240 scale.
				// For red at L 120 and S 240, magic2 = (120 * 480 + 120) / 240 = 240 and magic1 =
				// 0.
				magic1 = 2 * this.luminosity - magic2;

				// Red is sampled 80 hue units ahead and blue 80 behind. For red, red samples hue
				// 80, which yields 240 and then 255; green samples hue 0 and blue samples hue 160,
				// both of which yield 0.
				red	= (byte)( ( HueToRGB( magic1, magic2, this.hue + (Range/3) ) * 255 + ( HLSMax / 2 ) ) / HLSMax );
				green	= (byte)( ( HueToRGB( magic1, magic2, this.hue ) * 255 + ( HLSMax / 2 ) ) / HLSMax );
				blue	= (byte)( ( HueToRGB( magic1, magic2, this.hue - (Range/3) ) * 255 + ( HLSMax / 2 ) ) / HLSMax );
			}

			return Color.FromArgb( red, green, blue );
		}

		/// <summary>
		/// Piecewise level on a circle of 240: it rises from n1 to n2 over 0 to 39, holds n2 up to
		/// 119, falls back over 120 to 159, and returns n1 from 160 on. Out-of-range hues are
		/// wrapped by one turn first.
		/// </summary>
		private int HueToRGB( int n1, int n2, int hue )
		{
			if ( hue < 0 )
			{
				hue += HLSColor.HLSMax;
			}
			if ( hue > HLSMax )
			{
				hue -= HLSMax;
			}

			if ( hue < ( HLSMax / 6 ) )
			{
				return ( n1 + ( ( n2 - n1 ) * hue + ( HLSMax / 12 ) ) / ( HLSMax / 6 ) );
			}
			if ( hue < ( HLSMax / 2 ) )
			{
				return ( n2 );
			}
			if ( hue < ( ( HLSMax * 2 ) / 3 ) )
			{
				return ( n1 + ( ( n2 - n1 ) * ( ( ( HLSMax * 2 ) / 3 ) - hue ) + ( HLSMax / 12 ) ) / ( HLSMax / 6 ) );
			}
			return ( n1 );
		}

	}
}
