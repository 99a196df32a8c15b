/*
 * Turns numeric text into clamped values, drawn images and pixel widths for numeric glyphs.
 * EnsureValidity parses text and clamps it to a range. DrawLiteral and MeasureLiteral sort the
 * text into an infinity, int, float, double or string literal and hand it to a LiteralGlyph made
 * by GlyphFactory. DrawNumberText and MeasureNumberText draw or measure the text as digit images
 * from the theme image list. The drawing methods take the bounds by reference and move them past
 * what they drew, so a caller can draw the next part straight after.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
//
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Tools.XUtil;
using MELMEREN.XUtility;
using static MELMEREN.Win32.Utilities;
using MELMEREN.SourceCode;
using MELMEREN.IDE;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class NumericGlyphHelper
	{
		internal static readonly Font LiteralFont = XFontUtility.CreateFont("Tahoma", 9.75f, FontStyle.Bold, GraphicsUnit.Point);

		/// <summary>
		/// Ensures the validity of value within the range specified.
		/// </summary>
		/// <param name="value">The value to ensure the validity of.</param>
		/// <param name="rangeFrom">The minimum range of value.</param>
		/// <param name="rangeTo">The maximum range of value.</param>
		public static void EnsureValidity(ref string value, double rangeFrom, double rangeTo)
		{
			// Integer style rejects a decimal point, so "1.5" fails to parse here and is handled
			// as a failed parse.
			EnsureValidity(ref value, rangeFrom, rangeTo, NumberStyles.Integer);
		}
		/// <summary>
		/// Ensures the validity of value within the range specified.
		/// </summary>
		/// <param name="value">The value to ensure the validity of.</param>
		/// <param name="rangeFrom">The minimum range of value.</param>
		/// <param name="rangeTo">The maximum range of value.</param>
		/// <param name="style">Style to use when checking the value.</param>
		public static void EnsureValidity(ref string value, double rangeFrom, double rangeTo, NumberStyles style)
		{
			// An empty string is accepted as it is.
			if (value.Length == 0)
				return;

			double fin;
			// Example with range 0 to 100: "150" becomes "100", "-3" becomes "0", and "42" is
			// rewritten in the IconCommand number format.
			if (double.TryParse(value, style, IconCommand.NumberFormatInfo, out fin))
			{
				if (fin < rangeFrom)
					value = rangeFrom.ToString(IconCommand.NumberFormatInfo);
				else if (fin > rangeTo)
					value = rangeTo.ToString(IconCommand.NumberFormatInfo);
				else
					value = fin.ToString(IconCommand.NumberFormatInfo);
			}
			else
			{
				// A failed TryParse leaves fin at 0, so text that does not parse is replaced by
				// zero in the IconCommand format.
				value = fin.ToString(IconCommand.NumberFormatInfo);
			}
		}

		#region Drawing
		/// <summary>
		/// Horizontal advance in pixels for each digit image, indexed by digit value; CharSpacing
		/// reads it.
		/// </summary>
		static int[] Spacing = new int[] { 18, 14, 17, 18, 18, 17, 18, 18, 18, 18 };


		public static void DrawLiteral(string value, Graphics g, ref Rectangle bounds)
		{
			if (value.Length > 0)
			{
				LiteralCommand lit;
				int intval;
				float singleval;
				double doubleval;

                // Infinity is matched in its own, current culture and plain spellings before
                // numeric parsing and is normalised to "∞" or "-∞". The later parses use the
                // invariant culture.
                if (value == "-∞" || value == NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol || value == "-Infinity")
                    lit = new LiteralCommand("-∞", LiteralType.Single, LiteralType.Single);
                else if (value == "∞" || value == NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol || value == "Infinity")
                    lit = new LiteralCommand("∞", LiteralType.Single, LiteralType.Single);
                else if (int.TryParse(value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out intval))
					lit = new LiteralCommand(value, LiteralType.Int, LiteralType.Int);
                else if (float.TryParse(value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out singleval))
					lit = new LiteralCommand(value, LiteralType.Single, LiteralType.Single);
				else if (double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out doubleval))
					lit = new LiteralCommand(value, LiteralType.Double, LiteralType.Double);
				else
					lit = new LiteralCommand(value, LiteralType.String, LiteralType.String);

                LiteralGlyph gl = (LiteralGlyph)GlyphFactory.CreateInstance(lit);

                // The net effect of these steps is X -4, Width +4, Y -1, Height +2, which widens
                // the area for the background.
                bounds.X -= 3;
                bounds.Width += 3;
                bounds.Y -= 1;
                bounds.Height += 3;
                bounds.Height -= 1;
                bounds.X -= 1;
                bounds.Width += 1;

                DrawGlyphEventArgs e1 = new DrawGlyphEventArgs(g, gl, bounds, LiteralFont, gl.State, 0, 0);
                gl.DrawOnlyBackground(e1);

                // After this and the next shift the text rectangle ends at X +2, Width -2 against
                // the original bounds. The caller gets these bounds back through ref.
                bounds.Y += 1;
                bounds.Height -= 1;

                bounds.X += 6;
                bounds.Width -= 6;

                // The background is already painted, so the second pass skips it and draws only
                // the text.
                e1 = new DrawGlyphEventArgs(g, gl, bounds, LiteralFont, gl.State | DrawGlyphState.SkipRenderingBackground | DrawGlyphState.Printing, 0, 0);
                Glyph.DrawString(e1, e1.Font, gl.Text, bounds, e1.ForeColor, e1.ForeBrush, gl.LiteralBackColor, gl.LiteralBackBrush, DrawTextFlags.VCenter | DrawTextFlags.SingleLine | DrawTextFlags.NoClip | DrawTextFlags.NoPrefix, false, gl.SelectionIndex, gl.SelectionLength, gl.HighlightColor, gl.HighlightTextColor);
            }
		}
        public static void DrawNumberText(string value, Graphics g, ref Rectangle bounds)
        {
			// Negative infinity is drawn as the minus image, then the image also used for positive
			// infinity. The bounds advance by the minus spacing plus 28.
			if (value == IconCommand.NumberFormatInfo.NegativeInfinitySymbol)
			{
				bounds.X -= 15;
				GraphicsTheme.ImageList.Draw(g, bounds.X, bounds.Y, 85);
				bounds.X += 15;
				bounds.X += CharSpacing(value[0]);
				bounds.Width -= CharSpacing(value[0]);

				GraphicsTheme.ImageList.Draw(g, bounds.X - 10, bounds.Y, 21);
                bounds.X += 28;
                bounds.Width -= 28;

				return;
			}
			if (value == IconCommand.NumberFormatInfo.PositiveInfinitySymbol)
			{
				GraphicsTheme.ImageList.Draw(g, bounds.X - 10, bounds.Y, 21);
				bounds.X += 28;
				bounds.Width -= 28;

				return;
			}
            
            // The 15 pixel shift left is taken back after the loop, so each glyph is drawn 15
            // pixels to the left of where bounds end up. The net advance is the sum of the
            // character spacings.
            bounds.X -= 15;

            for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '.')
					GraphicsTheme.ImageList.Draw(g, bounds.X, bounds.Y, 10);
                else if (value[i] == '-')
                    GraphicsTheme.ImageList.Draw(g, bounds.X, bounds.Y, 85);
                else
					GraphicsTheme.ImageList.Draw(g, bounds.X, bounds.Y, 11 + (value[i] - '0'));

				// Example "1.5": 14 + 15 + 17 = 46 pixels, the same total that MeasureNumberText
				// returns.
				bounds.X += CharSpacing(value[i]);
				bounds.Width -= CharSpacing(value[i]);
            }

            bounds.X += 15;
		}


		static int CharSpacing(char ch)
		{
			if (ch == '.')
				return 15;
			else if (ch == '-')
				return 15;
			else if (ch >= '0' && ch <= ':')
				return Spacing[ch - '0'];

			// Any character with no special case advances by 18 pixels.
			return 18;
		}
		public static int MeasureNumberText(string value)
		{
			if (value == IconCommand.NumberFormatInfo.NegativeInfinitySymbol)
			{
				// Example: 15 + 15 + 11 = 41 pixels for negative infinity, and 26 for positive
				// infinity.
				return 15+CharSpacing('-') + 11 ;
			}
			if (value == IconCommand.NumberFormatInfo.PositiveInfinitySymbol)
			{               
				return 15 + 11;
			}

			int totalSpacing = 0;

            for (int i = 0; i < value.Length; i++)
            {
				totalSpacing += CharSpacing(value[i]);
            }
			return totalSpacing;
		}
        public static int MeasureLiteral(string value, Graphics g)
        {
            if (value.Length > 0)
            {
                LiteralCommand lit;
                int intval;
                float singleval;
                double doubleval;

                // Unlike DrawLiteral, these parses use the current culture, so the chosen literal
                // type can depend on the user's number format.
                if (value == "-∞" || value == NumberFormatInfo.CurrentInfo.NegativeInfinitySymbol || value == "-Infinity")
                    lit = new LiteralCommand("-∞", LiteralType.Single, LiteralType.Single);
                else if (value == "∞" || value == NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol || value == "Infinity")
                    lit = new LiteralCommand("∞", LiteralType.Single, LiteralType.Single);
                else if (int.TryParse(value, out intval))
                    lit = new LiteralCommand(value, LiteralType.Int, LiteralType.Int);
                else if (float.TryParse(value, out singleval))
                    lit = new LiteralCommand(value, LiteralType.Single, LiteralType.Single);
                else if (double.TryParse(value, out doubleval))
                    lit = new LiteralCommand(value, LiteralType.Double, LiteralType.Double);
                else
                    lit = new LiteralCommand(value, LiteralType.String, LiteralType.String);

                LiteralGlyph gl = (LiteralGlyph)GlyphFactory.CreateInstance(lit);
                gl.Font = NumericGlyphHelper.LiteralFont;
                float w2 = (float)gl.MeasureGlyphExact(g);

                // Precedence adds 6 / EditorGridWidth to the width before rounding up. Example: a
                // width of 40.2 with a grid width of 12 gives 40.7, which becomes 41. Empty text
                // gives 0.
                return (int)Math.Ceiling(w2 + 6d / gl.EditorGridWidth);
            }

			return 0;
        }
        #endregion
    }
}
