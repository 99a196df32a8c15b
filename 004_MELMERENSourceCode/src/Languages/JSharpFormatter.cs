/*
 * Turns code-model values into J#-style source text: scope braces, operator symbols, modifier
 * keywords, attribute targets, formal parameter lists, argument lists and literal values. Most
 * methods are independent lookups from an enum value to a keyword string, and each keyword string
 * carries its own trailing space so callers can concatenate them. Parameter-list methods build on
 * the single-parameter methods, and literal formatting funnels through FormatValue(object, bool),
 * which dispatches on the runtime type. All numeric text is produced with one shared
 * NumberFormatInfo built in the static constructor, so the output does not depend on the current
 * thread culture.
 */
using System;
using System.Text;
using System.Globalization;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.Localization;

namespace MELMEREN.SourceCode.Languages
{
  [Serializable]
	internal sealed class JSharpFormatter : ILanguageFormatter
  {
    /// <summary>
    /// Callers can create their own instances, but Instance hands out one shared formatter; the
    /// class keeps no per-instance state, so either kind behaves the same.
    /// </summary>
    public JSharpFormatter()
		{
		}

    #region ILanguageFormatter Member

    /// <summary>
    /// The scope kind is ignored; every scope opens with a brace, and FormatCloseScope likewise
    /// always closes with one.
    /// </summary>
    public string FormatOpenScope(ScopeType scopeType)
    {
      return "{";
    }

    public string FormatCloseScope(ScopeType scopeType)
    {
      return "}";
    }

		/// <summary>
		/// Created lazily on the first read and then kept in the static instance field for every
		/// later caller.
		/// </summary>
		public static ILanguageFormatter Instance
		{
			get
			{
				if (instance == null)
					instance = new JSharpFormatter();

				return instance;
			}
		}
		#endregion

		/// <summary>
		/// Unary and binary symbols share one switch; True and False come out as the words "true"
		/// and "false". Any symbol not listed, for example conversion operators, throws
		/// ArgumentOutOfRangeException naming "op".
		/// </summary>
		public string FormatOperatorSymbol(OperatorSymbol op)
		{
			switch (op)
			{
				case OperatorSymbol.Addition:
					return "+";
				case OperatorSymbol.Subtraction:
					return "-";
				case OperatorSymbol.Decrement:
					return "--";
				case OperatorSymbol.False:
					return "false";
				case OperatorSymbol.Increment:
					return "++";
				case OperatorSymbol.LogicalNot:
					return "!";
				case OperatorSymbol.OnesComplement:
					return "~";
				case OperatorSymbol.True:
					return "true";
				case OperatorSymbol.BitwiseAnd:
					return "&";
				case OperatorSymbol.BitwiseOr:
					return "|";
				case OperatorSymbol.Division:
					return "/";
				case OperatorSymbol.Equality:
					return "==";
				case OperatorSymbol.ExclusiveOr:
					return "^";
				case OperatorSymbol.GreaterThan:
					return ">";
				case OperatorSymbol.GreaterThanOrEqual:
					return ">=";
				case OperatorSymbol.Inequality:
					return "!=";
				case OperatorSymbol.LeftShift:
					return "<<";
				case OperatorSymbol.LessThan:
					return "<";
				case OperatorSymbol.LessThanOrEqual:
					return "<=";
				case OperatorSymbol.Modulus:
					return "%";
				case OperatorSymbol.Multiply:
					return "*";
				case OperatorSymbol.RightShift:
					return ">>";

				default:
					throw new ArgumentOutOfRangeException("op");
			}
		}

		public string FormatFixedFormalParameter(IFixedFormalParameter par, bool includeNames)
		{
			return FormatFixedFormalParameter(par, includeNames, false);
		}

		/// <summary>
		/// The text is built as access prefix, then type, then name; for example, a ref parameter
		/// named count gives "ref " followed by the formatted type and " count". The type is
		/// formatted against the J# built-in type table, and shortTypeNames is passed inverted as
		/// the full-name switch.
		/// </summary>
		public string FormatFixedFormalParameter(IFixedFormalParameter par, bool includeNames, bool shortTypeNames)
		{
			string s = FormatParameterAccess(par.Access.Value);

      s += Utility.Format(par.Type.Value, !shortTypeNames, LanguageManager.JSharpLanguage.BuiltinTypes, true);

			if (includeNames)
				s += ' ' + par.Name.Value;

			return s;
		}
    #region ILanguageFormatter Member

