/*
 * Collects numerals one at a time into a single static string shared by all callers and turns it
 * into a typed LiteralCommand. Callers add numerals with AddNumeral and read the literal with
 * ExpandAsLiterals. Expanding does not reset the text, so Clear must be called before starting the
 * next number.
 */
using System;
using System.Globalization;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.Baltie4.IconCode
{
    public static class LoadNumeralsAsLiteralsHelper
    {
        private static String value = null;

        /// <summary>
        /// The first numeral after Clear starts from an empty string; enum values without a case
        /// append nothing.
        /// </summary>
        public static void AddNumeral(Number numeral)
        {
            if (value == null)
            {
                value = String.Empty;
            }

            switch (numeral)
            {
                case Number.Dot:
                    value = value + ".";
                    break;
                case Number.Zero:
                    value = value + "0";
                    break;
                case Number.One:
                    value = value + "1";
                    break;
                case Number.Two:
                    value = value + "2";
                    break;
                case Number.Three:
                    value = value + "3";
                    break;
                case Number.Four:
                    value = value + "4";
                    break;
                case Number.Five:
                    value = value + "5";
                    break;
                case Number.Six:
                    value = value + "6";
                    break;
                case Number.Seven:
                    value = value + "7";
                    break;
                case Number.Eight:
                    value = value + "8";
                    break;
                case Number.Nine:
                    value = value + "9";
                    break;
                case Number.Infinity:
                    // Appends the character for code point 8734, the same text ExpandAsLiterals
                    // uses for infinity literals.
                    value = value + char.ConvertFromUtf32(8734);
                    break;
                case Number.Mantissa:
                    value = value + "E";
                    break;
            }
        }

        public static void Clear()
        {
            value = null;
        }

        /// <summary>
        /// Tries the types in the order Int32, Single, Double, String: "12" gives Int32, and
        /// "99999999999", too large for Int32, gives Single. Text equal to the format info's
        /// infinity symbols yields an Int32 literal written with the code point 8734 character,
        /// with a leading "-" when negative. If nothing was added since Clear, value is null, all
        /// parses fail and a String literal is built from null.
        /// </summary>
        public static LiteralCommand ExpandAsLiterals()
        {
            LiteralCommand result;
            if (value == IconCommand.NumberFormatInfo.NegativeInfinitySymbol)
            {
                result = new LiteralCommand("-" + char.ConvertFromUtf32(8734), LiteralType.Int32, LiteralType.Int32);
            }
            else if (value == IconCommand.NumberFormatInfo.PositiveInfinitySymbol)
            {
                result = new LiteralCommand(char.ConvertFromUtf32(8734), LiteralType.Int32, LiteralType.Int32);
            }
            else
            {
                int i;
                if (int.TryParse(value, NumberStyles.Integer, IconCommand.NumberFormatInfo, out i))
                {
                    result = new LiteralCommand(value, LiteralType.Int32, LiteralType.Int32);
                }
                else
                {
                    double d;
                    float f;
                    if (float.TryParse(value, NumberStyles.Float, IconCommand.NumberFormatInfo, out f))
                    {
                        result = new LiteralCommand(value, LiteralType.Single, LiteralType.Single);
                    }
                    else if (double.TryParse(value, NumberStyles.Float, IconCommand.NumberFormatInfo, out d))
                    {
                        result = new LiteralCommand(value, LiteralType.Double, LiteralType.Double);
                    }
                    else
                    {
                        result = new LiteralCommand(value, LiteralType.String, LiteralType.String);
                    }
                }
            }
            return result;
        }
    }
}
