using System;

using System.Text;
using System.Globalization;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// The second half of the Visual Basic formatter: operator symbols, and the values that are
	/// not plain numbers (characters, decimals, pointers, enums and arrays).
	/// </summary>
	sealed partial class VisualBasicFormatter
	{
		/// <summary>
		/// Visual Basic has no increment or decrement operators, so those throw. true and false
		/// are overloaded as IsTrue and IsFalse.
		/// </summary>
		public string FormatOperatorSymbol(OperatorSymbol op)
		{
			switch (op)
			{
				case OperatorSymbol.Plus :
					return "+";
				case OperatorSymbol.Minus :
					return "-";
				case OperatorSymbol.LogicalNot :
				case OperatorSymbol.OnesComplement :
					return "Not";
				case OperatorSymbol.True :
					return "IsTrue";
				case OperatorSymbol.False :
					return "IsFalse";
				case OperatorSymbol.Multiply :
					return "*";
				case OperatorSymbol.Division :
					return "/";
				case OperatorSymbol.Modulus :
					return "Mod";
				case OperatorSymbol.BitwiseAnd :
					return "And";
				case OperatorSymbol.BitwiseOr :
					return "Or";
				case OperatorSymbol.ExclusiveOr :
					return "Xor";
				case OperatorSymbol.LeftShift :
					return "<<";
				case OperatorSymbol.RightShift :
					return ">>";
				case OperatorSymbol.Equality :
					return "=";
				case OperatorSymbol.Inequality :
					return "<>";
				case OperatorSymbol.GreaterThan :
					return ">";
				case OperatorSymbol.GreaterThanOrEqual :
					return ">=";
				case OperatorSymbol.LessThan :
					return "<";
				case OperatorSymbol.LessThanOrEqual :
					return "<=";
				default :
					throw new NotSupportedException(op.ToString());
			}
		}

		/// <summary>
		/// A character literal is quoted and followed by c, with a quote doubled ("""c). Control
		/// characters, surrogates and the hexadecimal form have no literal and use ChrW.
		/// </summary>
		public string FormatValue(char value, bool hexadecimal)
		{
			if (hexadecimal)
				return "ChrW(&H" + ((int)value).ToString("X", numberFormatInfo) + ")";
			if (value == '"')
				return "\"\"\"\"c";
			if (Char.IsControl(value) || Char.IsSurrogate(value) || value == '\x2028' || value == '\x2029')
				return "ChrW(" + ((int)value).ToString(numberFormatInfo) + ")";
			return "\"" + value.ToString() + "\"c";
		}

		/// <summary>
		/// The D suffix keeps the literal a Decimal.
		/// </summary>
		public string FormatValue(decimal value)
		{
			return value.ToString(numberFormatInfo) + "D";
		}

		public string FormatValue(IntPtr value)
		{
			long longValue = value.ToInt64();

			if (longValue == 0)
				return "System.IntPtr.Zero";
			else
				return "New System.IntPtr(" + FormatValue(longValue) + ")";
		}

		/// <summary>
		/// Flag combinations are joined with Or, e.g. "E.A Or E.B"; bits with no name are written
		/// as a number.
		/// </summary>
		public string FormatValue(Enum value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			string[] named = value.ToString().Split(',');
			StringBuilder result = new StringBuilder();

			for (int i = 0; i < named.Length; i++)
			{
				string part = named[i].Trim();
				if (part.Length == 0)
					continue;
				if (result.Length > 0)
					result.Append(" Or ");
				if (!char.IsDigit(part[0]) && part[0] != '-')
				{
					result.Append(value.GetType().Name);
					result.Append('.');
				}
				result.Append(part);
			}

			return result.ToString();
		}

		public string FormatValue(Array value)
		{
			return FormatValue(value, false);
		}

		/// <summary>
		/// An array is written as an array creation, e.g. int[]{1,2} becomes "New Integer() {1, 2}"
		/// and a null array "Nothing". Only arrays of strings, decimals and primitives are accepted.
		/// </summary>
		public string FormatValue(Array value, bool hexadecimal)
		{
			if (value == null)
				return FormatValue((object)null);

			Type elementType = value.GetType().GetElementType();
			StringBuilder b = new StringBuilder();

			b.Append("New ");
			if (!IsLiteralType(elementType))
				throw new NotSupportedException("Cannot format value of type " + elementType.FullName);
			b.Append(Utility.Format(LanguageManager.VisualBasicLanguage.BuiltinTypes.GetBuiltinTypeFromSystemType(elementType).Value, false, null, true));
			b.Append("() {");

			int ctItems = 0;
			foreach (object item in value)
			{
				if (ctItems++ != 0)
					b.Append(", ");
				b.Append(FormatValue(item, hexadecimal));
			}

			b.Append("}");
			return b.ToString();
		}

		/// <summary>
		/// Must agree with what FormatValue(object, bool) accepts: null (Nothing), strings,
		/// decimals and the primitive types. Enums and pointers are not accepted.
		/// </summary>
		public bool CanFormatValue(object value)
		{
			return value == null || IsLiteralType(value.GetType());
		}

		/// <summary>
		/// Also accepts arrays of those types, which FormatValue(Array) writes.
		/// </summary>
		public bool CanFormatValue(Type type)
		{
			if (type == null)
				return true;
			if (type.IsArray)
				return IsLiteralType(type.GetElementType());
			return IsLiteralType(type);
		}

		private static bool IsLiteralType(Type type)
		{
			return type.Equals(typeof(string))
				|| type.Equals(typeof(decimal))
				|| (type.IsPrimitive && type != typeof(IntPtr) && type != typeof(UIntPtr));
		}
	}
}