    public string FormatArrayFormalParameter(IArrayFormalParameter par, bool includeNames)
    {
      return FormatArrayFormalParameter(par, includeNames, false);
    }
    #endregion

    public string FormatValue(System.IntPtr value)
		{
			return "new System.IntPtr(" + FormatValue(value.ToInt64()) + ")";
		}

    /// <summary>
    /// Enum.ToString writes a combination of flags as comma-separated names, so the text is split
    /// and rejoined with " | ", and each name is qualified with the enum's short type name. For
    /// example, for a flags enum E, "A, B" becomes "E.A | E.B". A segment that starts with a digit
    /// is written unqualified, so an undefined value 5 stays "5".
    /// </summary>
    public string FormatValue(System.Enum value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			string s = value.ToString();
			string[] statements = s.Split(',');
			StringBuilder sb = new StringBuilder();

			for (int i = 0, end = statements.Length; i < end; i++)
			{
				// Empty segments, which only appear around stray commas, are skipped.
				if (statements[i].Length > 0)
				{
					if (i != 0)
						sb.Append(" | ");

					if (!char.IsDigit(statements[i][0]))
					{
						sb.Append(value.GetType().Name);
						sb.Append('.');
						sb.Append(statements[i].Trim());
					}
					else
						sb.Append(statements[i].Trim());
				}
			}

			return sb.ToString();
		}
		/// <summary>
		/// Always begins with "params " because the array parameter is the trailing variadic one;
		/// it has no ref or out access to add.
		/// </summary>
		public string FormatArrayFormalParameter(IArrayFormalParameter par, bool includeNames, bool shortTypeNames)
		{
			string s = string.Empty;

			s += "params ";

      s += Utility.Format(par.Type.Value, !shortTypeNames, LanguageManager.JSharpLanguage.BuiltinTypes, true);

			if (includeNames)
				s += ' ' + par.Name.Value;

			return s;
		}

		public string FormatFormalParameterList(IFormalParameterList parList, bool includeNames, bool spaceSeparation)
		{
			return FormatFormalParameterList(parList, includeNames, spaceSeparation, false);
		}

