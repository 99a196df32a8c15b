/*
 * Adapts the stand-alone icon code parser to the generator interface. Each Generate call parses
 * the icon graph with the template of its first command and writes the resulting text, wrapped in
 * a scope unless NoScope is given. It then hands the container text to the container generator as
 * a custom macro. The caller's error handler is attached only for the duration of the call.
 */
using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	public class IconCodeGenerator : MELMEREN.SourceCode.ICodeGenerator
	{
		private IconCodeGeneratorStandAlone iconCodeGeneratorStandAlone= new IconCodeGeneratorStandAlone();
		private bool classContent;
			
		public IconCodeGenerator(bool classContent)
		{
			this.classContent= classContent;
		}
		
		public void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler, ScopeType scopeType)
		{
			// Subscribed before parsing and removed in finally, so errors reach this caller's
			// handler and a failure does not leave the handler attached to the shared parser.
			iconCodeGeneratorStandAlone.Error += parserErrorHandler;
			try
			{
				// A graph with no first command passes a null template.
				IconCodeGenerateRun cgr= iconCodeGeneratorStandAlone.Parse(graph as IconCode, ((IconCode)graph).Icons.FirstCommand == null ? null : ((IconCode)graph).Icons.FirstCommand.CurrentTemplate, generator, classContent);
				if (scopeType != ScopeType.NoScope)
					writer.GenerateOpenScope(scopeType);

				cgr.GetText().Generate(writer);
				if (scopeType != ScopeType.NoScope)
					writer.GenerateCloseScope(scopeType);

				containerGenerator.AddCustomMacro(cgr.GetContainerText());
			}
			finally
			{
				iconCodeGeneratorStandAlone.Error -= parserErrorHandler;
			}
		}
		public void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler)
		{
			Generate(containerGenerator, generator, writer, graph, parserErrorHandler, ScopeType.NoScope);
		}
	}
}
