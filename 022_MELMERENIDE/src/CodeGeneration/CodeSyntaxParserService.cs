/*
 * Runs a background syntax check over the code text produced by an InstantCodeService and hands
 * the resulting parser errors to that service's highlighter. Each CodeOutputAvailable event builds
 * a tokenizer over the new text and restarts the nested driver with it. The driver's parser
 * reports each error through OnError into the shared errors list. OnStarted empties that list at
 * the start of every run, and OnFinished passes it on together with the location captured when
 * that run began.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.CSharpParser;

namespace MELMEREN.IDE.CodeGeneration
{
	public class CodeSyntaxParserService: IDisposable
	{
		// Fields

		private BackgroundParsingDriver jobDriver;
		private InstantCodeService instantCodeService;
		/// <summary>
		/// Filled from the parser's Error event on the job thread and cleared at the start of each
		/// run, so it holds only the errors of the most recent parse.
		/// </summary>
		private List<ParserError> errors;


		public CodeSyntaxParserService(InstantCodeService instantCodeService)
		{
			errors = new List<ParserError>();
			jobDriver = new BackgroundParsingDriver(this);

			this.instantCodeService = instantCodeService;
			this.instantCodeService.CodeOutputAvailable += new EventHandler(NewInstantCode);
		}


		public void Dispose()
		{
			if (jobDriver != null)
			{
				instantCodeService.CodeOutputAvailable -= new EventHandler(NewInstantCode);

				jobDriver.Dispose();
				jobDriver = null;
			}
		}

		public void Refresh()
		{
			// Re-parses the last received text without waiting for new output; TryStart decides
			// when this does nothing.
			jobDriver.TryStart();
		}

		private void NewInstantCode(object sender, EventArgs e)
		{
			if (instantCodeService.ProjectItem == null)
				return;

			string data = instantCodeService.CodeOutput;
			CodeLocation location = instantCodeService.ProjectItem.LastCodeLocation;

			// Both the text and a code location are needed, because the location is what the
			// collected errors are shown against; otherwise the event is ignored.
			if (data != null && location != null)
				jobDriver.Restart(new CSharpTokenizer(new ScannerReader(new StringReader(data))), location, data);
		}


		private void OnStarted()
		{
			errors.Clear();
		}

		private void OnFinished(CodeLocation location)
		{
			if (instantCodeService.Highlighter != null)
				instantCodeService.Highlighter.ShowErrors(
					errors, location, instantCodeService.ProjectItem);
		}

		private void OnError(ParserErrorArgs e)
		{
			errors.Add(e.Error);
		}

		#region BackgroundParsingDriver class

		private class BackgroundParsingDriver: BackgroundJobDriver
		{
			private CSharpParser.CSharpParser parser;
			private Tokenizer input;
			private string text;
			private CodeLocation location;
			private CodeLocation currentLocation;
			private CodeSyntaxParserService parentService;

			public BackgroundParsingDriver(CodeSyntaxParserService parentService)
			{
				this.parentService = parentService;

				parser = new CSharpParser.CSharpParser();
				parser.Error += new ParserErrorHandler(parser_Error);
			}


			public void Restart(MELMEREN.Parser.Tokenizer input, CodeLocation location, string t)
			{
				if (input == null)
					throw new ArgumentNullException("input");

				// The lock keeps TryStart from swapping in another tokenizer between these
				// assignments and the call to Start.
				lock (this)
				{
					this.input = input;
					this.text = t;
					this.location = location;

					Start();
				}
			}

			public void TryStart()
			{
				// Skipped on the job thread itself, so a run cannot restart itself from inside its
				// own job.
				if (System.Threading.Thread.CurrentThread != JobThread)
				{
					lock (this)
					{
						// A tokenizer reading from a StringReader is used up by one parse, so a
						// fresh one over the stored text lets the new parse start from the
						// beginning.
						if (text != null)
							input = new CSharpTokenizer(new ScannerReader(new StringReader(text)));
						Start();
					}
				}
			}

			protected override void OnWaiting()
			{
			}

			protected override void SignalTermination()
			{
				// Asks the running parse to stop early; JobInit clears the flag again so the next
				// run is not cut short.
				parser.Terminate = true;
			}

			protected override void JobInit()
			{
				parser.Terminate = false;
			}

			protected override void JobRun()
			{
				parentService.OnStarted();

				// Copied when the run begins, so a Restart that changes the location mid-run does
				// not make JobDone report these errors against the newer location.
				currentLocation = location;

				try
				{
					CSharpParser.CSharpParser.Launcher.Default.ParseFile(parser, input);
				}
				catch (Exception e)
				{
					// Parser failures are logged as nonfatal and not rethrown.
					XUtility.ErrorReportingLogger.ReportNonfatalException(e);
				}
			}

			protected override void JobDone()
			{
				parentService.OnFinished(currentLocation);
			}

			protected override string JobName
			{
				get
				{
					return "Syntax Error Highlighter";
				}
			}

			private void parser_Error(object sender, ParserErrorArgs e)
			{
				parentService.OnError(e);
			}
		}
		#endregion // BackgroundParsingDriver class
	}
}