		/// <summary>
		/// Fixed parameters come first, then the optional array parameter. A separator is added
		/// only once something has already been written, so an empty fixed list followed by an
		/// array parameter produces no leading comma. For example, fixed "int a" plus a params
		/// parameter, with spacing, gives "int a, params " followed by its type and name.
		/// </summary>
		public string FormatFormalParameterList(IFormalParameterList parList, bool includeNames, bool spaceSeparation, bool shortTypeNames)
		{
			StringBuilder sb = new StringBuilder();

			IFixedFormalParameter[] pars = new IFixedFormalParameter[parList.FixedParameters.Count];
			parList.FixedParameters.CopyTo(pars, 0);

			for (int i = 0; i < pars.Length; i++)
			{
				if (sb.Length > 0)
					sb.Append(spaceSeparation ? ", " : ",");
        sb.Append(FormatFixedFormalParameter(pars[i], includeNames, shortTypeNames));
      }

			if (parList.ArrayParameter != null)
			{
				if (sb.Length > 0)
					sb.Append(spaceSeparation ? ", " : ",");

				sb.Append(FormatArrayFormalParameter(parList.ArrayParameter, includeNames, shortTypeNames));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Unlike the overload above, the separator here depends on the index rather than the
		/// builder length, so every item after the first is preceded by a comma.
		/// </summary>
		public string FormatFormalParameterList(ICodeCompletionParameters parList, bool includeNames, bool spaceSeparation, bool shortTypeNames)
		{
			if (parList == null)
        throw new ArgumentNullException("parList");

			StringBuilder sb = new StringBuilder();

			for (int i = 0, end = parList.Count; i < end; i++)
			{
				if (i > 0)
					sb.Append(spaceSeparation ? ", " : ",");

        sb.Append(FormatFormalParameter(parList[i], includeNames, shortTypeNames));
			}

			return sb.ToString();
		}

    public string FormatFormalParameter(ICodeCompletionObject par, bool includeNames, bool shortTypeNames)
    {
      if (par == null)
        throw new ArgumentNullException("par");

      string s;

      CodeCompletionAdditionals additionals = par.Additionals;
      // ParamArray is tested first, so it wins over ref/out. Within RefOutProperty, a parameter
      // that is also ReadWriteProperty is written as "ref ", and otherwise as "out ".
      if ((additionals & CodeCompletionAdditionals.ParamArray) != 0)
        s = "params ";
      else if ((additionals & CodeCompletionAdditionals.RefOutProperty) != 0)
        s = ((additionals & CodeCompletionAdditionals.ReadWriteProperty) != 0) ? "ref " : "out ";
      else
        s = string.Empty;

      s += Utility.Format(par.Type, !shortTypeNames, LanguageManager.JSharpLanguage.BuiltinTypes, true);

      if (includeNames)
        s += ' ' + par.Name;

      return s;
    }
    /// <summary>
    /// Only Abstract, OverrideSealed and Virtual produce a keyword, with OverrideSealed written as
    /// "final ". Override, Static and External fall through to an empty string.
    /// </summary>
    public string FormatVirtualityModifier(CodeLinkage value)
		{
			switch (value)
			{
				case CodeLinkage.Abstract:
					return "abstract ";

				case CodeLinkage.Override:
					return string.Empty;

				case CodeLinkage.OverrideSealed:
					return "final ";

				case CodeLinkage.Virtual:
					return "virtual ";
			}

			return string.Empty;
		}
		/// <summary>
		/// Targets are written as a dotted prefix with a trailing space, e.g. Field gives ".field
		/// ". Default gives no prefix, and any unlisted value throws ArgumentOutOfRangeException.
		/// </summary>
		public string FormatAttributeTarget(MELMEREN.CodeCompletion.AttributeTarget value)
		{
			switch (value)
			{
        case MELMEREN.CodeCompletion.AttributeTarget.Event:
					return ".event ";

				case MELMEREN.CodeCompletion.AttributeTarget.Field:
					return ".field ";

				case MELMEREN.CodeCompletion.AttributeTarget.Method:
					return ".method ";

				case MELMEREN.CodeCompletion.AttributeTarget.Param:
					return ".param ";

				case MELMEREN.CodeCompletion.AttributeTarget.Property:
					return ".property ";

				case MELMEREN.CodeCompletion.AttributeTarget.Return:
					return ".return ";

				case MELMEREN.CodeCompletion.AttributeTarget.Type:
					return ".type ";

				case MELMEREN.CodeCompletion.AttributeTarget.TypeVariable:
					return ".typevar ";

				case MELMEREN.CodeCompletion.AttributeTarget.Assembly:
					return ".assembly ";

				case MELMEREN.CodeCompletion.AttributeTarget.Module:
					return ".module ";

        case MELMEREN.CodeCompletion.AttributeTarget.Default:
          return string.Empty;

        default:
					throw new ArgumentOutOfRangeException();
			}
		}
		/// <summary>
		/// Only Abstract and Sealed produce a keyword. Normal, and Static, yield an empty string.
		/// </summary>
		public string FormatInheritanceModifier(ClassInheritance value)
		{
			switch (value)
			{
				case ClassInheritance.Abstract:
					return "abstract ";

				case ClassInheritance.Sealed:
					return "sealed ";
			}

			return string.Empty;
		}
		/// <summary>
		/// ReadOnly is written as "final " and Constant as "const ". Volatile, WriteOnly and None
		/// give an empty string.
		/// </summary>
		public string FormatFieldModifier(FieldModifier value)
		{
			switch (value)
			{
				case FieldModifier.ReadOnly:
          return "final ";

        case FieldModifier.Constant:
          return "const ";
			}

			return string.Empty;
		}
		/// <summary>
		/// Any value not matched here, including an explicit public access, falls back to "public
		/// ".
		/// </summary>
		public string FormatAccessModifier(MemberAccess value)
		{
			switch (value)
			{
				case MemberAccess.Private:
					return "private ";

				case MemberAccess.Protected:
					return "protected ";

				case MemberAccess.Internal:
					return "internal ";

				case MemberAccess.ProtectedInternal:
					return "internal protected ";
			}

			return "public ";
		}
		/// <summary>
		/// The backslash is replaced first so that the backslashes added by the later replacements
		/// are not doubled again. For example, a quote, a tab and a backslash come out as \" , \t
		/// and \\ inside surrounding quotes. The value must not be null; FormatValue(object)
		/// handles null before it gets here.
		/// </summary>
		public string FormatValue(string value)
		{
			return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t").Replace("\0", "\\000") + "\"";
		}
		public string FormatValue(bool value)
		{
			if (value)
				return "true";
			else
				return "false";
		}
    /// <summary>
    /// The single-argument overloads all forward to the two-argument forms with hexadecimal set to
    /// false.
    /// </summary>
    public string FormatValue(char value)
    {
      return FormatValue(value, false);
    }

    public string FormatValue(byte value)
		{
      return FormatValue(value, false);
		}

    public string FormatValue(sbyte value)
    {
      return FormatValue(value, false);
    }

    public string FormatValue(object value)
    {
      return FormatValue(value, false);
    }

		public string FormatValue(short value)
		{
      return FormatValue(value, false);
		}

		public string FormatValue(int value)
		{
      return FormatValue(value, false);
		}

		public string FormatValue(long value)
		{
      return FormatValue(value, false);
		}

		public string FormatValue(ushort value)
		{
      return FormatValue(value, false);
		}

		public string FormatValue(uint value)
		{
      return FormatValue(value, false);
		}

		public string FormatValue(ulong value)
		{
			return FormatValue(value, false);
		}

    /// <summary>
    /// Hexadecimal output is "0x" plus lowercase digits, e.g. 255 gives "0xff". A negative value
    /// shows its two's-complement bits, so -1 as an int gives "0xffffffff".
    /// </summary>
    public string FormatValue(short value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(int value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(long value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(ushort value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(uint value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(ulong value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(char value, bool hexadecimal)
    {
      if (hexadecimal)
        return "'\\u" + ((System.Int32)value).ToString("X4", numberFormatInfo) + "'";
      switch (value)
      {
        case '\'':
          return "'\\''";
        case '\\':
          return "'\\\\'";
        case (char)0x0009:
          return "'\\t'";
        case (char)0x000a:
          return "'\\n'";
        case (char)0x000d:
          return "'\\r'";
        case '\"':
          return "'\\\"'";
        case (char)0x0000:
          return @"'\0'";
        case (char)0x0085:
        case (char)0x0084:
        case (char)0x2028:
        case (char)0x2029:
          return "'\\u" + ((System.Int32)value).ToString("X4", CultureInfo.InvariantCulture) + "'";
        default:
          {
            if (char.IsSurrogate(value))
              return "'\\u" + ((System.Int32)value).ToString("X4", CultureInfo.InvariantCulture) + "'";

            return "'" + value.ToString(CultureInfo.InvariantCulture) + "'";
          }
      }
    }
    /// <summary>
    /// The "m" suffix keeps the literal a decimal; invariant culture guarantees a '.' separator,
    /// e.g. 2.5 gives "2.5m".
    /// </summary>
    public string FormatValue(decimal value)
    {
      return value.ToString(CultureInfo.InvariantCulture) + "m";
    }
    /// <summary>
    /// NaN and the infinities have no literal form, so they are written as the named double
    /// constants. Other values have no suffix, e.g. 0.25 gives "0.25".
    /// </summary>
    public string FormatValue(double value)
    {
      if (Double.IsNaN(value))
        return "double.NaN";
      if (Double.IsNegativeInfinity(value))
        return "double.NegativeInfinity";
      if (Double.IsPositiveInfinity(value))
        return "double.PositiveInfinity";
      return value.ToString(numberFormatInfo);
    }

    /// <summary>
    /// Same as the double case, but finite values get an "f" suffix, e.g. 1.5 gives "1.5f".
    /// </summary>
    public string FormatValue(float value)
    {
      if (Single.IsNaN(value))
        return "float.NaN";
      if (Single.IsNegativeInfinity(value))
        return "float.NegativeInfinity";
      if (Single.IsPositiveInfinity(value))
        return "float.PositiveInfinity";
      return value.ToString(numberFormatInfo) + "f";
    }

    public string FormatValue(byte value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    public string FormatValue(sbyte value, bool hexadecimal)
    {
      if (hexadecimal)
        return "0x" + value.ToString("x", numberFormatInfo);
      return value.ToString(numberFormatInfo);
    }

    /// <summary>
    /// A null value counts as formattable because FormatValue writes it as "null". Enums, IntPtr,
    /// string, decimal and non-pointer primitive types are accepted.
    /// </summary>
    public bool CanFormatValue(object value)
		{
			if (value == null)
				return true;

			Type type;
			type = value.GetType();

			return type.IsSubclassOf(typeof (Enum))
				|| (type == typeof (IntPtr))

				|| type.Equals(typeof (string))
				|| type.Equals(typeof (decimal))

				|| (!type.IsPointer && type.IsPrimitive);
		}

    /// <summary>
    /// Like CanFormatValue(object) for a type; an array type counts when its element type does.
    /// </summary>
    public bool CanFormatValue(Type type)
    {
      if (type == null)
        return true;
      if (type.IsArray)
        return CanFormatValue(type.GetElementType());
      return type.IsSubclassOf(typeof (Enum))
        || (type == typeof (IntPtr))
        || type.Equals(typeof (string))
        || type.Equals(typeof (decimal))
        || (!type.IsPointer && type.IsPrimitive);
    }

    public string FormatValue(Array value)
    {
      return FormatValue(value, false);
    }

    /// <summary>
    /// An array is written as an array creation, e.g. int[]{1,2} becomes "new int[]{1, 2}", and a
    /// null array as "null". Element types that cannot be formatted throw.
    /// </summary>
    public string FormatValue(Array value, bool hexadecimal)
    {
      if (value == null)
        return "null";

      // For an enum or IntPtr element type, the full CLR name is written. Other formattable
      // element types are mapped to the J# built-in type name. Array-of-array element types are
      // excluded even though CanFormatValue(Type) would accept them.
      Type elementType = value.GetType().GetElementType();
      StringBuilder b = new StringBuilder("new ");
      if (elementType == typeof(IntPtr) || elementType.IsSubclassOf(typeof(Enum)))
        b.Append(elementType.FullName);
      else if (CanFormatValue(elementType) && !elementType.IsArray)
        b.Append(Utility.Format(LanguageManager.JSharpLanguage.BuiltinTypes.GetBuiltinTypeFromSystemType(elementType).Value, false, null, true));
      else
        throw new NotSupportedException("Cannot format value of type " + elementType.FullName);
      b.Append("[]{");

      int ctItems = 0;
      // Each element goes back through FormatValue(object, bool), so a null string element is
      // written as "null" and the hex choice applies to every numeric element.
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
    /// Dispatch is by exact runtime type. Float, double, decimal, bool and string ignore the
    /// hexadecimal flag. Enums are checked last, via IsSubclassOf. An array passed as object is not
    /// routed to FormatValue(Array) and reaches the final NotSupportedException.
    /// </summary>
    public string FormatValue(object value, bool hexadecimal)
		{
			if (value == null)
				return "null";

			Type type;
			type = value.GetType();

			if (type == typeof(string))
				return FormatValue((string)value);
			if (type == typeof(sbyte))
        return FormatValue((sbyte)value, hexadecimal);
			if (type == typeof(byte))
        return FormatValue((byte)value, hexadecimal);
			if (type == typeof(float))
				return FormatValue((float)value);
			if (type == typeof(double))
				return FormatValue((double)value);
			if (type == typeof(decimal))
				return FormatValue((decimal)value);
			if (type == typeof(char))
				return FormatValue((char)value, hexadecimal);
			if (type == typeof(ulong))
				return FormatValue((ulong)value, hexadecimal);
			if (type == typeof(uint))
				return FormatValue((uint)value, hexadecimal);
			if (type == typeof(ushort))
				return FormatValue((ushort)value, hexadecimal);
			if (type == typeof(bool))
				return FormatValue((bool)value);
			if (type == typeof(long))
				return FormatValue((long)value, hexadecimal);
			if (type == typeof(int))
				return FormatValue((int)value, hexadecimal);
			if (type == typeof(short))
				return FormatValue((short)value, hexadecimal);
			if (type == typeof(IntPtr))
				return FormatValue((IntPtr)value);

      if (type.IsSubclassOf(typeof(Enum)))
      {
        return FormatValue((Enum)value);
      }

      throw new System.NotSupportedException("Cannot format value of type " + type.FullName);
		}
    /// <summary>
    /// The separators are pinned to "." and the group separators are emptied, so 1234.5 formats as
    /// "1234.5" under any thread culture and never contains grouping characters.
    /// </summary>
    static JSharpFormatter()
    {
      numberFormatInfo = new NumberFormatInfo();
      numberFormatInfo.NumberDecimalSeparator = ".";
      numberFormatInfo.CurrencyDecimalSeparator = ".";
      numberFormatInfo.CurrencyGroupSeparator = "";
      numberFormatInfo.NumberGroupSeparator = "";
      numberFormatInfo.PercentDecimalSeparator = ".";
      numberFormatInfo.PercentGroupSeparator = "";
    }
    public static System.Globalization.NumberFormatInfo NumberFormatInfo {
      get {
        return numberFormatInfo;
      }
    }
    /// <summary>
    /// Only Out and Ref produce a keyword; any other access yields an empty prefix, so the type
    /// follows directly.
    /// </summary>
    public string FormatParameterAccess(ParameterAccess typeDecl)
    {
      switch (typeDecl)
      {
        case ParameterAccess.Out:
          return "out ";
        case ParameterAccess.Ref:
          return "ref ";
        default:
          return string.Empty;
      }
    }
    /// <summary>
    /// Positional arguments come first, then named ones. firstPar becomes true after the first item
    /// of either list, so no separator precedes the first argument overall. With spacing,
    /// positional "1" and named Size with "2" give "1, Size= 2"; the space only follows the '='.
    /// Either collection may be null and is then skipped.
    /// </summary>
    public string FormatArguments(IPositionalParameterCollection posPars, INamedParameterCollection namedPars, bool spaceSeparation)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      bool firstPar = false;
      if (posPars != null)
      {
        IPositionalParameter[] pars = new IPositionalParameter[posPars.Count];
        posPars.CopyTo(pars, 0);
        for (int i = 0; i < pars.Length; i++)
        {
          if (firstPar)
            sb.Append(spaceSeparation ? ", " : ",");
          else
            firstPar = true;
          IPositionalParameter par = pars[i];
          sb.Append(par.Expression.Value);
        }
      }
      if (namedPars != null)
      {
        INamedParameter[] pars = new INamedParameter[namedPars.Count];
        namedPars.CopyTo(pars, 0);
        for (int i = 0; i < pars.Length; i++)
        {
          if (firstPar)
            sb.Append(spaceSeparation ? ", " : ",");
          else
            firstPar = true;
          INamedParameter par = pars[i];
          sb.Append(par.MemberName.Value);
          sb.Append(spaceSeparation ? "= " : "=");
          sb.Append(par.Expression.Value);
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// Only class scope adds "static "; every other scope contributes nothing.
    /// </summary>
    public string FormatMemberScope(MemberScope memberScope)
    {
      if (memberScope == MemberScope.Class)
      {
        return "static ";
      }
      return string.Empty;
    }

    /// <summary>
    /// Holds the shared formatter that the Instance getter creates on its first read.
    /// </summary>
    private static ILanguageFormatter instance;
    /// <summary>
    /// Set once by the static constructor and used for every numeric literal this class produces.
    /// </summary>
    private static System.Globalization.NumberFormatInfo numberFormatInfo;
  }
}
