/*
 * Translates between XML strings and a fixed set of enum values and Color used by icons.
 * FromXMLString compares the requested type with each supported type in turn and maps the string
 * through a switch; XMLStringFor does the reverse, choosing its branch by the given type. Both
 * return false and leave the output null when the type is not handled or when the string or value
 * has no case. Names match case-sensitively. Not every string round-trips, because several strings
 * read as one value, which is written back under a single name.
 */
using System;
using System.Drawing;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Converts icon-related values to and from their XML string form.
	/// </summary>
	public class IconTypeConverter : IXmlCustomTypeConverter
	{
		public IconTypeConverter()
		{
		}

		public bool FromXMLString(Type type, string xmlString, out object value)
		{
			// Set first so that every false return leaves value null.
			value = null;

			// Types are compared for exact equality, so a derived or nullable type matches no
			// branch.
			if (type.Equals(typeof(IconDirection)))
			{
				switch (xmlString)
				{
					case "StartEnd":
						value = IconDirection.StartEnd;
						return true;
					case "Start":
						value = IconDirection.Start;
						return true;
					case "End":
						value = IconDirection.End;
						return true;
				}
			}

			if (type.Equals(typeof(StringAlignment)))
			{
				switch (xmlString)
				{
					case "Far":
						value = StringAlignment.Far;
						return true;
					case "Near":
						value = StringAlignment.Near;
						return true;
					case "Center":
						value = StringAlignment.Center;
						return true;
				}
			}

			if (type.Equals(typeof(LogicalOperator)))
			{
				switch (xmlString)
				{
					// Both the long and the short names are read, but XMLStringFor writes only the
					// short ones, Or and And.
					case "LogicalOr":
					case "Or":
						value = LogicalOperator.LogicalOr;
						return true;
					case "LogicalAnd":
					case "And":
						value = LogicalOperator.LogicalAnd;
						return true;
				}
			}

			if (type.Equals(typeof(LiteralType)))
			{
				switch (xmlString)
				{
					// The XML names differ from the enum names: Integer maps to Int32, and Real
					// and Float both map to Single, which is written back as Float. Real can
					// therefore be read but is never written.
					case "Integer":
						value = LiteralType.Int32;
						return true;
					case "String":
						value = LiteralType.String;
						return true;
					case "Real":
						value = LiteralType.Single;
						return true;
					case "Double":
						value = LiteralType.Double;
						return true;
					case "Char":
						value = LiteralType.Char;
						return true;
					case "Float":
						value = LiteralType.Single;
						return true;
				}
			}

			if (type.Equals(typeof(Color)))
			{
				// There is no switch here: any string goes to ColorTranslator.FromHtml, which
				// reads forms such as #FF0000 or a known color name and throws on text it cannot
				// parse, instead of returning false.
				value = ColorTranslator.FromHtml(xmlString);
				return true;
			}

			if (type.Equals(typeof(MouseButtonsEnum)))
			{
				switch (xmlString)
				{
					case "Left":
						value = MouseButtonsEnum.Left;
						return true;
					case "Right":
						value = MouseButtonsEnum.Right;
						return true;
					case "None":
						value = MouseButtonsEnum.None;
						return true;
					case "Any":
						value = MouseButtonsEnum.Any;
						return true;
					case "Middle":
						value = MouseButtonsEnum.Middle;
						return true;
					case "XButton1":
						value = MouseButtonsEnum.XButton1;
						return true;
					case "XButton2":
						value = MouseButtonsEnum.XButton2;
						return true;
				}
			}

			// Each Number member has a string of the same name, so these mappings round-trip.
			if (type.Equals(typeof(Number)))
			{
				switch (xmlString)
				{
					case "Infinity":
						value = Number.Infinity;
						return true;
					case "Zero":
						value = Number.Zero;
						return true;
					case "One":
						value = Number.One;
						return true;
					case "Two":
						value = Number.Two;
						return true;
					case "Three":
						value = Number.Three;
						return true;
					case "Four":
						value = Number.Four;
						return true;
					case "Five":
						value = Number.Five;
						return true;
					case "Six":
						value = Number.Six;
						return true;
					case "Seven":
						value = Number.Seven;
						return true;
					case "Eight":
						value = Number.Eight;
						return true;
					case "Nine":
						value = Number.Nine;
						return true;
					case "Dot":
						value = Number.Dot;
						return true;
					case "Mantissa":
						value = Number.Mantissa;
						return true;
				}
			}

			// Returned both for an unsupported type and for an unknown string of a supported type.
			return false;
		}

		/// <summary>
		/// typeIfNull picks the branch, not the runtime type of value. Each branch unboxes value to
		/// that type, so a null value throws NullReferenceException and a value of another type
		/// throws InvalidCastException.
		/// </summary>
		public bool XMLStringFor(Type typeIfNull, object value, out string xmlString)
		{
			xmlString = null;

			if (typeIfNull.Equals(typeof(IconDirection)))
			{
				switch ((IconDirection)value)
				{
					case IconDirection.Start:
						xmlString = "Start";
						return true;
					case IconDirection.End:
						xmlString = "End";
						return true;
					case IconDirection.StartEnd:
						xmlString = "StartEnd";
						return true;
				}
			}

			if (typeIfNull.Equals(typeof(StringAlignment)))
			{
				switch ((StringAlignment)value)
				{
					case StringAlignment.Far:
						xmlString = "Far";
						return true;
					case StringAlignment.Near:
						xmlString = "Near";
						return true;
					case StringAlignment.Center:
						xmlString = "Center";
						return true;
				}
			}

			if (typeIfNull.Equals(typeof(LogicalOperator)))
			{
				switch ((LogicalOperator)value)
				{
					case LogicalOperator.LogicalOr:
						xmlString = "Or";
						return true;
					case LogicalOperator.LogicalAnd:
						xmlString = "And";
						return true;
				}
			}

			if (typeIfNull.Equals(typeof(MouseButtonsEnum)))
			{
				MouseButtonsEnum buttons = (MouseButtonsEnum)value;
				switch (buttons)
				{
					case MouseButtonsEnum.None:
						xmlString = "None";
						return true;
					case MouseButtonsEnum.Left:
						xmlString = "Left";
						return true;
					case MouseButtonsEnum.Right:
						xmlString = "Right";
						return true;
					case MouseButtonsEnum.Middle:
						xmlString = "Middle";
						return true;
					case MouseButtonsEnum.XButton1:
						xmlString = "XButton1";
						return true;
					case MouseButtonsEnum.XButton2:
						xmlString = "XButton2";
						return true;
				}
				// Any is tested after the switch. If its numeric value equals a listed member,
				// that member's name is written instead of "Any".
				if (buttons == MouseButtonsEnum.Any)
				{
					xmlString = "Any";
					return true;
				}
			}

			if (typeIfNull.Equals(typeof(LiteralType)))
			{
				switch ((LiteralType)value)
				{
					case LiteralType.Char:
						xmlString = "Char";
						return true;
					case LiteralType.Double:
						xmlString = "Double";
						return true;
					case LiteralType.Int32:
						xmlString = "Integer";
						return true;
					case LiteralType.Single:
						xmlString = "Float";
						return true;
					case LiteralType.String:
						xmlString = "String";
						return true;
				}
			}

			if (typeIfNull.Equals(typeof(Color)))
			{
				// ToHtml writes a known color by its name and any other color as #RRGGBB, dropping
				// alpha, so a translucent color does not survive the round trip.
				xmlString = ColorTranslator.ToHtml((Color)value);
				return true;
			}

			if (typeIfNull.Equals(typeof(Number)))
			{
				switch ((Number)value)
				{
					case Number.Infinity:
						xmlString = "Infinity";
						return true;
					case Number.Zero:
						xmlString = "Zero";
						return true;
					case Number.One:
						xmlString = "One";
						return true;
					case Number.Two:
						xmlString = "Two";
						return true;
					case Number.Three:
						xmlString = "Three";
						return true;
					case Number.Four:
						xmlString = "Four";
						return true;
					case Number.Five:
						xmlString = "Five";
						return true;
					case Number.Six:
						xmlString = "Six";
						return true;
					case Number.Seven:
						xmlString = "Seven";
						return true;
					case Number.Eight:
						xmlString = "Eight";
						return true;
					case Number.Nine:
						xmlString = "Nine";
						return true;
					case Number.Dot:
						xmlString = "Dot";
						return true;
					case Number.Mantissa:
						xmlString = "Mantissa";
						return true;
				}
			}

			// Also reached for an enum value that has no case, such as one cast from an undefined
			// number.
			return false;
		}
	}
}
