using System;
using System.IO;




using MELMEREN.Parser;

namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// Instances hold no state, so each factory call creates a fresh compiler or generator.
	/// </summary>
	[Serializable]
	sealed class VisualBasicLanguage : AbstractLanguage
	{
		#region ILanguage methods

		public override ISourceCodeCompiler CreateCompiler()
		{
			return new VisualBasicSourceCodeCompiler();
		}

		/// <summary>
		/// Creates an IGenerator objects that writes a source code to the specified
		/// stream.<br></br>
		/// Note that the returned object takes the ownership of the stream. This 
		/// means particularly, that upon calling <see cref="IGenerator.Close" />,
		/// the stream will be closed as well.
		/// </summary>
		/// <param name="outStream">Stream to generate the source code for.</param>
		/// <returns>An instance of <see cref="IGenerator" /> for this 
		/// <see cref="ILanguage">language</see>.</returns>
		public override IGenerator CreateGenerator(Stream outStream)
		{
			return new VisualBasicGenerator(outStream);
		}

		/// <summary>
		/// Writes to the given TextWriter; whether closing the generator closes the writer is left
		/// to VisualBasicGenerator.
		/// </summary>
		public override IGenerator CreateGenerator(TextWriter outStream)
		{
			return new VisualBasicGenerator(outStream);
		}

		/// <summary>
		/// Creates an IGenerator objects that writes a source code to the specified
		/// <see cref="TextWriter" />.
		/// </summary>
		/// <param name="outStream">TextWriter to generate the source code for.</param>
		/// <param name="parserErrorHandler">Container for errors which may occur while parsing
		/// the input source code.
		/// </param>
		/// <returns>An instance of <see cref="IGenerator" /> for this 
		/// <see cref="ILanguage">language</see>.</returns>
		public override IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler)
		{
			return new VisualBasicGenerator(outStream, parserErrorHandler);
		}

		/// <summary>
		/// Creates an IGenerator objects that writes a source code to the specified
		/// stream.<br></br>
		/// Note that the returned object takes the ownership of the stream. This 
		/// means particularly, that upon calling <see cref="IGenerator.Close" />,
		/// the stream will be closed as well.
		/// </summary>
		/// <param name="outStream">Stream to generate the source code for.</param>
		/// <param name="parserErrorHandler">Container for errors which may occur while writing
		/// the input source code.
		/// </param>
		/// <returns>An instance of <see cref="IGenerator" /> for this 
		/// <see cref="ILanguage">language</see>.</returns>
		public override IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler)
		{
			return new VisualBasicGenerator(outStream, parserErrorHandler);
		}

		public override ILanguageFormatter CreateFormatter()
		{
			// All callers share one formatter instance.
			return VisualBasicFormatter.Instance;
		}
		#endregion ILanguage methods

		#region ILanguage properties

		public override string CompilerName
		{
			get
			{
				// This name is the compiler identifier for this language.
				return "VisualBasicCompiler";
			}
		}

		public override IBuiltinTypes BuiltinTypes
		{
			get
			{
				return VisualBasicBuiltinTypes.Instance;
			}
		}

		/// <summary>
		/// Gets the name of this <see cref="ILanguage">language</see>.
		/// </summary>
		/// <value>
		/// Name of this <see cref="ILanguage">language</see> as a 
		/// <see cref="string">string</see>.
		/// </value>
		public override string Name
		{
			get
			{
				return "Visual Basic .NET";
			}
		}

		public override string DefaultFileNameExtension
		{
			get
			{
				return ".vb";
			}
		}
		#endregion
	}
}
