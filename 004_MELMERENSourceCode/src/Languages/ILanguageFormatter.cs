/*
 * Turns values and code model elements into source text for one language. FormatValue has an
 * overload for each primitive type, IntPtr, enum, array and object. CanFormatValue tells whether a
 * type or an object is supported. The other methods format scope delimiters, modifiers, operators,
 * formal parameter lists and argument lists.
 */
using System;
using MELMEREN.CodeCompletion;
namespace MELMEREN.SourceCode.Languages {
	[CLSCompliant(false)]
	public interface ILanguageFormatter {
		string FormatValue(string value);
		string FormatValue(bool value);
		string FormatValue(short value);
		string FormatValue(int value);
		string FormatValue(long value);
		string FormatValue(ushort value);
		string FormatValue(uint value);
		string FormatValue(ulong value);
		/// <summary>
		/// In these overloads, the hexadecimal argument chooses between hexadecimal and ordinary
		/// output.
		/// </summary>
		string FormatValue(short value, bool hexadecimal);
		string FormatValue(int value, bool hexadecimal);
		string FormatValue(long value, bool hexadecimal);
		string FormatValue(ushort value, bool hexadecimal);
		string FormatValue(uint value, bool hexadecimal);
		string FormatValue(ulong value, bool hexadecimal);
		string FormatValue(char value);
		string FormatValue(char value, bool hexadecimal);
		string FormatValue(IntPtr value);
		string FormatValue(Enum value);
		string FormatValue(decimal value);
		string FormatValue(double value);
		string FormatValue(float value);
		string FormatValue(byte value);
		string FormatValue(Array value);
		string FormatValue(Array value, bool hexadecimal);
		/// <summary>
		/// Lets a caller check a type before it chooses a FormatValue overload.
		/// </summary>
		bool CanFormatValue(Type type);
		string FormatValue(sbyte value);
		string FormatValue(byte value, bool hexadecimal);
		string FormatValue(sbyte value, bool hexadecimal);
		/// <summary>
		/// The object overloads accept any value; CanFormatValue(object) checks beforehand whether
		/// such a value can be formatted.
		/// </summary>
		string FormatValue(object value);
		string FormatValue(object value, bool hexadecimal);
		bool CanFormatValue(object value);

		/// <summary>
		/// Give the opening and the closing text for a kind of scope, such as a class or a method
		/// body.
		/// </summary>
		string FormatOpenScope(ScopeType scopeType);
		string FormatCloseScope(ScopeType scopeType);

		string FormatParameterAccess(ParameterAccess typeDecl);
		string FormatOperatorSymbol(OperatorSymbol op);
		string FormatVirtualityModifier(CodeLinkage value);
		string FormatAttributeTarget(MELMEREN.CodeCompletion.AttributeTarget value);
		string FormatInheritanceModifier(ClassInheritance value);
		string FormatFieldModifier(FieldModifier value);

		/// <summary>
		/// includeNames chooses whether parameter names are written; shortTypeNames, where it is
		/// present, chooses short type names.
		/// </summary>
		string FormatFixedFormalParameter(IFixedFormalParameter par, bool includeNames);
		string FormatFixedFormalParameter(IFixedFormalParameter par, bool includeNames, bool shortTypeNames);
		string FormatAccessModifier(MemberAccess value);

		string FormatArrayFormalParameter(IArrayFormalParameter par, bool includeNames);
		string FormatArrayFormalParameter(IArrayFormalParameter par, bool includeNames, bool shortTypeNames);
		string FormatFormalParameterList(IFormalParameterList parList, bool includeNames,
		  bool spaceSeparation);
		string FormatFormalParameterList(IFormalParameterList parList, bool includeNames,
		  bool spaceSeparation, bool shortTypeNames);
		/// <summary>
		/// This overload formats code completion parameters instead of a model parameter list.
		/// </summary>
		string FormatFormalParameterList(ICodeCompletionParameters parList, bool includeNames,
		  bool spaceSeparation, bool shortTypeNames);
		string FormatFormalParameter(ICodeCompletionObject par, bool includeNames, bool shortTypeNames);

		/// <summary>
		/// Formats the positional and the named arguments together as one argument text.
		/// </summary>
		string FormatArguments(IPositionalParameterCollection posPars,
		  INamedParameterCollection namedPars, bool spaceSeparation);
		string FormatMemberScope(MemberScope memberScope);
	}
}
