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
    /// </summary>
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
        /// </summary>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(TextWriter outStream);
        /// <summary>
        /// Create a new generator.
        /// </summary>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(Stream outStream);
        /// <summary>
        /// Create a new generator.
        /// </summary>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler);
        /// <summary>
        /// Create a new generator.
        /// </summary>
        /// <returns>New generator.</returns>
        IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler);
        /// <summary>
        /// Create a new formatter.
        /// </summary>
        /// <returns>New formatter.</returns>
        ILanguageFormatter CreateFormatter();
        /// <summary>
        /// Create a new compiler.
        /// </summary>
        /// <returns>New compiler.</returns>
        ISourceCodeCompiler CreateCompiler();

        IBuiltinTypes BuiltinTypes { get; }

        /// <summary>
        /// Reserved words of the language. IsKeyword and ValidateIdentifierName check against
        /// these.
        /// </summary>
        string[] Keywords { get; }
        string ComposeFullName(ICodeObject obj);
        string ComposeFullName(ICodeCompletionObject ccObject);
        string FormatType(ITypeLiteral type);
        string FormatTypeShort(ITypeLiteral type);
        string FormatName(GeneralName name);
        string FormatNameShort(GeneralName name);
        ITypeLiteral ParseType(string type);
        /// <summary>
        /// Separator placed between namespace and member parts when ComposeFullName builds a full
        /// name.
        /// </summary>
        string NamespaceSeparator { get; }
        char TypeSeparator { get; }
        bool IsKeyword(string name);
        bool ValidateIdentifierName(string name);
        /// <summary>
        /// Decides whether two identifiers refer to the same name under the language's case rules.
        /// </summary>
        bool IsSameIndentifier(string a, string b);
    }
}
