using System;
using MELMEREN.Parser;

namespace MELMEREN.SourceCode.Languages {
	/// <summary>
	/// A custom generator called with the container, the writer and the main generator.
	/// </summary>
	[CLSCompliant(false)]
	public interface ICustomGenerator {
		void PerformGeneration(IContainerGenerator containerGenerator, GeneratorWriter writer, IGenerator generator, ParserErrorHandler parserErrorHandler);
	}
}
