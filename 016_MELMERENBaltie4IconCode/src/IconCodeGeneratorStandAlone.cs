using MELMEREN.CSharpParser;
using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Loads IconCode sources and converts them to a parse tree
	/// </summary>
	public class IconCodeGeneratorStandAlone: IconCodeParser
	{
		/// <summary>
		/// Builds a run over the icons of the given code and starts it at once, so the returned run
		/// already holds its result.
		/// </summary>
		public IconCodeGenerateRun Parse(IconCode code, Template template, IGenerator generator, bool isClassContent)
		{
			// The tokenizer reads the icons directly and is bound to the template, so the same
			// icons can tokenize differently under another template.
			IconCodeGenerateRun run= new IconCodeGenerateRun(code, this, generator, isClassContent, new BaltieTokenizer(base.Grammar, code.Icons, template), base.CatchComments, DefaultInitConf);
			run.Start();
			return run;
		}
	}
}
