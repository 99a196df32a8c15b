/*
 * Part of the icon code parser: it declares a private classification of expressions and a nested
 * arguments checker whose error output goes to the parser's error reporting.
 */
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// A parser used for MELMEREN Baltie 4.x applications.
	/// </summary>
	public partial class IconCodeParser : IconCodeParserBase
	{
		private enum ExpressionDataType
		{
			Other,
			Assignment,
			Invocation,
			IncrementDecrement,
			NewObject
		}

		private partial class FunctionalArgumentsChecker : FunctionalArgumentsProcessor
		{
			protected override void OutputError(string message)
			{
				// Forwards the message together with the checker's run and its region bounds.
				parser._ReportError(run, message, region, regionStart, regionEnd);
			}
		}

		
	}
}
