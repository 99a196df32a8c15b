using System;
using MELMEREN.SourceCode;
using MELMEREN.Parser;
using System.CodeDom.Compiler;

namespace MELMEREN.SourceCode.Languages {
	/// <summary>
	/// A custom generator that writes the body of a generated method into the given writer.
	/// </summary>
	[CLSCompliant(false)]
	public interface ICustomClassGenerator : ICustomGenerator {
		/// <summary>
		/// Errors found while parsing the code graph are reported to parserErrorHandler.
		/// </summary>
		void PerformGeneratedBodyGeneration(IMethod ownerMethod, IContainerGenerator containerGenerator,
		  GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler);
	}
}
