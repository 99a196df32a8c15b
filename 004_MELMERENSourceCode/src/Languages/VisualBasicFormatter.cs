/*
 * Turns values, modifiers, scope endings and parameter or argument lists into Visual Basic source
 * text. One shared formatter is created lazily through Instance, which
 * VisualBasicLanguage.CreateFormatter hands out. The one-argument primitive overloads forward to
 * their two-argument forms with hexadecimal off. The object overload dispatches on the exact
 * runtime type back to those typed overloads. Modifier methods return keywords with a trailing
 * space, or an empty string when nothing is written, so callers can concatenate them directly. The
 * parameter-list methods join the strings built by the single-parameter methods.
 */
using System;

using System.Text;
using System.Globalization;

namespace MELMEREN.SourceCode.Languages
{
	[Serializable]
	sealed partial class VisualBasicFormatter : ILanguageFormatter
	{
		#region XFormatter Members

		/// <summary>
		/// Provides <see cref="NumberFormatInfo">NumberFormatInfo</see> 
		/// such that no thousand separator is used to format numbers.
		/// </summary>
		static NumberFormatInfo		numberFormatInfo;

		/// <summary>
		/// Holds the one formatter handed out by Instance; it stays null until that property is
		/// first read.
		/// </summary>
		static ILanguageFormatter			instance;

		/// <summary>
		/// Runs once before the type is first used, so the format object is ready before any
		/// FormatValue call reads it. Decimal separators become "." and group separators are
		/// emptied, so digit grouping and the decimal mark never depend on the current culture.
		/// </summary>
		static VisualBasicFormatter()
		{
			numberFormatInfo = new NumberFormatInfo();
			numberFormatInfo.NumberDecimalSeparator = ".";
			numberFormatInfo.CurrencyDecimalSeparator = ".";
			numberFormatInfo.CurrencyGroupSeparator = "";
			numberFormatInfo.NumberGroupSeparator = "";
			numberFormatInfo.PercentDecimalSeparator = ".";
			numberFormatInfo.PercentGroupSeparator = "";
		}

		/// <summary>
		/// Returns the shared object built by the static constructor rather than a copy, so changes
		/// made through it affect every later integer formatting call here.
		/// </summary>
		public static NumberFormatInfo NumberFormatInfo
		{
			get
			{
				return numberFormatInfo;
			}
		}

		#endregion XFormatter Members

