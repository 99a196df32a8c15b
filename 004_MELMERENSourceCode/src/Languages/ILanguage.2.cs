using System;
using System.IO;
using System.CodeDom.Compiler;
using MELMEREN.Parser;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.Languages {
	/// <summary>
	/// Language service: it formats, parses, compiles and generates source code for one language.
	/// </summary>
	[CLSCompliant(false)]
	public interface ILanguage {
		ILanguageFormatter CreateFormatter();
		/// <summary>
		/// Reserved words; ValidateIdentifierName rejects identifiers that match one of them.
		/// </summary>
		string[] Keywords { get; }
		IBuiltinTypes BuiltinTypes { get; }
		/// <summary>
		/// The namespace separator is a string, but the nested type separator is a single char.
		/// </summary>
		string NamespaceSeparator { get; }
		char TypeSeparator { get; }
		string Name { get; }
		string DefaultFileNameExtension { get; }
		string CompilerName { get; }

		// -------
		// Methods
		// -------
		/// <summary>
		/// Creates a fully qualified name from a code object. This means the name contains
		/// the name of the containing namespace separated from the other Namespaces and the
		/// variable name with <code>NamespaceSeperator</code>. If the code object belongs
		/// to a nested type the typenames are separated with <code>TypeSeperator</code>.
		/// </summary>
		/// <param name="type">The type</param>
		/// <returns>The fully qualified name</returns>
		string ComposeFullName(ICodeObject type);

		/// <summary>
		/// Creates a fully qualified name from a CodeCompletion object. This means the name contains
		/// the name of the containing namespace separated from the other Namespaces and the
		/// variable name with <code>NamespaceSeperator</code>. If the CodeCompletion object belongs
		/// to a nested type the typenames are separated with <code>TypeSeperator</code>.
		/// </summary>
		/// <param name="ccObject">The CodeCompletion object</param>
		/// <returns>The fully qualified name</returns>
		string ComposeFullName(CodeCompletion.ICodeCompletionObject ccObject);

		/// <summary>
		/// Formats a type so it can be used as a human readable representation.
		/// </summary>
		/// <param name="type">The type</param>
		/// <returns>The human readable name</returns>
		string FormatType(ITypeLiteral type);

		/// <summary>
		/// Formats a type so it can be used as a human readable representation. Namespaces are not printed.
		/// </summary>
		/// <param name="type">The type</param>
		/// <returns>The human readable name</returns>
		string FormatTypeShort(ITypeLiteral type);

		/// <summary>
		/// Format a name in the language specific way
		/// </summary>
		/// <param name="name">The name to format</param>
		/// <returns>The formatted name</returns>
		string FormatName(GeneralName name);

		/// <summary>
		/// Format a name in the language specific way, in a short way (namespaces not included)
		/// </summary>
		/// <param name="name">The name to format</param>
		/// <returns>The formatted name</returns>
		string FormatNameShort(GeneralName name);

		/// <summary>
		/// Parses a string into a ITypeLiteral
		/// </summary>
		/// <param name="type">The string to parse</param>
		/// <returns>The typeliteral</returns>
		ITypeLiteral ParseType(string type);

		/// <summary>
		/// Creates a compiler which use the default compiler for the language
		/// specified (if available). Please note that only C# supports a prehandling
		/// of the source code. So if you use this for another language, the compiler
		/// will only compile the code directly.
		/// </summary>
		/// <returns>The compiler</returns>
		ISourceCodeCompiler CreateCompiler();

		/// <summary>
		/// Checks if the identifier name isn't used by the language as keyword
		/// </summary>
		/// <param name="possibleName">The string to check</param>
		/// <returns>True if it's valid, otherwise false</returns>
		bool ValidateIdentifierName(string possibleName);

		/// <summary>
		/// Checks if the language is case or non-case sensitive and compares them
		/// </summary>
		/// <param name="a">the first argument</param>
		/// <param name="b">the second argument</param>
		/// <returns>True if the arguments are the same, otherwise false</returns>
		bool IsSameIndentifier(string a, string b);

		/// <summary>
		/// Creates a language specific generator used for generating code graphs
		/// into a human readable source code
		/// </summary>
		/// <param name="outStream">the outputstream where to write the output</param>
		/// <returns>The Generator</returns>
		IGenerator CreateGenerator(Stream outStream);

		/// <summary>
		/// Creates a language specific generator used for generating code graphs
		/// into a human readable source code
		/// </summary>
		/// <param name="outStream">the TextWriter where to write the output</param>
		/// <returns>The Generator</returns>
		IGenerator CreateGenerator(TextWriter outStream);

		/// <summary>
		/// Creates a language specific generator used for generating code graphs
		/// into a human readable source code
		/// </summary>
		/// <param name="outStream">the TextWriter where to write the output</param>
		/// <param name="parserErrorHandler">if you specify a generator that uses a parser you must  pass a  valid parsererrorhandler</param>
		/// <returns>The Generator</returns>
		IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler);

		/// <summary>
		/// Creates a language specific generator used for generating code graphs
		/// into a human readable source code
		/// </summary>
		/// <param name="outStream">the stream where to write the output</param>
		/// <param name="parserErrorHandler">if you specify a generator that uses a parser you must  pass a  valid parsererrorhandler</param>
		/// <returns>The Generator</returns>
		IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler);
	}
}
