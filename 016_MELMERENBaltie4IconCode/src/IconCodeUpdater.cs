/*
 * Parses a piece of icon code on a worker and keeps the results: a code tree, per-thread code
 * trees, errors, sticked regions and inline comment commands. ThreadProcess creates a parser and a
 * tokenizer subclass that fill three temporary lists reached through this updater's fields, runs
 * the parse, and stores the finished arrays only if no restart was signalled. The getters read
 * each field under SyncRoot. A restart signal sets the parser's Terminate flag so a running parse
 * can stop.
 */
using System.Collections.Generic;
using MELMEREN.XUtility;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	public class IconCodeUpdater : AbstractIconCodeUpdater
	{
		private ExtensionCodeNode codeNode;
		private ExtensionCodeNode[] threadCodeNodes;
		private IconCodeParser parser;
		private List<IconCodeParserError> errorsBuilder;
		/// <summary>
		/// These builder lists exist only while ThreadProcess runs. The nested parser and tokenizer
		/// check them for null because the finally block clears them.
		/// </summary>
		private List<int[]> stickedRegionsBuilder;
		private List<InlineCodeCommand> inlineCommentCommandsBuilder;

		/// <summary>
		/// Start as shared empty arrays, so these getters return an empty array rather than null
		/// before any parse completes.
		/// </summary>
		private IconCodeParserError[] errors = AbstractIconCodeUpdater.EmptyErrors;
		private int[][] stickedRegions = AbstractIconCodeUpdater.EmptyStickedRegions;
		private InlineCodeCommand[] inlineCommentCommands = 
			AbstractIconCodeUpdater.EmptyInlineCodeCommands;
		
		public IconCodeUpdater(IconCode iconCode)
			:	base(iconCode)
		{
		}

		public override ExtensionCodeNode CodeNode
		{
			get
			{
				ExtensionCodeNode codeNode;
				// The lock only guards the read of the reference; the returned array is the stored
				// one, not a copy.
				lock (SyncRoot)
				{
					codeNode = this.codeNode;
				}
				return codeNode;
			}
		}

		public override ExtensionCodeNode[] ThreadCodeNodes
		{
			get
			{
				ExtensionCodeNode[] threadCodeNodes;
				lock (SyncRoot)
				{
					threadCodeNodes = this.threadCodeNodes;
				}
				return threadCodeNodes;
			}
		}

		public override IconCodeParserError[] Errors
		{
			get
			{
				IconCodeParserError[] errors;
				lock (SyncRoot)
				{
					errors = this.errors;
				}
				return errors;
			}
		}

		public override int[][] StickedRegions
		{
			get
			{
				int[][] result;
				lock (SyncRoot)
				{
					result = this.stickedRegions;
				}
				return result;
			}
		}

		public override InlineCodeCommand[] InlineCommentCommands
		{
			get
			{
				InlineCodeCommand[] result;
				lock (SyncRoot)
				{
					result = this.inlineCommentCommands;
				}
				return result;
			}
		}

		/// <summary>
		/// The class-content subclass returns true; the value is passed to the parse run unchanged.
		/// </summary>
		protected virtual bool IsClassContent
		{
			get
			{
				return false;
			}
		}

		protected override void ThreadProcess()
		{
			parser = new UpdaterIconCodeParser(this);
			try
			{
				parser.ResetUpdaterMode(ParentObjectProvider, ParentTextLocation);
				errorsBuilder = new List<IconCodeParserError>();
				stickedRegionsBuilder = new List<int[]>();
				inlineCommentCommandsBuilder = new List<InlineCodeCommand>();
				// Cleared before parsing so that a signal from an earlier run does not discard
				// this run's results.
				RestartSignalled = false;
				IconCode iconCode = this.IconCode;
				IconCodeParseRun run = new IconCodeParseRun(this.IconCode, parser,
					IconCodeParserStage.Updater, this.IsClassContent,
					new UpdaterBaltieTokenizer(this, parser.Grammar, iconCode.Icons,
						iconCode.Icons.FirstCommand != null ?
							iconCode.Icons.FirstCommand.CurrentTemplate : null),
					parser.CatchComments, IconCodeParserBase.DefaultInitConf);
				run.Start();
				// If a restart arrived during the parse, the results are dropped and the
				// previously stored arrays stay.
				if (!RestartSignalled)
				{
					codeNode = parser.ResultCodeTree;
					threadCodeNodes = parser.ResultThreadCodeTrees;
					errors = errorsBuilder.ToArray();
					stickedRegions = stickedRegionsBuilder.ToArray();
					inlineCommentCommands = inlineCommentCommandsBuilder.ToArray();
				}
			}
			finally
			{
				// Nulling the builders stops the nested parser and tokenizer from adding to lists
				// that are no longer read, even after an exception.
				errorsBuilder = null;
				stickedRegionsBuilder = null;
				inlineCommentCommandsBuilder = null;
				parser = null;
			}
		}

		protected override void OnRestartSignalledChanged()
		{
			// Copied to a local because ThreadProcess may null the field between the check and the
			// use.
			Parser.Parser parser = this.parser;
			if (parser != null)
				parser.Terminate = RestartSignalled;
		}

		private class UpdaterIconCodeParser : IconCodeParser
		{
			private IconCodeUpdater updater;

			public UpdaterIconCodeParser(IconCodeUpdater updater)
			{
				this.updater = updater;
			}

			protected override void OnError(Parser.Parser.ParseRun run, Parser.ParserErrorArgs e)
			{
				base.OnError(run, e);
				List<IconCodeParserError> errorsBuilder = updater.errorsBuilder;
				// Grammar errors have no owning icon command, so null is passed as the command.
				if (errorsBuilder != null)
					errorsBuilder.Add(new IconCodeParserError(null, e.Error));
			}

			protected override void OnStickRegion(Parser.Parser.ParseRun run, int regionStart, int regionEnd)
			{
				base.OnStickRegion(run, regionStart, regionEnd);
				List<int[]> stickedRegionsBuilder = updater.stickedRegionsBuilder;
				if (stickedRegionsBuilder != null)
					stickedRegionsBuilder.Add(new int[2] { regionStart, regionEnd });
			}

			protected override void OnInlineComment(Parser.Parser.ParseRun run, InlineCodeCommand inlineCommentCommand)
			{
				base.OnInlineComment(run, inlineCommentCommand);
				List<InlineCodeCommand> inlineCommentCommandsBuilder = updater.inlineCommentCommandsBuilder;
				if (inlineCommentCommandsBuilder != null)
					inlineCommentCommandsBuilder.Add(inlineCommentCommand);
			}
		}

		private class UpdaterBaltieTokenizer : BaltieTokenizer
		{
			private IconCodeUpdater updater;

			public UpdaterBaltieTokenizer(IconCodeUpdater updater, Grammar grammar, IconCollection coll, Template template)
				: base(grammar, coll, template)
			{
				this.updater = updater;
			}

			/// <summary>
			/// Each token is inspected for errors found outside this parse. Inline code results
			/// carry their own error list, and a type-cast command carries its updater's errors.
			/// Both are added together with the command they belong to.
			/// </summary>
			public override ParseSymbol Get()
			{
				ParseSymbol result = base.Get();
				if (result != null)
				{
					object data;

					InlineCodeParseResults inlineResults = result.Data as InlineCodeParseResults;
					if (inlineResults != null)
					{
						List<IconCodeParserError> errorsBuilder = updater.errorsBuilder;
						if (errorsBuilder != null)
						{
							foreach (Parser.ParserError error in inlineResults.Errors)
								errorsBuilder.Add(new IconCodeParserError(inlineResults.Command, error));
						}
					}
					else if ((data = result.Data as TypeCastKeywordCommand) != null)
					{
						List<IconCodeParserError> errorsBuilder = updater.errorsBuilder;
						if (errorsBuilder != null)
						{
							foreach (Parser.ParserError error in ((TypeCastKeywordCommand) data).Updater.Errors)
								errorsBuilder.Add(new IconCodeParserError((IconCommand) data, error));
						}
					}
				}
				return result;
			}
		}
	}
}
