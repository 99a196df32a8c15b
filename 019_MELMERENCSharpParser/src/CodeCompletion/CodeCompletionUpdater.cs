/*
 * Parses the text of an ICodeCompletionTextSource on the updater's worker run and publishes the
 * resulting code tree and parser errors. Setting Source or Area, or a SourceChanged event from the
 * current source, calls Invalidate; the worker reads both fields under SyncRoot and picks the
 * parser entry point from the area. Errors reach the parser's Error event and are collected into a
 * per-run list. The tree and errors are published only if no restart was signalled during the run,
 * and OnRestartSignalledChanged sets the running parser's Terminate flag to cut a parse short.
 */
using System;
using System.Collections;
using System.IO;
using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.Tools.Utility;

namespace MELMEREN.CSharpParser.CodeCompletion
{
	public class CodeCompletionUpdater : AbstractUpdater
	{
		/// <summary>
		/// Shared empty array, so Errors returns an empty array rather than null before the first
		/// whole run.
		/// </summary>
		private static readonly ParserError[] EmptyErrors = new ParserError[0];

		private CodeCompletionArea area;
		private ICodeCompletionTextSource source;
		/// <summary>
		/// One delegate instance is used for both subscribing and unsubscribing in the Source
		/// setter.
		/// </summary>
		private EventHandler sourceSourceChangedHandler;

		private CodeCompletionCSharpParser parser;
		private ParserError[] errors = EmptyErrors;
		private ExtensionCodeNode codeNode;
		/// <summary>
		/// Non-null only while ThreadProcess runs; parser_Error drops errors that arrive when it is
		/// null.
		/// </summary>
		private ArrayList errorsBuilder;

		public CodeCompletionUpdater(CodeCompletionArea area)
		{
			this.sourceSourceChangedHandler = new EventHandler(this.sourceSourceChanged);
			this.area = area;
		}

		public ICodeCompletionTextSource Source
		{
			get
			{
				lock (this.SyncRoot)
				{
					return this.source;
				}
			}
			set
			{
				lock (this.SyncRoot)
				{
					// Detach from the previous source so its edits no longer invalidate this
					// updater.
					if (this.source != null)
					{
						this.source.SourceChanged -= this.sourceSourceChangedHandler;
					}
					this.source = value;
					if (this.source != null)
					{
						this.source.SourceChanged += this.sourceSourceChangedHandler;
					}
				}
				// Invalidate is called after the lock is released.
				this.Invalidate();
			}
		}

		public CodeCompletionArea Area
		{
			get
			{
				lock (this.SyncRoot)
				{
					return this.area;
				}
			}
			set
			{
				lock (this.SyncRoot)
				{
					this.area = value;
				}
				this.Invalidate();
			}
		}

		public ExtensionCodeNode CodeNode
		{
			get
			{
				lock (this.SyncRoot)
				{
					return this.codeNode;
				}
			}
		}

		public ParserError[] Errors
		{
			get
			{
				lock (this.SyncRoot)
				{
					return this.errors;
				}
			}
		}

		private void sourceSourceChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		protected override void ThreadProcess()
		{
			this.parser = new CodeCompletionCSharpParser();
			ParserErrorHandler eh = new ParserErrorHandler(this.parser_Error);
			this.parser.Error += eh;

			try
			{
				this.errorsBuilder = new ArrayList();
				// Cleared at the start of the run so that a restart signalled during this run can
				// be seen at its end.
				this.RestartSignalled = false;

				#region - prepare Source and Area -

				TextReader reader;
				CodeCompletionArea area;
				ICodeCompletionTextSource source;
				// Both values are read under one lock so the run sees a consistent pair of area
				// and source.
				lock (this.SyncRoot)
				{
					area = this.area;
					source = this.source;
				}
				if (source != null)
				{
					reader = source.GetText();
					// Only StatementBlock gets a BlockCodeNode as the root; every other area
					// passes null.
					this.parser.ResetResult(source.ParentObjectProvider, source.ParentTextLocation, (area == CodeCompletionArea.StatementBlock) ? new BlockCodeNode() : null);
				}
				else
				{
					reader = null;
				}

				#endregion

				if (reader != null)
				{
					// CodeCompletionCSharpParser doesn't support incremental parsing,
					// because the only thing that could be potentially reused from
					// previous run is the root code node object, but the parser isn't
					// bound to it in anyway.

					using (reader)
					{
						// Empty text skips tokenizing and parsing, but the run still publishes the
						// parser's tree and an empty error list.
						if (reader.Peek() != -1)
						{
							CSharpTokenizer tokenizer = new CSharpTokenizer(
								new ScannerReader(reader)
								);

							// parse
							switch (area)
							{
								case CodeCompletionArea.CompilationUnit:
									CSharpParser.Launcher.Default.ParseFile(this.parser, tokenizer);
									break;

								case CodeCompletionArea.ClassBody:
									CSharpParser.Launcher.Default.ParseClassBody(this.parser, tokenizer);
									break;

								case CodeCompletionArea.NamespaceBody:
									CSharpParser.Launcher.Default.ParseNamespaceBody(this.parser, tokenizer);
									break;

								// Statements and StatementBlock are parsed identically; they
								// differ only in the root node passed to ResetResult.
								case CodeCompletionArea.Statements:
								case CodeCompletionArea.StatementBlock:
									CSharpParser.Launcher.Default.ParseBlock(this.parser, tokenizer);
									break;

								case CodeCompletionArea.Expression:
									CSharpParser.Launcher.Default.ParseExpression(this.parser, tokenizer);
									break;

								case CodeCompletionArea.Type:
									CSharpParser.Launcher.Default.ParseType(this.parser, tokenizer);
									break;

								default:
									// An area value without a parse entry point aborts the run;
									// the finally block still detaches the parser.
									throw new InvalidOperationException();
							}
						}
					}
				}

				// tree and errors only of a whole run: a run stopped by a restart (an edit, or a
				// Suspend for a lookup) left a partial tree, and the last whole one stays
				if (!this.RestartSignalled)
				{
					this.codeNode = this.parser.ResultCodeTree;
					this.errors = (ParserError[])this.errorsBuilder.ToArray(typeof(ParserError));
				}
			}
			finally
			{
				// Cleared before detaching the handler so any late Error event is ignored.
				this.errorsBuilder = null;

				// stop listening to parser
				this.parser.Error -= eh;

				// release reference to parser
				this.parser = null;
			}
		}

		protected override void OnRestartSignalledChanged()
		{
			// A local copy is taken because ThreadProcess may set the field to null between the
			// check and the use.
			MELMEREN.Parser.Parser localParser = this.parser;			// if restarting at the wrong time
			if (localParser != null)								// parser might be unset...
			{
				// Terminate mirrors RestartSignalled, so clearing the signal also clears
				// Terminate.
				localParser.Terminate = this.RestartSignalled;		// ...so this is the workaround.
			}
		}

		private void parser_Error(object sender, ParserErrorArgs e)
		{
			ArrayList errorsBuilder = this.errorsBuilder;
			if (errorsBuilder != null)
			{
				errorsBuilder.Add(e.Error);
			}
		}
	}
}
