using System;
using System.CodeDom.Compiler;
using System.IO;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode.ReflectedData;

namespace MELMEREN.SourceCode.Languages
{
    /// <summary>
    /// Describes a source language: how to compile and generate code, and how to format and parse
    /// names and types.
    /// Language service: it formats, parses, compiles and generates source code for one language.
    /// </summary>
    [CLSCompliant(false)]
    public interface ILanguage
    {
        /// <summary>
        /// The name of the compiler executable.
        /// </summary>
        string CompilerName
        {
            get;
        }

        /// <summary>
        /// The name of the source code provider.
        /// </summary>
        string Name
        {
            get;
        }

        /// <summary>
        /// Gets the default file name extension.
        /// </summary>
        string DefaultFileNameExtension
        {
            get;
        }

        /// <summary>
        /// Create a new generator.
        /// Creates a language specific generator used for generating code graphs
        /// into a human readable source code
        /// </summary>
        /// <param name="outStream">the TextWriter where to write the output</param>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(TextWriter outStream);
        /// <summary>
        /// Create a new generator.
        /// </summary>
        /// <param name="outStream">the outputstream where to write the output</param>
        /// <returns>New generator.</returns>
        /// <returns>The Generator</returns>
        IGenerator CreateGenerator(Stream outStream);
        /// <summary>
        /// Create a new generator.
        /// </summary>
        /// <param name="parserErrorHandler">if you specify a generator that uses a parser you must  pass a  valid parsererrorhandler</param>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler);
        /// <summary>
        /// Create a new generator.
        /// </summary>
        /// <param name="outStream">the stream where to write the output</param>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler);
        /// <summary>
        /// Create a new formatter.
        /// </summary>
        /// <returns>New formatter.</returns>
        ILanguageFormatter CreateFormatter();
        /// <summary>
        /// Create a new compiler.
        /// Creates a compiler which use the default compiler for the language
        /// specified (if available). Please note that only C# supports a prehandling
        /// of the source code. So if you use this for another language, the compiler
        /// will only compile the code directly.
        /// </summary>
        /// <returns>New compiler.</returns>
        /// <returns>The compiler</returns>
        ISourceCodeCompiler CreateCompiler();

        IBuiltinTypes BuiltinTypes { get; }

        /// <summary>
        /// Reserved words of the language. IsKeyword and ValidateIdentifierName check against
        /// these.
        /// Reserved words; ValidateIdentifierName rejects identifiers that match one of them.
        /// </summary>
        string[] Keywords { get; }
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
        string ComposeFullName(ICodeObject obj);
        /// <summary>
        /// Creates a fully qualified name from a CodeCompletion object. This means the name contains
        /// the name of the containing namespace separated from the other Namespaces and the
        /// variable name with <code>NamespaceSeperator</code>. If the CodeCompletion object belongs
        /// to a nested type the typenames are separated with <code>TypeSeperator</code>.
        /// </summary>
        /// <param name="ccObject">The CodeCompletion object</param>
        /// <returns>The fully qualified name</returns>
        string ComposeFullName(ICodeCompletionObject ccObject);
        /// <summary>
        /// Formats a type so it can be used as a human readable representation.
        /// </summary>
        /// <returns>The human readable name</returns>
        string FormatType(ITypeLiteral type);
        /// <summary>
        /// Formats a type so it can be used as a human readable representation. Namespaces are not printed.
        /// </summary>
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
        string FormatNameShort(GeneralName name);
        /// <summary>
        /// Parses a string into a ITypeLiteral
        /// </summary>
        /// <param name="type">The string to parse</param>
        /// <returns>The typeliteral</returns>
        ITypeLiteral ParseType(string type);
        /// <summary>
        /// Separator placed between namespace and member parts when ComposeFullName builds a full
        /// name.
        /// The namespace separator is a string, but the nested type separator is a single char.
        /// </summary>
        string NamespaceSeparator { get; }
        char TypeSeparator { get; }
        bool IsKeyword(string name);
        /// <summary>
        /// Checks if the identifier name isn't used by the language as keyword
        /// </summary>
        /// <param name="possibleName">The string to check</param>
        /// <returns>True if it's valid, otherwise false</returns>
        bool ValidateIdentifierName(string name);
        /// <summary>
        /// Decides whether two identifiers refer to the same name under the language's case rules.
        /// Checks if the language is case or non-case sensitive and compares them
        /// </summary>
        /// <param name="a">the first argument</param>
        /// <param name="b">the second argument</param>
        /// <returns>True if the arguments are the same, otherwise false</returns>
        bool IsSameIndentifier(string a, string b);
    }
}