		public static ILanguageFormatter Instance
		{
			get
			{
				// The outer null test skips the lock once the instance exists; the inner test,
				// inside the lock, stops two threads that both saw null from each creating an
				// instance.
				if (instance == null)
				{
					lock(typeof(VisualBasicFormatter))
					{
						if (instance == null)	instance = new VisualBasicFormatter();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// A null string is not turned into Nothing here; only the object overload maps null to
		/// Nothing.
		/// </summary>
		public string FormatValue(string value)
		{
			// Quotes are escaped by doubling them and backslashes are kept as they are; for
			// example a"b becomes "a""b".
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}

		public string FormatValue(bool value)
		{
			return value ? "True" : "False";
		}

		/// <summary>
		/// Writes decimal text by default; callers wanting the &amp;H form use the two-argument
		/// overloads.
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

		/// <summary>
		/// Uses the same dispatch as the two-argument object overload with hexadecimal off, so null
		/// still yields Nothing.
		/// </summary>
		public string FormatValue(Object value)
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


		public string FormatValue(short value, bool hexadecimal)
		{
			// Hexadecimal output uses lower-case digits with a "&H" prefix; negative values print
			// their two's-complement form, for example -1 as short gives "&Hffff".
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		public string FormatValue(int value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		public string FormatValue(long value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		public string FormatValue(ushort value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		public string FormatValue(uint value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		public string FormatValue(ulong value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		/// <summary>
		/// NaN and the infinities have no Visual Basic literal, so they are written as members of
		/// Double instead.
		/// </summary>
		public string FormatValue(double value)
		{
			if (Double.IsNaN(value))
			{
				return "Double.NaN";
			}

			if (Double.IsNegativeInfinity(value))
			{
				return "Double.NegativeInfinity";
			}

			if (Double.IsPositiveInfinity(value))
			{
				return "Double.PositiveInfinity";
			}

			// The round-trip "R" format with the invariant culture gives text that parses back to
			// the same double; for example 0.1 prints "0.1" and 1e20 prints "1E+20".
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		public string FormatValue(float value)
		{
			if (Single.IsNaN(value))
			{
				return "Single.NaN";
			}

			if (Single.IsNegativeInfinity(value))
			{
				return "Single.NegativeInfinity";
			}

			if (Single.IsPositiveInfinity(value))
			{
				return "Single.PositiveInfinity";
			}

			// Finite values use the general invariant format followed by the Single type
			// character, so 1.5f gives "1.5!". No round-trip specifier is used here, unlike the
			// double overload.
			return value.ToString(CultureInfo.InvariantCulture) + "!";
		}

		public string FormatValue(byte value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		/// <summary>
		/// Hexadecimal shows the two's-complement byte of a negative value, so -1 gives "&amp;Hff".
		/// </summary>
		public string FormatValue(sbyte value, bool hexadecimal)
		{
			return hexadecimal ? "&H"+value.ToString("x", numberFormatInfo) : value.ToString(numberFormatInfo);
		}

		/// <summary>
		/// Matches the exact runtime type, so a boxed enum or any unlisted type raises
		/// NotSupportedException with its full name. The string, float, double, decimal and bool
		/// branches pass no hexadecimal flag, so they never produce hex.
		/// </summary>
		public string FormatValue(Object value, bool hexadecimal)
		{
			if (value == null)
			{
				return "Nothing";
			}

			Type		t = value.GetType();

			if (t == typeof(string))
				return FormatValue((string)value);
			else if (t == typeof(sbyte))
				return FormatValue((sbyte)value, hexadecimal);
			else if (t == typeof(byte))
				return FormatValue((byte)value, hexadecimal);
			else if (t == typeof(float))
				return FormatValue((float)value);
			else if (t == typeof(double))
				return FormatValue((double)value);
			else if (t == typeof(decimal))
				return FormatValue((decimal)value);
			else if (t == typeof(char))
				return FormatValue((char)value, hexadecimal);
			else if (t == typeof(ulong))
				return FormatValue((ulong)value, hexadecimal);
			else if (t == typeof(uint))
				return FormatValue((uint)value, hexadecimal);
			else if (t == typeof(ushort))
				return FormatValue((ushort)value, hexadecimal);
			else if (t == typeof(bool))
				return FormatValue((bool)value);
			else if (t == typeof(long))
				return FormatValue((long)value, hexadecimal);
			else if (t == typeof(int))
				return FormatValue((int)value, hexadecimal);
			else if (t == typeof(short))
				return FormatValue((short)value, hexadecimal);
			else
				throw new NotSupportedException("Cannot format value of type "+t.FullName);
		}

		/// <summary>
		/// Visual Basic blocks have no opening token, so this returns an empty string for every
		/// scope type and only closing scopes produce text.
		/// </summary>
		public string FormatOpenScope(ScopeType scopeType)
		{
			return string.Empty;
		}

		public string FormatCloseScope(ScopeType scopeType)
		{
			// Maps each scope kind to its End statement. Constructors, destructors and type
			// constructors all share End Sub, and indexers share End Property with properties.
			// Unknown, Checked, Unchecked, Switch and Block give "End ???". A value outside the
			// listed cases raises NotSupportedException carrying its name.
			switch (scopeType)
			{
				case ScopeType.Unknown :
					return "End ???";
				case ScopeType.Namespace :
					return "End Namespace";
				case ScopeType.Class :
					return "End Class";
				case ScopeType.Structure :
					return "End Structure";
				case ScopeType.Interface :
					return "End Interface";
				case ScopeType.Enumeration :
					return "End Enum";
				case ScopeType.TypeConstructor :
					return "End Sub";
				case ScopeType.MethodProcedure :
					return "End Sub";
				case ScopeType.MethodFunction :
					return "End Function";
				case ScopeType.Constructor :
					return "End Sub";
				case ScopeType.Destructor :
					return "End Sub";
				case ScopeType.Indexer :
					return "End Property";
				case ScopeType.Property :
					return "End Property";
				case ScopeType.Event :
					return "End Event";
				case ScopeType.Delegate :
					return "End Delegate";
				case ScopeType.Checked :
					return "End ???";
				case ScopeType.Unchecked :
					return "End ???";
				case ScopeType.Catch :
					return "End Catch";
				case ScopeType.Try :
					return "End Try";
				case ScopeType.Switch :
					return "End ???";
				case ScopeType.Block :
					return "End ???";
				case ScopeType.Set :
					return "End Set";
				case ScopeType.Get :
					return "End Get";
				case ScopeType.Operator :
					return "End Operator";
				case ScopeType.Finally :
					return "End Finally";
				default :
					throw new NotSupportedException(scopeType.ToString());
			}
		}

		/// <summary>
		/// Out and Ref both become ByRef preceded by a marker attribute, and In becomes ByVal. Any
		/// other value adds nothing; every non-empty result ends with a space.
		/// </summary>
		public string FormatParameterAccess(ParameterAccess typeDecl)
		{
			switch (typeDecl)
			{
				case ParameterAccess.Out :
					return "<Out> ByRef ";
				case ParameterAccess.Ref :
					return "<Ref> ByRef ";
				case ParameterAccess.In :
					return "ByVal ";
				default :
					return "";
			}
		}

		/// <summary>
		/// OverrideSealed needs two keywords, giving "NotOverridable Overrides ". Any value not
		/// listed here returns an empty string.
		/// </summary>
		public string FormatVirtualityModifier(CodeLinkage value)
		{
			switch (value)
			{
				case CodeLinkage.Abstract :
					return "MustOverride ";
				case CodeLinkage.Override :
					return "Overrides ";
				case CodeLinkage.OverrideSealed :
					return "NotOverridable Overrides ";								
				case CodeLinkage.Virtual :
					return "Overridable ";
				default :
					return string.Empty;
			}
		}

		/// <summary>
		/// Produces the target prefix written before an attribute name. LocalVariable has no prefix
		/// and returns empty, while an unlisted value raises ArgumentOutOfRangeException.
		/// </summary>
		public string FormatAttributeTarget(MELMEREN.CodeCompletion.AttributeTarget value)
		{
			switch (value)
			{
				case MELMEREN.CodeCompletion.AttributeTarget.Event :
					return "Event: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Field :
					return "Field: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Method :
					return "Method: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Parameter :
					return "Param: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Property :
					return "Property: ";
				case MELMEREN.CodeCompletion.AttributeTarget.ReturnValue :
					return "Return: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Type :
					return "Type: ";
				case MELMEREN.CodeCompletion.AttributeTarget.TypeParameter :
					return "TypeVar: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Assembly:
					return "Assembly: ";
				case MELMEREN.CodeCompletion.AttributeTarget.Module:
					return "Module: ";
				case MELMEREN.CodeCompletion.AttributeTarget.LocalVariable:
					return string.Empty;
				default :
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Only Abstract and Sealed produce keywords; every other value gives an empty string.
		/// </summary>
		public string FormatInheritanceModifier(ClassInheritance value)
		{
			switch (value)
			{
				case ClassInheritance.Abstract :
					return "MustInherit ";
				case ClassInheritance.Sealed :
					return "NotInheritable ";
				default :
					return string.Empty;
			}
		}

		/// <summary>
		/// ReadOnly and Constant map to ReadOnly and Const; every other value adds nothing.
		/// </summary>
		public string FormatFieldModifier(FieldModifier value)
		{
			switch (value)
			{
				case FieldModifier.ReadOnly :
					return "ReadOnly ";
				case FieldModifier.Constant :
					return "Const ";
				default :
					return string.Empty;
			}
		}

		public string FormatFixedFormalParameter(IFixedFormalParameter par, bool includeNames)
		{
			return FormatFixedFormalParameter(par, includeNames, false);
		}

		/// <summary>
		/// Builds the access modifier, then the optional name followed by " As ", then the type
		/// text. Utility.Format produces the type text from the language's builtin type table,
		/// using full names unless shortTypeNames is set. For example, an In parameter named count
		/// gives "ByVal count As " plus the type text, or "ByVal " plus the type text when names
		/// are left out.
		/// </summary>
		public string FormatFixedFormalParameter(IFixedFormalParameter par, bool includeNames, bool shortTypeNames)
		{
			string	result = FormatParameterAccess(par.Access.Value);

			if (includeNames)
			{
				result += par.Name.Value + " As ";
			}
			result += MELMEREN.CodeCompletion.Utility.Format(par.Type.Value, !shortTypeNames, LanguageManager.VisualBasicLanguage.BuiltinTypes, true);

			return result;
		}

		/// <summary>
		/// Any value not listed, including Public itself, yields "Public ". ProtectedInternal is
		/// written as "Friend Protected ".
		/// </summary>
		public string FormatAccessModifier(MemberAccess value)
		{
			switch (value)
			{
				case MemberAccess.Private:
					return "Private ";
				case MemberAccess.Protected:
					return "Protected ";
				case MemberAccess.Internal:
					return "Friend ";
				case MemberAccess.ProtectedInternal:
					return "Friend Protected ";
				default:
					return "Public ";
			}
		}

		public string FormatArrayFormalParameter(IArrayFormalParameter par, bool includeNames)
		{
			return FormatArrayFormalParameter(par, includeNames, false);
		}

		/// <summary>
		/// A parameter array takes no access modifier and always starts with "ParamArray ". The
		/// name part is added only when includeNames is set.
		/// </summary>
		public string FormatArrayFormalParameter(IArrayFormalParameter par, bool includeNames, bool shortTypeNames)
		{
			string	result = string.Empty;

			result += "ParamArray ";

			if (includeNames)
			{
				result += ' ' + par.Name.Value + " As ";
			}
			result += MELMEREN.CodeCompletion.Utility.Format(par.Type.Value, !shortTypeNames, LanguageManager.VisualBasicLanguage.BuiltinTypes, true);
			return result;
		}

		public string FormatFormalParameterList(IFormalParameterList parList, bool includeNames, bool spaceSeparation)
		{
			return FormatFormalParameterList(parList, includeNames, spaceSeparation, false);
		}

		/// <summary>
		/// Fixed parameters come first in collection order, and the parameter array, if any, comes
		/// last. A separator is added only once the builder holds text, so no leading comma
		/// appears. With spaceSeparation, two fixed parameters and an array give "A, B, ParamArray
		/// ..."; without it they give "A,B,ParamArray ...".
		/// </summary>
		public string FormatFormalParameterList(IFormalParameterList parList, bool includeNames, bool spaceSeparation, bool shortTypeNames)
		{
			StringBuilder	result = new StringBuilder();
			IFixedFormalParameter[]	pars = new IFixedFormalParameter[parList.FixedParameters.Count];

			parList.FixedParameters.CopyTo(pars, 0);
			for (int i=0;	i<pars.Length;	i++)
			{
				if (result.Length > 0)	result.Append(spaceSeparation ? ", " : ",");
				result.Append(FormatFixedFormalParameter(pars[i], includeNames, shortTypeNames));
			}
			if (parList.ArrayParameter != null)
			{
				if (result.Length > 0)	result.Append(spaceSeparation ? ", " : ",");
				result.Append(FormatArrayFormalParameter(parList.ArrayParameter, includeNames, shortTypeNames));
			}
			return result.ToString();
		}

		/// <summary>
		/// A null list throws ArgumentNullException and an empty list returns an empty string. The
		/// separator goes before every parameter except the one at index 0.
		/// </summary>
		public string FormatFormalParameterList(MELMEREN.CodeCompletion.ICodeCompletionParameters parList, bool includeNames, bool spaceSeparation, bool shortTypeNames)
		{
			if (parList == null)	throw new ArgumentNullException("parList");
			StringBuilder	result = new StringBuilder();

			for (int	i=0,	n=parList.Count;	i<n;	i++)
			{
				if (i>0)	result.Append(spaceSeparation ? ", " : ",");
				result.Append(FormatFormalParameter(parList[i], includeNames, shortTypeNames));
			}
			return result.ToString();
		}

		/// <summary>
		/// Reads the Additionals flags in priority order: ParameterArray wins over everything else.
		/// Next, ParameterOut picks the Ref or Out marker depending on whether ParameterRef is also
		/// set, and otherwise the parameter is ByVal. The name and type then follow as in the
		/// fixed-parameter overload.
		/// </summary>
		public string FormatFormalParameter(MELMEREN.CodeCompletion.ICodeCompletionObject par, bool includeNames, bool shortTypeNames)
		{
			if (par == null)	throw new ArgumentNullException("par");
			string	result;
			MELMEREN.CodeCompletion.CodeCompletionAdditionals	additionals = par.Additionals;
			if ((additionals & MELMEREN.CodeCompletion.CodeCompletionAdditionals.ParameterArray) != 0)
				result = "ParamArray ";
			else if ((additionals & MELMEREN.CodeCompletion.CodeCompletionAdditionals.ParameterOut) != 0)
				result = (additionals & MELMEREN.CodeCompletion.CodeCompletionAdditionals.ParameterRef) != 0 ? "<Ref> ByRef " : "<Out> ByRef ";
			else
				result = "ByVal ";

			if (includeNames)
			{
				result += par.Name + " As ";
			}
			result += MELMEREN.CodeCompletion.Utility.Format(par.Type, !shortTypeNames, LanguageManager.VisualBasicLanguage.BuiltinTypes, true);
			return result;
		}

		/// <summary>
		/// Positional arguments are written first, then named ones, each as its expression text.
		/// Either collection may be null and is then skipped, so two nulls give an empty string.
		/// </summary>
		public string FormatArguments(IPositionalParameterCollection posPars, INamedParameterCollection namedPars, bool spaceSeparation)
		{
			StringBuilder	result = new StringBuilder();
			// The variable named first becomes true once any argument has been written. From then
			// on a separator precedes each later argument in either collection, so positional 1
			// and named X=2 with spaces give "1, X:= 2".
			bool			first = false;

			if (posPars != null)
			{
				IPositionalParameter[]	pars = new IPositionalParameter[posPars.Count];

				posPars.CopyTo(pars, 0);
				for (int i=0;	i<pars.Length;	i++)
				{
					if (first)
						result.Append(spaceSeparation ? ", " : ",");
					else
						first = true;
					IPositionalParameter	pPar = pars[i];
					result.Append(pPar.Expression.Value);
				}
			}
			if (namedPars != null)
			{
				INamedParameter[]	pars = new INamedParameter[namedPars.Count];

				namedPars.CopyTo(pars, 0);
				for (int i=0;	i<pars.Length;	i++)
				{
					if (first)
						result.Append(spaceSeparation ? ", " : ",");
					else
						first = true;
					INamedParameter	pPar = pars[i];
					result.Append(pPar.MemberName.Value);
					// Named arguments are written as name:=value, or "name:= value" when spaces are
					// requested.
					result.Append(spaceSeparation ? ":= " : ":=");
					result.Append(pPar.Expression.Value);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Only class-level scope is marked, with the Shared keyword; any other scope adds nothing.
		/// </summary>
		public string FormatMemberScope(MemberScope memberScope)
		{
			if (memberScope == MemberScope.Class)
			{
				return "Shared ";
			}

			return string.Empty;
		}
	}
}
