/*
 * A parse run fixed to the TypeExpression stage that also carries a TypeExpression result. The
 * result is null when the run is created, and ResultTypeExpression is where one is stored and read
 * back.
 */
using MELMEREN.Parser;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	public class IconCodeTypeExpressionRun : IconCodeParseRun
	{
		private TypeExpression resultTypeExpression;

		public IconCodeTypeExpressionRun(IconCode code, Parser.Parser parser, bool isClassContent,
			BaltieTokenizer input, bool catchComments, ParserInitConfiguration initConf)
			: base(code, parser, IconCodeParserStage.TypeExpression, isClassContent, input, catchComments, initConf)
		{
		}

		#region Public properties

		public TypeExpression ResultTypeExpression
		{
			get { return this.resultTypeExpression; }
			set { this.resultTypeExpression = value; }
		}

		#endregion
	}
}
