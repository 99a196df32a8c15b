using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;

using MELMEREN.Parser;

namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// An implementation of language interface for C# language.
	/// </summary>
	[Serializable]
	sealed class CSharpLanguage: AbstractLanguage
	{
		#region static ctor
		/// <summary>
		/// Initializes the <see cref="CSharpLanguage"/> class.
		/// </summary>
		static CSharpLanguage()
		{
			//adding C# keywords
			AbstractLanguage.keywords = new StringCollection();
			// The list is assigned to a static field of the base class, so it is shared by every
			// language; whichever language's static constructor runs last decides which keywords
			// the base class sees.
			AbstractLanguage.keywords.AddRange(
				new string[] { "abstract", "event", "new", "struct", "as", "explicit", 
							 "null", "switch", "base", "extern", "object", 
							 "this", "bool", "false", "operator", "throw", 
							 "break", "finally", "out", "true", "byte", "fixed", 
							 "override", "try", "case", "float", "params", 
							 "typeof", "catch", "for", "private", "uint", "char", 
							 "foreach", "protected", "ulong", "checked", "goto", 
							 "public", "unchecked", "class", "if", "readonly", 
							 "unsafe", "const", "implicit", "ref", "ushort", 
							 "continue", "in", "return", "using", "decimal", "int", 
							 "sbyte", "virtual", "default", "interface", "sealed", 
							 "volatile", "delegate", "internal", "short", "void", 
							 "do", "is", "sizeof", "while", "double", "lock", 
							 "stackalloc", "else", "long", "static", "enum", 
							 "namespace", "string" } );
		}
		#endregion
		//-----------------------------------
		#region ValidateIdentifierName
		/// <summary>
		/// Determines whether the specified name may be used as an identifier in the 
		/// formatted code in this language.
		/// </summary>
		/// <param name="name">The name to validate.</param>
		/// <returns>
		/// <c>true</c> if specified name is valid identifier name; otherwise, 
		/// <c>false</c>.
		/// </returns>
		public override bool ValidateIdentifierName(string name)
		{
			// The base check runs first; if it passes, name is indexed below without a null check,
			// so the base is expected to reject null.
			if(!base.ValidateIdentifierName(name))
				return false;
      
			for(int i=0;i<name.Length;i++)
			{
				// Underscores are accepted at any position, including the first, so "_", "__" and
				// "_1" all pass this loop.
				if(name[i] == '_')
					continue;
        
				// Only the first character may be '@'; "@class" passes while "a@b" fails, and a
				// leading digit such as "1a" is rejected.
				if(i == 0)
				{
					if(Char.IsDigit(name[i]))
						return false;
					if(!Char.IsLetter(name[i]) && name[i] != '@')
						return false;
				}
				else
					if(!Char.IsLetterOrDigit(name[i]))
					return false;
			}
			// An empty name reaches this line only if the base check accepts it, because the loop
			// body never runs.
			return true;
		}
		#endregion
		//-----------------------------------
		#region CreateCompiler
		/// <summary>
		/// Creates <see cref="ISourceCodeCompiler"/> for this language.
		/// </summary>
		/// <returns>Created compiler.</returns>
		override public ISourceCodeCompiler CreateCompiler()
		{
			// A new compiler is created on every call, unlike the formatter, which is shared.
			return new CSharpSourceCodeCompiler();
		}
		#endregion
		//-----------------------------------
		#region Properties
		/// <summary>
		/// Template for currently applied language.
		/// </summary>
		/// <value>The language templates.</value>
		public override IBuiltinTypes BuiltinTypes
		{
			// Always the same shared instance; changes to it affect every caller.
			get { return CSharpBuiltinTypes.Instance; }
		}
		//-----------------------------------
		/// <summary>
		/// Compiler for currently applied language.
		/// </summary>
		override public string CompilerName 
		{
			get
			{
				// This is a fixed name string and does not come from the compiler created by
				// CreateCompiler.
				return "CSharpCompiler";
			}
		}

		/// <summary>
		/// The default file name extension.
		/// </summary>
		public override string DefaultFileNameExtension
		{
			get
			{
				// The leading dot is part of the value, so callers append it as is.
				return ".cs";
			}
		}

		/// <summary>
		/// Name of currently applied language.
		/// </summary>
		override public string Name
		{
			get
			{
				return "C#";
			}
		}
		#endregion
		//-----------------------------------
		#region CreateGenerator
		/// <summary>
		/// Creates <see cref="IGenerator"/>.
		/// </summary>
		/// <param name="outStream">The out stream.</param>
		/// <param name="parserErrorHandler">The parser error handler.</param>
		/// <returns>Created generator.</returns>
		public override IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler)
		{
			// The four overloads differ only in stream type and whether a parser error handler is
			// passed; each returns a new generator.
			return new CSharpGenerator(outStream, parserErrorHandler);
		}
		//-----------------------------------
		/// <summary>
		/// Creates <see cref="IGenerator"/>.
		/// </summary>
		/// <param name="outStream">The out stream.</param>
		/// <param name="parserErrorHandler">The parser error handler.</param>
		/// <returns>Created generator.</returns>
		public override IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler)
		{
			return new CSharpGenerator(outStream, parserErrorHandler);
		}
		//-----------------------------------
		/// <summary>
		/// Creates <see cref="IGenerator"/>.
		/// </summary>
		/// <param name="outStream">The out stream.</param>
		/// <returns>Created generator.</returns>
		public override IGenerator CreateGenerator(TextWriter outStream)
		{
			return new CSharpGenerator(outStream);
		}
		//-----------------------------------
		/// <summary>
		/// Creates <see cref="IGenerator"/>.
		/// </summary>
		/// <param name="outStream">The out stream.</param>
		/// <returns>Created generator.</returns>
		public override IGenerator CreateGenerator(Stream outStream)
		{
			return new CSharpGenerator(outStream);
		}
		#endregion
		//-----------------------------------
		#region CreateFormatter
		/// <summary>
		/// Creates code formatter for current language.
		/// </summary>
		/// <returns>Created formatter.</returns>
		public override ILanguageFormatter CreateFormatter()
		{
			// The formatter is a shared instance, so any state it holds is seen by every caller.
			return CSharpFormatter.Instance;
		}
		#endregion
	}
}
