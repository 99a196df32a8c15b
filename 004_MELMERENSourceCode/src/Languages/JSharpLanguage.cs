/*
 * Describes the J# language to the rest of the program: a keyword list built once in the static
 * constructor, an identifier-name check layered on the base check, fixed display, compiler and
 * extension names, and factories for a compiler, code generators and a formatter. Compilers and
 * generators are created new on each call, while the built-in types and the formatter are returned
 * as shared instances.
 */
using System;
using System.IO;
using System.Collections.Specialized;

using MELMEREN.Parser;

namespace MELMEREN.SourceCode.Languages
{
	[Serializable]
	internal sealed class JSharpLanguage : AbstractLanguage
	{
		/// <summary>
		/// Runs once, before the type is first used, and assigns a new static keyword collection
		/// holding these words.
		/// </summary>
		static JSharpLanguage()
		{
			keywords = new StringCollection();
			keywords.AddRange(new string[]
											{
"abstract","final","public","boolean","try","finally","return","break","float",
"short","byte","for","static","catch","if","stricfp","char","implements","super",
"class","import","switch","const","instanceof","synchronized","continue","int",
"this","default","interface","throw","delegate","long","throws","do","multicast",
"transient","double","native","true","enum","new","ubyte","extends","null","void",
"false","package","volatile","protected","private","while"
											});
		}

		/// <summary>
		/// Requires the base check to pass first, then checks each character by position: '_' is
		/// skipped anywhere, position 0 otherwise must be a letter or '@', and later positions must
		/// be letters or digits. For example "_1a" passes because '1' sits at position 1 and is
		/// checked as a later character, while "a@" and "1a" fail.
		/// </summary>
		public override bool ValidateIdentifierName(string name)
		{
			if(!base.ValidateIdentifierName(name))	// check super
				return false;

			for(int index = 0; index < name.Length; index++)
			{
				if(name[index] == '_')
					continue;

				if(index == 0)
				{
					if(Char.IsDigit(name[index]))
						return false;

					// reject if it is not '_', letter or suffix '@'
					if(!Char.IsLetter(name[index]) && name[index] != '@')	
						return false;
				}
				else
				{
					if(!Char.IsLetterOrDigit(name[index]))
						return false;
				}
			}
			return true;
		}

        public override ISourceCodeCompiler CreateCompiler() { return new JSharpSourceCodeCompiler(); }

		public override IBuiltinTypes BuiltinTypes { get { return JSharpBuiltinTypes.Instance; } }

		public override string CompilerName { get { return "JSharpCompiler"; } }

		public override string DefaultFileNameExtension { get { return ".java"; } }

		public override string Name { get { return "J#"; } }

		/// <summary>
		/// Each overload returns a new generator writing to the given text writer or stream; two
		/// overloads also take a parser error handler.
		/// </summary>
		public override IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler) { return new JSharpGenerator(outStream, parserErrorHandler); }
        public override IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler) { return new JSharpGenerator(outStream, parserErrorHandler); }
        public override IGenerator CreateGenerator(TextWriter outStream) { return new JSharpGenerator(outStream); }
        public override IGenerator CreateGenerator(Stream outStream) { return new JSharpGenerator(outStream); }

        /// <summary>
        /// Returns a shared formatter instance, unlike CreateCompiler, which builds a new compiler
        /// on every call.
        /// </summary>
        public override ILanguageFormatter CreateFormatter() { return JSharpFormatter.Instance; }
    }
}
