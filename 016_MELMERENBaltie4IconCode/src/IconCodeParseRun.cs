using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// A parse run that also carries the hosting IconCode, the parser stage and whether a whole
	/// class or a snippet is parsed.
	/// </summary>
	public class IconCodeParseRun : Parser.Parser.ParseRun
	{
		private IconCodeParserStage stage;
		/// <summary>
		/// The IconCode instance hosting this run.
		/// </summary>
		protected IconCode code;
		/// <summary>
		/// True if an entire class is parsed, false for a snippet.
		/// </summary>
		private bool isClassContent;

		/// <summary>
		/// Creates a parse run over IconCode input.
		/// </summary>
		/// <param name="code">The IconCode instance hosting this run.</param>
		/// <param name="parser">The parser used in the context of this run.</param>
		/// <param name="stage">The stage of the parser.</param>
		/// <param name="isClassContent">Whether an entire class is parsed.</param>
		/// <param name="input">The input to the parser run.</param>
		/// <param name="catchComments">Whether comments are caught.</param>
		/// <param name="initConf">The initial parser configuration to use.</param>
		public IconCodeParseRun(IconCode code, Parser.Parser parser, IconCodeParserStage stage, 
			bool isClassContent, Tokenizer input, bool catchComments, ParserInitConfiguration initConf)
			: base(parser, new GenericWhitespaceFilterTokenizer(new GenericCommentFilterTokenizer(input, catchComments)), catchComments, initConf)
		{
			 
			// The base constructor has already wrapped the input so that comments are filtered
			// first and whitespace second; any tokenizer passed in receives that filtering.
			this.code = code;
			this.stage = stage;
			this.isClassContent = isClassContent;
		}

		#region Public properties...

		public IconCodeParserStage Stage
		{
			get { return this.stage; }
		}

		/// <summary>
		/// get access to the IconCode instance that's hosting this parse run
		/// </summary>
		public IconCode Code
		{
			get { return this.code; }
		}

		/// <summary>
		/// True when an entire class is parsed, false for a snippet.
		/// </summary>
		public bool IsClassContent
		{
			get { return this.isClassContent; }
		}

		#endregion
	}
}
