using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Generates the text of a piece of code.
	/// </summary>
	[CLSCompliant(false)]
	public interface ICodeGenerator
	{
		/// <summary>
		/// Writes the code of the specified graph.
		/// </summary>
		void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer, ICode graph, MELMEREN.Parser.ParserErrorHandler parserErrorHandler, ScopeType scopeType);
	}
}
