using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using MELMEREN.Localization;

namespace MELMEREN.Parser
{
	/// <summary>
	/// This abstract class allows to create customized shift-reduce parsers.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A derived class has to implement the <see cref="ReduceAction"/>, which is executed
	/// upon each reduce step. Additionally, the static <see cref="StartAutomaton(Parser, Tokenizer, object)"/>
	/// is usually used by a derived class to start the parser by passing an instance
	/// of itself.
	/// </para>
	/// </remarks>
	[DebuggerStepThrough]
	public abstract class Parser
	{
		/// <summary>The general errors which can occur during syntax analysis.</summary>
		public enum GeneralError
		{
			/// <summary>Unexpected end of input.</summary>
			UnexpectedEndOfInput = 0,
			/// <summary>End of input expected.</summary>
			ExpectedEndOfInput = 1
		}

		/// <summary>Defines the sources of symbol discard actions.</summary>
		protected enum SymbolDiscardSource
		{
			/// <summary>The symbol was discard from the parser's stack.</summary>
			Stack = 0,
			/// <summary>The symbol was discard from the input stream.</summary>
			Input = 1
		}

		/// <summary>The maximum of successful shifts until an eventually emitted error will be reported.</summary>
		private const int DefaultSuppressMessagesCount = 2;

		private readonly Grammar grammar;
		/// <summary>
		/// The event accessors are synchronized; ReportError invokes this delegate without that
		/// lock, which is fine for reading since delegates are immutable and the field read is
		/// atomic.
		/// </summary>
		private ParserErrorHandler _Error;
		/// <summary>
		/// This flag belongs to the parser instance, not to a run, so once it is set every later
		/// run on the same instance stops before its first step until it is cleared again.
		/// </summary>
		private bool terminate;
		private bool catchComments;
		private PreprocessInputSymbolDelegate _PreprocessRawInputSymbol;

		/// <summary>
		/// When a parser derived class implements an automaton, it must return 
		/// a symbol which triggers the action which discards the offending token.
		/// </summary>
		protected abstract Symbol ErrorRecoverySymbol { get; }

		/// <summary>
		/// Executed upon each reduce step of the automaton.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="rule">The rule by which the reduction takes place.</param>
		/// <param name="lhsSymbol">The left-hand side symbol created by the reduction.</param>
		protected abstract void ReduceAction(ParseRun run, Rule rule, ParseSymbol lhsSymbol);

		#region Tracing and Debugging

		/// <summary>
		/// Debugging output hook. Calls to this method are only compiled when the
		/// PARSER_DEBUGGING compiler switch is set.
		/// </summary>
		[Conditional("PARSER_DEBUGGING")]
		public static void WriteDebug(string msg)
		{
		}

		#endregion

		#region Protected static members

		/// <summary>
		/// Starts a new parsing run for a given parser, tokenizer and
		/// eventually additional arguments to the run itself.
		/// </summary>
		/// <param name="parser">
		/// The parser by which the parsing steps are implemented.
		/// </param>
		/// <param name="input">
		/// The tokenizer which provides the input to be parsed.
		/// </param>
		/// <param name="parseRunArgs">Additional arguments for a run instance.</param>
		/// <returns>
		/// True iff the parser has accepted the input. So, if the returned value is false,
		/// the operation has failed due to syntax errors.
		/// </returns>
		protected static bool StartAutomaton(Parser parser, Tokenizer input, object parseRunArgs)
		{
			if (parser == null)
				throw new ArgumentNullException("parser");
			return parser.StartAutomaton(input, parseRunArgs);
		}

		/// <summary>
		/// Starts a new parsing run for a given parser, tokenizer and
		/// eventually additional arguments to the run itself.
		/// </summary>
		/// <param name="parser">
		/// The parser by which the parsing steps are implemented.
		/// </param>
		/// <param name="input">
		/// The tokenizer which provides the input to be parsed.
		/// </param>
		/// <param name="initConf">
		/// The initial start configuration for the parse run. This defines which start
		/// syntax is to be parsed.
		/// </param>
		/// <param name="parseRunArgs">Additional arguments for a run instance.</param>
		/// <returns>
		/// True iff the parser has accepted the input. So, if the returned value is false,
		/// the operation has failed due to syntax errors.
		/// </returns>
		protected static bool StartAutomaton(Parser parser, Tokenizer input, ParserInitConfiguration initConf, object parseRunArgs)
		{
			if (parser == null)
				throw new ArgumentNullException("parser");
			return parser.StartAutomaton(input, initConf, parseRunArgs);
		}

		/// <summary>
		/// Starts a new parsing run for a given parser, tokenizer and
		/// eventually additional arguments to the run itself.
		/// </summary>
		/// <param name="parser">
		/// The parser by which the parsing steps are implemented.
		/// </param>
		/// <param name="input">
		/// The tokenizer which provides the input to be parsed.
		/// </param>
		/// <param name="initState">
		/// Defines from which inital state the parser should start its automaton.
		/// This says which kind of syntax is to be parsed.
		/// </param>
		/// <param name="stopSymbol">Defines the end of the parsed input.</param>
		/// <param name="parseRunArgs">Additional arguments for a run instance.</param>
		/// <returns>
		/// True iff the parser has accepted the input. So, if the returned value is false,
		/// the operation has failed due to syntax errors.
		/// </returns>
		protected static bool StartAutomaton(Parser parser, Tokenizer input, LRState initState, Symbol stopSymbol, object parseRunArgs)
		{
			if (parser == null)
				throw new ArgumentNullException("parser");
			return parser.StartAutomaton(input, initState, stopSymbol, parseRunArgs);
		}

		/// <summary>Puts quotations marks around of a given name of an input token.</summary>
		/// <param name="name">The name to be quoted.</param>
		protected static string QuoteInputName(string name)
		{
			return LocalizationManager.GetString("MELMEREN.Parser.Parser.Quotation", name);
		}

		/// <summary>The error message upon an InternalParserErrorException.</summary>
		protected static string InternalParserErrorMessage
		{
			get { return LocalizationManager.GetString("MELMEREN.Parser.Parser.InternalParserError"); }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new parser with a given set of parser grammar tables to operate over.
		/// </summary>
		/// <param name="grammar">
		/// The set of parser tables which define the grammar used by this parser.
		/// </param>
		public Parser(Grammar grammar)
		{
			this.grammar = grammar;
		}

		#endregion

		#region Public properties and members

		/// <summary>The grammar by which this parser does it's job.</summary>
		public Grammar Grammar
		{
			get { return grammar; }
		}

		/// <summary>Occurs when an error was detected upon the currently parsed input.</summary>
		public event ParserErrorHandler Error
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _Error += value; }
			// Adding and removing handlers lock on this instance through
			// MethodImplOptions.Synchronized.
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _Error -= value; }
		}

		/// <summary>
		/// Indicates whether the automaton should terminate immediatetly.
		/// This may be automatically set to true by several protected virtual methods,
		/// e.g. if too much syntax errors occur upon the input or an exception
		/// had to be handled internally.
		/// </summary>
		/// <remarks>
		/// Set this property to true TO IMMEDIATELY TERMINATE THE PARSING STEP,
		/// whenever one of the virtual protected parser methods has a custom implementation
		/// which would like the parser to shut down. The parser will not invoke any
		/// callbacks after this value has been set to true.
		/// </remarks>
		public bool Terminate
		{
			get { return terminate; }
			set { terminate = value; }
		}

		/// <summary>
		/// Read-write property. Set this value to true whenever the comments inside the 
		/// parsed input should be returned to the parser. Setting this property to true
		/// does also imply performance loss when parsing.
		/// </summary>
		/// <remarks>
		/// <para>
		/// If this property is set to <see langword="true"/> while a parse run of this parser
		/// instance is ongoing, it is not defined in which way the presence of comments
		/// in the parsed text is affected. This may differ from implementation of the
		/// parser or may be undefined since comment recognition may be also affected by
		/// filtering in the upstream tokenizer. The inplemented commenting behaviour is
		/// described below.
		/// </para>
		/// <note>
		/// Setting this property to <see langword="true"/> triggers the parser to
		/// hand through tokens which define the comments inside the parsed input.
		/// Especially upcoming code generators need to take care about this fact.
		/// </note>
		/// <para>
		/// For the parser at hand, all recognized comments are thrown away before being 
		/// passed to the underlying parser. Only the outer-most comment is respected 
		/// with respection to the reduced rule. This means that any passed comments from 
		/// above describe a set of inner comments, which are covered by the outer-most. 
		/// The ordering of the covered comments is defined as to whether they precede 
		/// the symbol or follow it. For example, if a symbol a should be reduced to a A
		/// using a rule of the form A : a, and both symbols had associated comments, 
		/// the comment on a precedes the comment on A as soon as the syntax analysis 
		/// reports it. Moreover, when a symbol is covered by an outer rule, the comment 
		/// on the outer rule prevails. That is, reducing A to a B comment on A is what's 
		/// documented as the outer-most comment.
		/// </para>
		/// </remarks>
		public bool CatchComments
		{
			get { return catchComments; }
			set { catchComments = value; }
		}

		/// <summary>Occurs when the parser processes input from the provided input stream.</summary>
		public event PreprocessInputSymbolDelegate PreprocessRawInputSymbol
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _PreprocessRawInputSymbol += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _PreprocessRawInputSymbol -= value; }
		}

		#endregion

		#region Protected virtual methods

		/// <summary>
		/// Gets called whenever the parser gets a general error messages 
		/// and needs a localized message for it.
		/// </summary>
		/// <param name="run">
		/// The sender of the request, that is, the instance where the parser is running in at the moment.
		/// </param>
		/// <param name="error">
		/// A general error identifier.
		/// </param>
		/// <returns>
		/// A string containing a localized error message which is associated
		/// with the general error identifier given in <paramref name="error"/>.
		/// </returns>
		protected virtual string GetGeneralErrorMessage(ParseRun run, GeneralError error)
		{
			switch (error)
			{
				case GeneralError.UnexpectedEndOfInput:
					return LocalizationManager.GetString("MELMEREN.Parser.Parser.UnexpectedEndOfInput");
				case GeneralError.ExpectedEndOfInput:
					return LocalizationManager.GetString("MELMEREN.Parser.Parser.ExpectedEndOfInput");
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Translates a specified syntax errors code indicator to the
		/// matching textual error description.
		/// </summary>
		/// <param name="errorCode">
		/// The code of the syntax error. This code is generated from inside of the parsing
		/// engine.
		/// </param>
		/// <returns>
		/// A localized descriptive error message which is to be displayed if the given
		/// syntax error occurs.
		/// </returns>
		/// <remarks>
		/// The localized message are automatically resolved from the assembly's resources.
		/// </remarks>
		/// <seealso cref="MELMEREN.Localization.LocalizationManager.GetString(String, Object[])"/>
		protected virtual string TranslateErrorCodeToMessage(int errorCode)
		{
			return LocalizationManager.GetString("MELMEREN.Parser.Parser.SyntaxErrorNo", errorCode);
		}

		/// <summary>
		/// Creates a parser error based on the information currently available from
		/// the parsing automaton instance.
		/// </summary>
		/// <param name="grammar">The grammar of the parser used for this analysis step instance.</param>
		/// <param name="currentState">The current state which caused the error.</param>
		/// <param name="unexpectedSymbol">The symbol which originally was considered in the automaton.</param>
		/// <returns>The parser error object to be reported from the receiver of this request.</returns>
		protected ParserError CreateError(ParseRun run, Grammar grammar, LRState currentState, ParseSymbol unexpectedSymbol)
		{
			if (grammar == null)
				throw new ArgumentNullException("grammar");
			if (unexpectedSymbol == null)
				throw new ArgumentNullException("unexpectedSymbol");

			int error;
			// A negative code means the grammar has no specific message for this state and symbol,
			// so the generic message for unexpected input or end of input is used instead.
			if ((error = grammar.GetErrorMessage(currentState, (unexpectedSymbol).Symbol)) < 0)
				return CreateError(run, unexpectedSymbol);

			return CreateError(TranslateErrorCodeToMessage(error), unexpectedSymbol.Region, 
				unexpectedSymbol.RegionStart, unexpectedSymbol.RegionEnd, unexpectedSymbol);
		}

		/// <summary>
		/// Creates a parser error based on the information currently available from
		/// the parsing automaton instance.
		/// </summary>
		/// <param name="run">The parse run instance from which the call is issued.</param>
		/// <param name="unexpectedSymbol">The symbol which is current at the parser instance when the error occured.</param>
		/// <returns>The parser error object to be reported from the receiver of this request.</returns>
		protected ParserError CreateError(ParseRun run, ParseSymbol unexpectedSymbol)
		{
			if (unexpectedSymbol == null)
				throw new ArgumentNullException("unexpectedSymbol");

			// At the end symbol there is no token text worth quoting, so the general
			// unexpected-end message is used.
			string msg = unexpectedSymbol.Symbol.Type == SymbolType.End 
				? GetGeneralErrorMessage(run, GeneralError.UnexpectedEndOfInput) : CreateUnexpectedSymbolErrorMessage(unexpectedSymbol);

			return CreateError(msg, unexpectedSymbol.Region, unexpectedSymbol.RegionStart, unexpectedSymbol.RegionEnd, unexpectedSymbol);
		}

		/// <summary>
		/// Creates a textual error message for when an unexpected input symbol has been encountered by the parser.
		/// </summary>
		/// <param name="unexpectedSymbol">The encountered unexpected symbol.</param>
		/// <returns>The textual error message.</returns>
		protected virtual string CreateUnexpectedSymbolErrorMessage(ParseSymbol unexpectedSymbol)
		{
			return LocalizationManager.GetString("MELMEREN.Parser.Parser.UnexpectedInput", QuoteInputName(GetSymbolName(unexpectedSymbol)));
		}

		/// <summary>
		/// Creates a parser error based on the general concept of additionally available information (e.g. symbol data).
		/// </summary>
		/// <param name="errorMessage">A textual error message.</param>
		/// <param name="region">The region where the error occurred.</param>
		/// <param name="regionStart">The starting position of the error's region.</param>
		/// <param name="regionEnd">The ending position of the error's region.</param>
		/// <param name="errorCausingSymbol">The symbol which was currently read by the parser when the error occurred.</param>
		/// <returns>The parser error.</returns>
		protected virtual ParserError CreateError(string errorMessage, ParseRegion region, int regionStart, int regionEnd, ParseSymbol errorCausingSymbol)
		{
			return new ParserError(errorMessage, region, regionStart, regionEnd);
		}

		/// <summary>
		/// Creates a parser error and points at a specified location, and a group of expected symbols.
		/// </summary>
		/// <param name="location">The location in the parsed input.</param>
		/// <param name="position">The 0-based character index in the parsed input.</param>
		/// <param name="expected">The symbols we expected, but did not read.</param>
		/// <returns>
		/// A <see cref="ParserError"/> instance containing the analysis error in text
		/// and positoning information on it.
		/// </returns>
		protected ParserError CreateError(ParseLocation location, int position, params string[] expected)
		{
			return CreateError(new ParseRegion(location), position, position, expected);
		}

		/// <summary>
		/// Creates a parser error and points at a specified region, and a group of expected symbols.
		/// </summary>
		/// <param name="region">The region in the parsed input.</param>
		/// <param name="expected">The symbols we expected, but did not read.</param>
		/// <returns>
		/// A <see cref="ParserError"/> instance containing the analysis error in text
		/// and positoning information on it.
		/// </returns>
		protected ParserError CreateError(ParseRegion region, int regionStart, int regionEnd, params string[] expected)
		{
			if (expected == null)
				throw new ArgumentNullException("expected");

			string error;
			// With no names at all, the one-name message is used with the placeholder for an
			// unavailable symbol name.
			if (expected.Length == 0)
				error = LocalizationManager.GetString("MELMEREN.Parser.Parser.ExpectedInput1", QuoteInputName(LocalizationManager.GetString("MELMEREN.Parser.Parser.SymbolNameNotAvailable")));
			else if (expected.Length == 1)
				error = LocalizationManager.GetString("MELMEREN.Parser.Parser.ExpectedInput1", QuoteInputName(expected[0]));
			else if (expected.Length == 2)
				error = LocalizationManager.GetString("MELMEREN.Parser.Parser.ExpectedInput2", QuoteInputName(expected[0]), QuoteInputName(expected[1]));
			else
			{
				// With three or more names, all but the last two are fed one by one into the list
				// template and the last two go into the final template; each pass replaces error,
				// so only the list entry for the name at count - 1 reaches the final message.
				error = string.Empty;
				int count = expected.Length - 2;
				for (int i = 0; i < count; i++)
					error = LocalizationManager.GetString("MELMEREN.Parser.Parser.ExpectedInputNList", QuoteInputName(expected[i]));
				error = LocalizationManager.GetString("MELMEREN.Parser.Parser.ExpectedInputN", error, QuoteInputName(expected[count]), QuoteInputName(expected[count + 1]));
			}
			return new ParserError(error, region, regionStart, regionEnd);
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Initializes and starts an instance of a <see cref="ParseRun"/> automaton.
		/// </summary>
		/// <param name="input">The input to be parsed.</param>
		/// <param name="parseRunArgs">Additional parse run arguments.</param>
		/// <returns>
		/// <see langword="true"/> if the input is a valid string composed of the tokens
		/// produced by the underlying tokenizer and was completely consumed by the parser;
		/// otherwise <see langword="false"/>.
		/// </returns>
		protected bool StartAutomaton(Tokenizer input, object parseRunArgs)
		{
			return StartAutomaton(input, grammar.InitLRState, null, parseRunArgs);
		}

		/// <summary>
		/// Initializes and starts an instance of a <see cref="ParseRun"/> automaton.
		/// </summary>
		/// <param name="input">The input to be parsed.</param>
		/// <param name="initConf">The start config determining the parsed start rule.</param>
		/// <param name="parseRunArgs">Additional parse run arguments.</param>
		/// <returns>
		/// <see langword="true"/> if the input is a valid string composed of the tokens
		/// produced by the underlying tokenizer and was completely consumed by the parser;
		/// otherwise <see langword="false"/>.
		/// </returns>
		protected bool StartAutomaton(Tokenizer input, ParserInitConfiguration initConf, object parseRunArgs)
		{
			if (initConf == null)
				throw new ArgumentNullException("initConf");
			return StartAutomaton(input, initConf.InitState, initConf.StopSymbol, parseRunArgs);
		}

		/// <summary>
		/// Initializes and starts an instance of a <see cref="ParseRun"/> automaton.
		/// </summary>
		/// <param name="input">The input to be parsed.</param>
		/// <param name="initState">The initial automaton state.</param>
		/// <param name="stopSymbol">The end or stop symbol.</param>
		/// <param name="parseRunArgs">Additional parse run arguments.</param>
		/// <returns>
		/// <see langword="true"/> if the input is a valid string composed of the tokens
		/// produced by the underlying tokenizer and was completely consumed by the parser;
		/// otherwise <see langword="false"/>.
		/// </returns>
		protected virtual bool StartAutomaton(Tokenizer input, LRState initState, Symbol stopSymbol, object parseRunArgs)
		{
			ParseRun run = CreateParseRun(input, initState, stopSymbol, parseRunArgs);
			return run.Start();
		}

		/// <summary>
		/// Instantiates a new <see cref="ParseRun"/> instance for internal inspection purposes.
		/// </summary>
		/// <param name="input">The input tokenizer instance.</param>
		/// <param name="initState">The initial automaton state.</param>
		/// <param name="stopSymbol">The end or stop symbol.</param>
		/// <param name="args">The parse run arguments.</param>
		/// <returns>The <see cref="ParseRun"/> object which automaton has been created.</returns>
		protected virtual ParseRun CreateParseRun(Tokenizer input, LRState initState, Symbol stopSymbol, object args)
		{
			// The args parameter is not passed on; catchComments is read now, so later changes to
			// CatchComments do not reach this run.
			return new ParseRun(this, input, catchComments, initState, stopSymbol);
		}

		/// <summary>
		/// Called by an automaton engine when it has to create a symbol internally
		/// and has to instanciate an object which represents this symbol.
		/// </summary>
		/// <param name="run">The parser engine which is used in the current parse run.</param>
		/// <param name="symbol">The symbol to be represented by the new instance.</param>
		/// <param name="regionStart">The 0-based index of the character matching the given symbol's begining.</param>
		/// <param name="regionEnd">The 0-based index matching the given symbol's succeeding character after its ending.</param>
		/// <param name="comment">A comment which directly covers the lesser symbols grouped by this new symbol.</param>
		/// <param name="region">The region covered by the new symbol.</param>
		/// <param name="empty">Whether the new symbol is an empty reduction.</param>
		/// <returns>A new symbol instance which represents the provided symbol.</returns>
		/// <remarks>
		/// <para>
		/// Generally, this instance is used for parser side extensions to the token and symbol
		/// classes. The default implementation simply creates plain instances of the parser's 
		/// default symbol class. A derived parser class may customize the returned symbol by 
		/// overriding this method but must observe the following.
		/// </para>
		/// <para>
		/// (1) <paramref name="comment"/> is guaranteed to be <see langword="null"/> iff. comment categories are not enabled,
		/// ie. the <see cref="CatchComments"/> property is set to <see langword="false"/>. Otherwise
		/// <paramref name="comment"/> can both be <see langword="null"/> or not, if a comment exists
		/// on a grouped symbol or not respectively.
		/// </para>
		/// <para>
		/// (2) If <paramref name="empty"/> is <see langword="true"/> the returned symbol must be instantiatable
		/// adhering to the semantics described in the <see cref="ParseSymbol"/> class.
		/// </para>
		/// <para>
		/// (3) The implementation is free to remember what's being passed here and to utilize this as discussed in
		/// <see cref="ParseSymbol.SetState(LRState)"/>.
		/// </para>
		/// <para>
		/// (4) No validity checks must be opted. As a matter of fact, this mechanism is designed
		/// only for type implementation purposes.
		/// </para>
		/// </remarks>
		protected virtual ParseSymbol CreateStackSymbol(ParseRun run, Symbol symbol, 
			ParseRegion region, int regionStart, int regionEnd, ParseComment comment, bool empty)
		{
			return new ParseSymbol(symbol, region, regionStart, regionEnd, comment, empty);
		}

		/// <summary>
		/// Reports an error which has occured within a parse run.
		/// This causes the error message to be passed to registered delegates unless
		/// the parse run is currently suppressing error messages.
		/// </summary>
		/// <param name="run">The parse run from which this method is called.</param>
		/// <param name="error">The error to be reported.</param>
		/// <remarks>
		/// <para>
		/// This general error reporting method delegates its work to the <see cref="OnErrorOccurred"/>
		/// and <see cref="OnError"/> methods. Moreover, a possibly registered <see cref="Error"/> event
		/// handler is run when emitting the error message.
		/// </para>
		/// <para>
		/// This method should be used to emit notification messages from aside the parser. General
		/// recommendation is <strong>not</strong> to call any of the virtual members defined by this
		/// class except the <see cref="ReduceAction"/> method whenever it is necessary to emit an informal
		/// message by overriding one of these methods. Instead, call this method. This way,
		/// the global error mechanism is preserved.
		/// </para>
		/// </remarks>
		protected void ReportError(ParseRun run, ParserError error)
		{
			ReportError(run, error, false);
		}

		/// <summary>
		/// Reports a <see cref="ParserError"/> eventually in the context of a currently running automaton
		/// parse run instance.
		/// </summary>
		/// <param name="run">The parse run instance in which the error has occured.</param>
		/// <param name="error">The <see cref="ParserError"/> to be emitted.</param>
		/// <param name="dontSuppress">
		/// Whether to ignore suppression state of the provided parse run instance.
		/// If set to <see langword="true"/>, the error will not be ignored on the
		/// suppression state conditions. If <see langword="false"/>, the parse
		/// run's state is consulted first and the error may eventually be ignored.
		/// </param>
		/// <remarks>
		/// <para>
		/// This general error reporting method delegates its work to the <see cref="OnErrorOccurred"/>
		/// and <see cref="OnError"/> methods. Moreover, a possibly registered <see cref="Error"/> event
		/// handler is run when emitting the error message.
		/// </para>
		/// <para>
		/// This method should be used to emit notification messages from aside the parser. General
		/// recommendation is <strong>not</strong> to call any of the virtual members defined by this
		/// class except the <see cref="ReduceAction"/> method whenever it is necessary to emit an informal
		/// message by overriding one of these methods. Instead, call this method. This way,
		/// the global error mechanism is preserved.
		/// </para>
		/// </remarks>
		protected void ReportError(ParseRun run, ParserError error, bool dontSuppress)
		{
			if (run == null)
				throw new ArgumentNullException("run");

			ParserErrorArgs e = new ParserErrorArgs(error);
			// OnErrorOccurred sees every error, suppressed or not; only OnError and the Error
			// event are gated by suppression.
			OnErrorOccurred(run, e);

			if (dontSuppress || !run.SuppressErrorMessages)
			{
				OnError(run, e);
				if (_Error != null)
					_Error(this, e);
			}
		}

		/// <summary>
		/// Preprocesses a symbol read from the input tokenizer for acceptance into the parser,
		/// first by <see cref="OnPreprocessRawInputSymbol"/>, then by the registered
		/// <see cref="PreprocessRawInputSymbol"/> handlers.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="symbol">The symbol read from the input tokenizer.</param>
		/// <returns>The preprocessed represenatation of the symbol, or <see langword="null"/> to skip it.</returns>
		/// <remarks>This routine cannot be overridden.</remarks>
		private ParseSymbol GetPreprocessedRawInputSymbol(ParseRun run, ParseSymbol symbol)
		{
			// The virtual hook runs first and its result, which may be null, is what the event
			// handlers receive by reference and may replace.
			symbol = OnPreprocessRawInputSymbol(run, symbol);
			PreprocessInputSymbolDelegate handler = _PreprocessRawInputSymbol;
			if (handler != null)
				handler(run, ref symbol);
			return symbol;
		}

		/// <summary>
		/// This method is the parser-customizable entry point where each symbol read from the input tokenizer
		/// can be preprocessed. Returning <see langword="null"/> purges the symbol from the parser's input stream,
		/// and a further symbol is read.
		/// </summary>
		/// <param name="run">The parserr run automaton instance which invokes this routine.</param>
		/// <param name="symbol">The symbol to preprocess prior to fowarding to the syntax analysis automaton.</param>
		/// <returns>The preprocessed symbol or <see langword="null"/> indicating that the symbol shall be purged out of the parser's input stream.</returns>
		/// <remarks>
		/// It is acceptable for an overriding method to call the base method when the execution flow should proceed with symbol resolution.
		/// </remarks>
		protected virtual ParseSymbol OnPreprocessRawInputSymbol(ParseRun run, ParseSymbol symbol)
		{
			return symbol;
		}

		/// <summary>
		/// This method is the parser-customizable entry point where in the symbols which passed the raw input preprocessing
		/// and the filtering of the parse run can be tagged or replaced before they are handed to the automaton.
		/// </summary>
		/// <param name="run">The parser run which has requested to tag the given symbol.</param>
		/// <param name="symbol">The symbol which shall be tagged. This is never <see langword="null"/>.</param>
		/// <returns>
		/// The symbol to be processed by the automaton, or <see langword="null"/> to skip it.
		/// </returns>
		/// <remarks>
		/// It is acceptable for an overriding method to call the base method when the execution flow should proceed with tagging.
		/// </remarks>
		protected virtual ParseSymbol OnPreprocessInputSymbol(ParseRun run, ParseSymbol symbol)
		{
			return symbol;
		}

		/// <summary>
		/// This method is the parser-customizable entry point where in syntax errors can be intercepted. It is important to note 
		/// that this method may be invoked several times, that is, the error processing uses an error suppression mechanism (within
		/// a given range of accurate right shifts of the internal parser stack) which consumes tokens from the input each time, but
		/// avoids outputting too much message boxes. Therefore it is a good idea to implement this handler in a way that will keep 
		/// silent when asking the user because of the mentioned reason. It is also a good idea to immediately terminate input parsing
		/// if there are too many errors. It should also be acceptable to implement error filtering and discard some syntax errors
		/// before finally reporting it to the user.
		/// </summary>
		/// <param name="run">
		/// The parse run automaton in which this method is requested to handle an error.
		/// </param>
		/// <param name="e">
		/// Provides information about the recognized error.
		/// </param>
		protected virtual void OnErrorOccurred(ParseRun run, ParserErrorArgs e) { }

		/// <summary>
		/// Called for each error which is not suppressed, before the <see cref="Error"/> event is raised.
		/// The default implementation does nothing.
		/// </summary>
		/// <param name="run">The parse run automaton in which the error has occured.</param>
		/// <param name="e">Provides information about the recognized error.</param>
		protected virtual void OnError(ParseRun run, ParserErrorArgs e) { }

		/// <summary>
		/// This method is designed for parser handling which should be moved into token or token state swap inside the parser.
		/// In such a case, the implementation of that feature can make use of the state entry event rather than searching buggy code points
		/// how to handle all the possible state swaps. Like this method might be useful to handle comment skipping or automatic scope
		/// adjusting. The default implementation does nothing.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		protected virtual void OnStateEntered(ParseRun run) { }

		/// <summary>
		/// This method is the parser-customizable entry point where in the parser's starting event can be implemented.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		protected virtual void OnStarting(ParseRun run) { }

		/// <summary>
		/// This method is the entry point where in the parser can be customized to handle its termination resulting from successfull parsing or an aborting parser event.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="data">The data of the left-hand side symbol at the top of the parser's stack.</param>
		/// <param name="accept">Indicates whether the parser accepted the parsed input.</param>
		/// <remarks>
		/// <para>
		/// When <paramref name="accept"/> is <see langword="false"/> the parser has not managed to complete parsing successfully. This may have
		/// different reasons: either an unrecoverable syntax error has occured, or <see cref="Parser.Terminate"/> has been set to
		/// <see langword="true"/> by the user or other custom code in one of the overridden parser methods.
		/// </para>
		/// </remarks>
		protected virtual void OnFinished(ParseRun run, object data, bool accept) { }

		/// <summary>
		/// Gives a textual name for a given parser symbol.
		/// </summary>
		/// <param name="symbol">The symbol for which the name is queested.</param>
		/// <returns>The textual name for the given token.</returns>
		protected virtual string GetSymbolName(ParseSymbol symbol)
		{
			if (symbol == null)
				return LocalizationManager.GetString("MELMEREN.Parser.Parser.SymbolNameNotAvailable");
			string name = symbol.Data as string;
			// Symbol data that is a string is preferred as the name, so token text shows up in
			// messages instead of the grammar symbol name.
			return name != null ? name : GetSymbolName(symbol.Symbol);
		}

		/// <summary>
		/// Gives a textual name for a given parser symbol.
		/// </summary>
		/// <param name="symbol">The symbol for which the name is queested.</param>
		/// <returns>The textual name for the given token.</returns>
		protected virtual string GetSymbolName(Symbol symbol)
		{
			return symbol != null ? symbol.Name : LocalizationManager.GetString("MELMEREN.Parser.Parser.SymbolNameNotAvailable");
		}

		/// <summary>
		/// This method is the parser-customizable entry point where in a raw input symbol can be handled once it has been
		/// consumed, or when it has been rejected by the raw input preprocessing. The default implementation does nothing.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="symbol">The raw symbol which has been read from the input.</param>
		protected virtual void OnRawInputConsumed(ParseRun run, ParseSymbol symbol) { }

		/// <summary>
		/// This method is the parser-customizable entry point where in the input lookahead symbol which caused a syntax error
		/// may be substituted for another one. It is acceptable for an overriding method to call the base method when
		/// the execution flow should proceed with error processing.
		/// </summary>
		/// <param name="lookaheadSymbol">
		/// An input symbol which has bee read from the input stream, but regarded as being not acceptable for the current
		/// parser state.
		/// </param>
		/// <returns>
		/// Return <see langword="null"/> to indicate that regular error processing should take place.
		/// Return some symbol to let the parser continue with that symbol as its lookahead instead.
		/// </returns>
		protected virtual ParseSymbol ErrorSymbolRepairing(ParseSymbol lookaheadSymbol)
		{
			return null;
		}

		/// <summary>
		/// Indicates whether the offending input symbol is to be discarded before error recovery begins.
		/// </summary>
		protected virtual bool DiscardErrorInputSymbol
		{
			get { return false; }
		}

		/// <summary>
		/// This method is the parser-customizable entry point where in any symbol which is discarded by the parser's automaton due to an error are allowed to be processed.
		/// That includes input symbols (from the input stream) as well as symbols at the parser's stack. Note that multiple calls may be issued.
		/// Also, the error mechanism may consume plenty of input symbols until the parser is consistent again, so don't spawn any UI when the symbol which is mentioned here is not interesting anyway.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="symbol">The symbol which has been discarded. This is never <see langword="null"/>.</param>
		/// <param name="discardSource">
		/// The source of the discarding. If this value is <see cref="SymbolDiscardSource.Stack"/> the discarded <paramref name="symbol"/> originates
		/// from the internal parser stack. Otherwise, if this value is <see cref="SymbolDiscardSource.Input"/> it indicates that the discarded
		/// <paramref name="symbol"/> originates from the regular parser input stream.
		/// </param>
		/// <param name="errorSymbolData">The data accumulated thus far.</param>
		/// <returns>The accumulated data with awareness of <paramref name="symbol"/>.</returns>
		protected virtual object OnSymbolDiscarding(ParseRun run, ParseSymbol symbol, SymbolDiscardSource discardSource, object errorSymbolData)
		{
			return errorSymbolData;
		}

		/// <summary>
		/// Triggers when a new symbol is pushed on top of the parsing stack.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="symbol">The symbol instance.</param>
		protected internal virtual void OnStackPush(ParseRun run, ParseSymbol symbol) { }

		/// <summary>
		/// Triggers when a the parsing stack is reduced by a given number of elements.
		/// </summary>
		/// <param name="run">The parse run automaton in which this method is called.</param>
		/// <param name="count">The number of elements being popped off the parsing stack.</param>
		protected internal virtual void OnStackPop(ParseRun run, int count) { }

		#endregion

		#region ParseRun class declaration

		/// <summary>
		/// Implements the interface of <see cref="Parser"/> different
		/// implementations for the parser class design concept.
		/// </summary>
		public class ParseRun
		{
			#region Static helper methods
			private static ParserInitConfiguration CheckForNull(ParserInitConfiguration initConf)
			{
				if (initConf == null)
					throw new ArgumentNullException("initConf");
				return initConf;
			}

			/// <summary>
			/// Retrieves the region in which a top portion of the stack is located.
			/// </summary>
			/// <param name="run">The parse run in which to determin the region.</param>
			/// <param name="topCount">The number of symbols atop the stack to consider. Should consider any empty symbols among them.</param>
			/// <param name="regionStart">The 0-based index describing the first character of the effected stack part.</param>
			/// <param name="regionEnd">The 0-based index describing the first character beyond the effected stack part.</param>
			/// <returns>The parse region corresponding to the 0-based character indices given by <paramref name="regionStart"/> and <paramref name="regionEnd"/> resp.</returns>
			private static ParseRegion GetRegionOfStackTop(ParseRun run, int topCount, out int regionStart, out int regionEnd)
			{
				ParseStack stack = run.Stack;
				if (stack.Count > 0)
				{
					// see how many top symbols are not empty
					for ( ; topCount > 0; topCount--)
					{
						ParseSymbol s = stack[stack.Count - topCount];
						if (!s.Empty || s.Comment != null)
							break;
					}

					// The region runs from the deepest non-empty symbol to the top of the stack;
					// the names of the two locals are swapped relative to their roles.
					if (topCount > 0)
					{
						// adjust the range
						ParseSymbol symbolRegionStart = stack[stack.Count - 1];
						ParseSymbol symbolRegionEnd = stack[stack.Count - topCount];
						regionStart = symbolRegionEnd.RegionStart;
						regionEnd = symbolRegionStart.RegionEnd;
						return new ParseRegion(symbolRegionEnd.Region.Start, symbolRegionStart.Region.End);
					}
					else
						regionStart = regionEnd = run.CurrentInputPosition;
					// When every considered symbol is empty, the region collapses to a point at
					// the current input position.
					return new ParseRegion(run.currentInputLocation);
				}
				else
					regionStart = regionEnd = 0;
				// With an empty stack there is nothing to measure, so the default region with
				// position 0 is used.
				return new ParseRegion();
			}
			#endregion

			private readonly Parser parser;
			private readonly Tokenizer input;
			private readonly bool catchComments;
			private readonly LRState initState;
			private readonly Symbol endSymbol;
			private readonly ParseStack stack;
			private LRState currentState;
			private ParseLocation currentInputLocation;
			private ParseLocation shiftedInputLocation;
			private int currentInputPosition;
			private int shiftedInputPosition;
			private bool errorRecovering;
			private bool suppressErrorMessages;
			private LRState[] errorStackLayer;
			private ParseSymbol currentRawInput;

			#region Constructor

			/// <summary>
			/// Instantiates a new shift-reduce parser automaton.
			/// </summary>
			/// <param name="parser">The parser instance by which this automaton is managed.</param>
			/// <param name="input">The input string which is to be analyzed.</param>
			/// <param name="catchComments">Tells whether to recognize comments.</param>
			/// <param name="initConf">
			/// The initial start configuration for the parse run. This defines which start
			/// syntax is to be parsed.
			/// </param>
			public ParseRun(Parser parser, Tokenizer input, bool catchComments, ParserInitConfiguration initConf)
				: this(parser, input, catchComments, CheckForNull(initConf).InitState, initConf.StopSymbol)
			{ }

			/// <summary>
			/// Instantiates a new shift-reduce parser automaton.
			/// </summary>
			/// <param name="parser">The parser instance by which this automaton is managed.</param>
			/// <param name="input">The input string which is to be analyzed.</param>
			/// <param name="catchComments">Tells whether to recognize comments.</param>
			public ParseRun(Parser parser, Tokenizer input, bool catchComments, LRState initState, Symbol endSymbol)
			{
				if (parser == null)
					throw new ArgumentNullException("parser", "Parser not specified for this parse run.");
				if (initState == null)
					throw new ArgumentNullException("initState", "Initial state for parsing missing.");
				this.parser = parser;
				this.input = input;
				this.catchComments = catchComments;
				this.initState = initState;
				this.endSymbol = endSymbol;
				this.stack = new ParseStack(this);
				// Both the current and the shifted positions start at the tokenizer's position, so
				// errors before the first shift point at the start of the input.
				this.shiftedInputLocation = this.currentInputLocation = this.input.CurrentLocation;
				this.shiftedInputPosition = this.currentInputPosition = this.input.CurrentPosition;
			}
			#endregion

			/// <summary>The parser instance by which this automaton run is managed.</summary>
			public Parser Parser
			{
				get { return parser; }
			}

			/// <summary>Parser's stack.</summary>
			public ParseStack Stack
			{
				[DebuggerStepThrough]
				get { return stack; }
			}

			/// <summary>The parser initial state.</summary>
			public LRState InitState
			{
				[DebuggerStepThrough]
				get { return initState; }
			}

			/// <summary>Parser's current state.</summary>
			public LRState CurrentState
			{
				[DebuggerStepThrough]
				get { return currentState; }
			}

			/// <summary>Indicates wheter the parser is currently processing its error handling.</summary>
			public bool ErrorRecovering
			{
				[DebuggerStepThrough]
				get { return errorRecovering; }
			}

			/// <summary>Indicates wheter the parser is suppressing new error emission.</summary>
			public bool SuppressErrorMessages
			{
				[DebuggerStepThrough]
				get { return suppressErrorMessages; }
			}

			/// <summary>The current input token's starting location.</summary>
			public ParseLocation CurrentInputLocation
			{
				[DebuggerStepThrough]
				get { return currentInputLocation; }
			}

			/// <summary>The current input token's 0-based start position in source code.</summary>
			public int CurrentInputPosition
			{
				[DebuggerStepThrough]
				get { return currentInputPosition; }
			}

			/// <summary>The last shifted input token's ending location.</summary>
			public ParseLocation ShiftedInputLocation
			{
				[DebuggerStepThrough]
				get { return shiftedInputLocation; }
			}

			/// <summary>The last shifted input token's 0-based end position in source code.</summary>
			public int ShiftedInputPosition
			{
				[DebuggerStepThrough]
				get { return shiftedInputPosition; }
			}

			#region Parsing method

			/// <summary>
			/// Use this method to fire up the shift-reduce algorithm. The stack is cleaned up
			/// upon termination.</summary>
			/// <returns>
			/// <see langword="true"/> if the input is a valid string composed of the tokens
			/// produced by the underlying tokenizer and was completely consumed by the parser;
			/// otherwise <see langword="false"/>.
			/// </returns>
			public bool Start()
			{
				return Start(true);
			}

			/// <summary>
			/// Use this method to fire up the shift-reduce algorithm.</summary>
			/// <param name="cleanupStack">Whether to cleanup the stack upon overall termination.</param>
			/// <returns>
			/// <see langword="true"/> if the input is a valid string composed of the tokens
			/// produced by the underlying tokenizer and was completely consumed by the parser;
			/// otherwise <see langword="false"/>.
			/// </returns>
			public bool Start(bool cleanupStack)
			{
				ParseSymbol symb;
				return Start(cleanupStack, true, out symb);
			}

			/// <summary>
			/// Use this method to fire up the shift-reduce algorithm.</summary>
			/// <param name="cleanupStack">Whether to cleanup the stack upon overall termination.</param>
			/// <param name="reportEOFExpected">Triggers report of an error if <see cref="Parser.GeneralError.ExpectedEndOfInput"/>.</param>
			/// <param name="laSymbol">Returns the lookahead symbol which was current when the parser stopped, if any.</param>
			/// <returns>
			/// <see langword="true"/> if the input is a valid string composed of the tokens
			/// produced by the underlying tokenizer and was completely consumed by the parser;
			/// otherwise <see langword="false"/>.
			/// </returns>
			public bool Start(bool cleanupStack, bool reportEOFExpected, out ParseSymbol laSymbol)
			{
				parser.OnStarting(this);
				bool result = StartParsing(reportEOFExpected, out laSymbol);
				// The data of the top symbol is read before the stack is cleared, so OnFinished
				// still gets the result value.
				object data = stack.Count > 0 ? stack[stack.Count - 1].Data : null;
				if (cleanupStack)
					stack.Clear();
				// Flush runs even when the stack is not cleared.
				stack.Flush();
				parser.OnFinished(this, data, result);
				return result;
			}

			/// <summary>Returns the number of succesful shifts (ie., a chain of reduce operations counts 1, any expected shift operation an additional 1) required to display syntax error messages again.</summary>
			protected virtual int SuppressMessagesCount
			{
				get { return DefaultSuppressMessagesCount; }
			}

			/// <summary>The core algorithm.</summary>
			private bool StartParsing(bool reportEOFExpected, out ParseSymbol laSymbol)
			{
				ParseSymbol currentSymbol = null;
				int suppressMessages;
				int errorSuppressCountDown;
				LRAction action;
				try
				{
					currentState = initState;
					parser.OnStateEntered(this);
					suppressMessages = 0;
					errorSuppressCountDown = SuppressMessagesCount;
					while (!parser.Terminate)
					{
						// A default action is taken without reading a token, so the lookahead is
						// loaded only when a state actually needs it.
						if (null != currentState.DefaultAction)
							action = currentState.DefaultAction;
						else
						{
							if (null == currentSymbol)
								currentSymbol = LoadNewToken();
							action = currentState[currentSymbol.Symbol];
						}

						try
						{
							if (action != null)
							{
								switch (action.Action)
								{
									case Action.Shift:
										if (null == currentSymbol)
											throw new InvalidOperationException("Parser tables contain consistency errors.");
										// not in error recovering mode anymore
										errorRecovering = false;
										// We push the new symbol first and eventually change the state later, 
										// or skip it later in case of ACCEPT. This is required to pass the first 
										// stack element to the reduce methods, especially in the case when a 
										// reduce operation covers an empty string completely, and begins at the 
										// bottom of the stack (hence, also covers the first symbol).
										currentSymbol.SetState(currentState = action.Target);
										parser.OnStateEntered(this);
										stack.Push(currentSymbol);
										ShiftLocations(currentSymbol);
										// ConsumeToken clears the lookahead unless it is the end
										// symbol, so the end token stays current and is never read
										// past.
										ConsumeToken(this, ref currentSymbol);
										// Each successful shift counts the suppression down;
										// reaching zero makes errors visible again. Example: with
										// the default count 2, the second shift after recovery
										// re-enables messages.
										if (suppressMessages > 0 && --suppressMessages == 0)
											suppressErrorMessages = false;
										continue;
									case Action.Reduce:
										HandleReduce(action.Rule, ref currentSymbol);
										// Reducing to the stop symbol with only that symbol left
										// on the stack completes the start syntax.
										if (Object.ReferenceEquals(endSymbol, action.Rule.LhsSymbol) && stack.Count == 1)
										{
											// Without the end-of-input check, trailing input is
											// left to the caller through laSymbol.
											if (!reportEOFExpected)
												return true;

											// If LA token isn't a end symbol, we report that the end of input was expected
											if (null == currentSymbol)
												currentSymbol = LoadNewToken();
											if (SymbolType.End == currentSymbol.Symbol.Type)
												return true;
											parser.ReportError(this, new ParserError(parser.GetGeneralErrorMessage(this, GeneralError.ExpectedEndOfInput),
												currentSymbol.Region, currentSymbol.RegionStart, currentSymbol.RegionEnd));
											return false;
										}
										continue;
									case Action.Accept:
										// Locations are updated so ShiftedInputPosition ends at
										// the accepted symbol.
										ShiftLocations(currentSymbol);
										return true;
									default:
										throw new InvalidOperationException();
								}
							}

							// no action for the lookahead symbol: a syntax error
							ParseSymbol correctedSymbol = parser.ErrorSymbolRepairing(currentSymbol);
							if (null != correctedSymbol)
							{
								// The repaired symbol is retried from the current state without
								// any error being reported.
								currentSymbol = correctedSymbol;
								continue;
							}
							// For the end symbol the positions are advanced so the error points at
							// the end of the input.
							if (SymbolType.End == currentSymbol.Symbol.Type)
								ShiftLocations(currentSymbol);

							parser.ReportError(this, this.Parser.CreateError(this, parser.Grammar, currentState, currentSymbol));

							// Termination requested while handling the error ends the loop, and
							// the run reports failure.
							if (parser.Terminate)
								break;
							// we don't really start error recovering when in it
							if (suppressMessages == errorSuppressCountDown)
							{
								if (currentSymbol.Symbol.Type == SymbolType.End)
									return false;
								System.Diagnostics.Trace.Assert(false, "Parser has entered an unexpected state.");
								ConsumeToken(this, ref currentSymbol);
								continue;
							}
						}
						catch (SyntaxErrorException e)
						{
							//perhaps this error message is handled later, 
							//so give the chance to suppress it only here
							parser.ReportError(this, e.Error);
							if (parser.Terminate)
								break;
						}

						// When the derived parser asks for it, the offending token is dropped
						// before recovery; the end symbol is never dropped.
						if (null != currentSymbol && parser.DiscardErrorInputSymbol)
							ConsumeToken(this, ref currentSymbol);

						// there is no valid reduction, so let's start error recovering
						errorRecovering = true;
						suppressErrorMessages = true;
						// Suppression restarts from the full count after every recovery.
						suppressMessages = errorSuppressCountDown;

						Symbol errSymbol = parser.ErrorRecoverySymbol;
						// A parser without an error symbol has no recovery, so the first syntax
						// error ends the run with failure.
						if (errSymbol == null)
							return false;

						// Discard from the input all symbols which cannot shift the current stack element.
						// When it runs out of input symbols, we fail.
						ParseSymbol topOfStack = stack.Peek();
						int regionStart, regionEnd;
						// Until stack symbols are popped, the error symbol is an empty region at
						// the end of the current top symbol.
						regionStart = regionEnd = null != topOfStack ? topOfStack.RegionEnd : 0;
						ParseRegion region = null == topOfStack ? new ParseRegion() : new ParseRegion(topOfStack.Region.End);
						object data = null;

						if (null == currentSymbol)
							currentSymbol = LoadNewToken();

						// Now we try to find a shift state which contains an ERROR symbol that we can insert into the stack.
						bool discardedInputToken = false;
						int recoveryTopStackPosition;
						// Input tokens are dropped until some stack depth can shift the error
						// symbol and then accept the lookahead; reaching the end symbol first ends
						// the run with failure.
						while ((recoveryTopStackPosition = FindRecoveryStackState(errSymbol, currentSymbol.Symbol)) < 0)
						{
							if (currentSymbol.Symbol.Type == SymbolType.End) //  we are out of luck
								return false;

							data = parser.OnSymbolDiscarding(this, currentSymbol, SymbolDiscardSource.Input, data);
							ConsumeToken(this, ref currentSymbol);	// discard input and try agin
							// The lookahead is always cleared here since the end symbol already
							// returned, so a new token is needed.
							currentSymbol = LoadNewToken();
							discardedInputToken = true;
						}

						// Pop off states until we find a state that shifts the ERROR symbol
						ParseComment comment = null;
						while (stack.Count > recoveryTopStackPosition)
						{
							// Only popped symbols that cover input or hold a comment widen the
							// error region leftward; the deepest commented symbol's comment is
							// kept.
							if (!topOfStack.Empty || topOfStack.comment != null)
							{
								if (topOfStack.comment != null)
									comment = topOfStack.comment;
								regionStart = topOfStack.RegionStart;
								region.Start = topOfStack.Region.Start;
							}
							stack.Pop(1);
							// The symbol is handed to OnSymbolDiscarding after it is popped, and
							// the returned data becomes the error symbol's Data.
							data = parser.OnSymbolDiscarding(this, topOfStack, SymbolDiscardSource.Stack, data);
							topOfStack = stack.Peek();
						}

						// Shift the ERROR symbol onto the stack, reducing first where the tables demand it
						if ((action = (currentState = null != topOfStack ? topOfStack.State : initState)[errSymbol]) == null)
							return false;

						// Reductions on the error symbol are carried out for real, matching what
						// FindRecoveryStackState simulated.
						while (action.Action == Action.Reduce)
						{
							try
							{
								HandleReduce(action.Rule, ref currentSymbol);
							}
							catch (SyntaxErrorException)
							{
								//dismiss this one and wait for new token
							}
							if (Object.ReferenceEquals(endSymbol, action.Rule.LhsSymbol) && stack.Count == 1)
							{
								if (!reportEOFExpected)
									return true;

								// If LA token isn't a end symbol, we report that the end of input was expected
								if (currentSymbol.Symbol.Type != SymbolType.End)
								{
									parser.ReportError(this, new ParserError(parser.GetGeneralErrorMessage(this, GeneralError.ExpectedEndOfInput),
										currentSymbol.Region, currentSymbol.RegionStart, currentSymbol.RegionEnd));
									return false;
								}
								return true;
							}
							action = currentState[errSymbol];
						}

						// The simulation found a shift, so anything else here means the tables and
						// the simulation disagree.
						if (action == null || action.Action != Action.Shift)
							throw new InvalidOperationException();

						ParseSymbol newStackSymbol = parser.CreateStackSymbol(this, errSymbol, region, 
							regionStart, regionEnd, comment, !discardedInputToken);
						newStackSymbol.Data = data;
						newStackSymbol.SetState(currentState = action.Target);
						parser.OnStateEntered(this);
						stack.Push(newStackSymbol);
					}
					return false;
				}
				finally
				{
					// Runs on every exit, including exceptions, so laSymbol and the recovery flags
					// are always set on return.
					laSymbol = currentSymbol;
					errorRecovering = false;
					suppressErrorMessages = false;
				}
			}

			#region Error recovery methods

			/// <summary>
			/// Returns the stack position for an error recovery in which a state is found that
			/// contains a matching ERROR symbol and accepts the lookahead symbol.
			/// </summary>
			/// <param name="errorSymbol">The matching ERROR symbol to consider.</param>
			/// <param name="laSymbol">The lookahead symbol.</param>
			/// <returns>
			/// -1 if there is no match found <br/>
			/// 0 if the bottom of the stack has been reached <br/>
			/// 1 .. (stack.length - 1) otherwise
			/// </returns>
			private int FindRecoveryStackState(Symbol errorSymbol, Symbol laSymbol)
			{
				// The layer array is created on first use and kept for later recoveries within
				// this run.
				if (null == errorStackLayer)
					errorStackLayer = new LRState[8];

				int i = stack.Count;
				// Each stack depth is tried from the top down, starting a simulated layer from
				// that entry's state; the returned value is the stack count to keep.
				while (i-- > 0)
				{
					errorStackLayer[0] = stack[i].State;
					if (RecoveryTest(i, i + 1, errorSymbol, laSymbol))
						return i + 1;
				}
				// Last, the initial state below the whole stack is tried.
				if (!RecoveryTest(0, 0, errorSymbol, laSymbol))
					return -1;
				return 0;
			}

			/// <summary>A recursive function which determines error recovery.</summary>
			/// <param name="stackLayerIndex">0-based first element in virtual stack layer, -1 when the layer covers all of the stack, and stackTop otherwise.</param>
			/// <param name="stackTop">number of elements considered in the current invocation.</param>
			/// <param name="errorSymbol">The current layer error symbol being considered.</param>
			/// <param name="laSymbol">The current lookahead symbol when no reduction on errorSymbol is allowed, otherwise <see langword="null"/>.</param>
			private bool RecoveryTest(int stackLayerIndex, int stackTop, Symbol errorSymbol, Symbol laSymbol)
			{
				// States above stackLayerIndex come from the simulated layer, those below from the
				// real stack, and position 0 means the initial state; the real stack is never
				// changed.
				LRState currentState = stackTop > stackLayerIndex ? errorStackLayer[stackTop - stackLayerIndex - 1] : (stackTop > 0 ? stack[stackTop - 1].State : initState);
				while (null != currentState)
				{
					LRAction action = currentState[errorSymbol];
					if (null == action)
						return false;	// no wording at this position
					switch (action.Action)
					{
						case Action.Reduce:
							// A simulated reduction pops RhsCount entries, and when that goes
							// below the layer the layer start moves down with it.
							stackTop -= action.Rule.RhsCount;
							if (stackTop < stackLayerIndex)
								stackLayerIndex = stackTop;
							currentState = stackTop > stackLayerIndex ? errorStackLayer[stackTop - stackLayerIndex - 1] : (stackTop > 0 ? stack[stackTop - 1].State : initState);

							LRAction gotoAction = currentState[action.Rule.LhsSymbol];
							if (gotoAction == null || gotoAction.Action != Action.Goto)
								throw new InvalidOperationException();
							// The goto target is written at the new layer top.
							SetErrorStackLayer(stackTop++ - stackLayerIndex, currentState = gotoAction.Target);

							// if this reduction would cause EOF then the parse tree is complete
							if (Object.ReferenceEquals(endSymbol, action.Rule.LhsSymbol) && stackTop == 1)
								return true;
							break;
						case Action.Shift:
							SetErrorStackLayer(stackTop++ - stackLayerIndex, action.Target);
							if (null == laSymbol)
								return true;
							// After the error symbol shifts, the lookahead is tested from the new
							// state; passing null makes that nested test succeed as soon as it
							// shifts.
							return RecoveryTest(stackLayerIndex, stackTop, laSymbol, null);
						case Action.Goto:
							currentState = action.Target;
							break;
						case Action.Error:
							return false;
						case Action.Accept:
							return true;
					}
				}
				return false;
			}

			/// <summary>Sets an error stack layer.</summary>
			/// <param name="index">The index in <see cref="errorStackLayer"/> to set.</param>
			/// <param name="value">The value to set.</param>
			private void SetErrorStackLayer(int index, LRState value)
			{
				// The array grows to at least double its size, or to index + 1 if that is larger.
				// Example: length 8 and index 20 give 21 entries.
				if (index >= errorStackLayer.Length)
				{

					++index;
					const int Factor = 2;
					int baseSize = Factor * errorStackLayer.Length;
					LRState[] grown = new LRState[index > baseSize ? index : baseSize];
					Array.Copy(errorStackLayer, grown, errorStackLayer.Length);
					errorStackLayer = grown;
				}
				errorStackLayer[index] = value;
			}

			#endregion

			private void ShiftLocations(ParseSymbol symbol)
			{
				// The shifted position is the end of this symbol; the current position is where
				// the tokenizer now stands.
				shiftedInputLocation = symbol.Region.End;
				shiftedInputPosition = symbol.RegionEnd;
				currentInputLocation = input.CurrentLocation;
				currentInputPosition = input.CurrentPosition;
			}

			private void HandleReduce(Rule rule, ref ParseSymbol lookAheadSymbol)
			{
				int regionStart, regionEnd;

				// Calculate the symbol's region as being spanned by its children
				ParseRegion region = GetRegionOfStackTop(this, rule.RhsCount, out regionStart, out regionEnd);

				// Now, how about the comments which might be passed into the new LHS symbol?
				ParseComment currentComment = null;
				// Only the first comment found from the deepest right-hand symbol upward is passed
				// to the new symbol.
				if (catchComments)
				{
					// if comments are stored along with the symbols they cover, count them
					// in so we will let the LHS symbol know about the ones who reside inside
					int topCount = stack.Count;
					for (int i = topCount - rule.RhsCount; i < topCount; i++)
					{
						ParseComment c;								
						if (null != (c = (stack[i]).comment))
						{
							currentComment = c;
							break;
						}
					}
				}

				// Create the symbol to push at the end, pass comments into the constructor so it may decide
				// how to handle them best.
				ParseSymbol newSymbol = parser.CreateStackSymbol(this, rule.LhsSymbol, region, regionStart, regionEnd, currentComment, rule.RhsCount == 0);
				try
				{
					InternalReduceAction(rule, newSymbol, ref lookAheadSymbol);
				}
				finally
				{
					// The stack is reduced even when a reduce action throws, so it stays
					// consistent for the SyntaxErrorException handling in the caller.
					StackTopReduce(newSymbol, rule.RhsCount);
				}
			}

			private void StackTopReduce(ParseSymbol lhsSymbol, int rhsCount)
			{
				// handle default action: (pseudo-)reduce to the left-hand-side symbol of the rule, as scheduled
				stack.Pop(rhsCount);
				ParseSymbol topOfStack = stack.Peek();
				// The goto is looked up from the state uncovered after popping, or from the
				// initial state when the stack is empty.
				LRAction action = (currentState = topOfStack != null ? topOfStack.State : initState)[lhsSymbol.Symbol]; // this action is Goto
				if (action == null || action.Action != Action.Goto)
					throw new InvalidOperationException("Parser tables contain consistency errors.");

				// push symbol and its state onto the stack
				lhsSymbol.SetState(currentState = action.Target);
				parser.OnStateEntered(this);
				stack.Push(lhsSymbol);
			}
				
			private void InternalReduceAction(Rule rule, ParseSymbol lhsSymbol, ref ParseSymbol lookAheadSymbol)
			{
				ParseSymbol lookAhead = lookAheadSymbol;
				// The tokenizer sees the reduction before the derived parser's ReduceAction.
				input.ReduceAction(rule, lhsSymbol, stack, ref lookAhead);
				// the tokenizer may replace the lookahead, but neither drop nor introduce one
				if (null != lookAheadSymbol)
				{
					if (null == lookAhead)
						throw new InvalidOperationException();
					lookAheadSymbol = lookAhead;
				}
				else if (null != lookAhead)
					throw new InvalidOperationException();
				parser.ReduceAction(this, rule, lhsSymbol);
			}

			/// <summary> 
			/// Reports a syntax error to the parser which manages this parse run.
			/// </summary>
			/// <param name="error">The error to be reported.</param>
			protected void ReportError(ParserError error)
			{
				parser.ReportError(this, error);
			}
			#endregion

			#region Input reading methods

			private ParseSymbol ReadFromTokenizer()
			{
				return input.Get();
			}

			/// <summary>
			/// Fetches a symbol from the input tokenizer and preprocesses it for acceptance into the parser.
			/// This method is repeated until <see cref="OnPreprocessRawInputSymbol"/> has returned a non-<see langword="null"/> value.
			/// </summary>
			/// <returns>The preprocessed represenatation of some symbol read from the input tokenizer.</returns>
			/// <remarks>This routine cannot be overridden.</remarks>
			protected ParseSymbol GetNextRawInputToken()
			{
				if (currentRawInput != null)
					parser.OnRawInputConsumed(this, currentRawInput);
				ParseSymbol symbol;
				// Symbols the preprocessing rejects are still reported as consumed before the next
				// one is read.
				while ((symbol = parser.GetPreprocessedRawInputSymbol(this, currentRawInput = ReadFromTokenizer())) == null)
					parser.OnRawInputConsumed(this, currentRawInput);
				currentInputLocation = symbol.Region.Start;
				currentInputPosition = symbol.RegionStart;
				// The preprocessed symbol replaces the raw one, so the next call reports the
				// preprocessed symbol as consumed.
				currentRawInput = symbol;
				return symbol;
			}

			/// <summary>
			/// Gets a new token for the automaton to operate on.
			/// </summary>
			/// <remarks>
			/// <para>
			/// Raw input is filtered by <see cref="FilterInputToken"/>.
			/// Non-<see langword="null"/> results from that method are then passed to
			/// the <see cref="OnPreprocessInputSymbol"/> method; this is repeated until
			/// a non-<see langword="null"/> symbol results.
			/// </para>
			/// </remarks>
			/// <returns>Some token for further work by the automaton.</returns>
			private ParseSymbol GetInputToken()
			{
				ParseSymbol raw;
				// Symbols removed by filtering or by OnPreprocessInputSymbol are skipped until one
				// survives both.
				while (null != (raw = GetNextRawInputToken()))
					if (null != (raw = FilterInputToken(raw)) && null != (raw = parser.OnPreprocessInputSymbol(this, raw)))
						break;
				return raw;
			}

			/// <summary>
			/// Is here to do something with meaning to symbols which were mix-n-matched (filtered, ie. computed) by <see cref="GetNextRawInputToken"/>.
			/// </summary>
			/// <param name="symbol">Never <see langword="null"/>.</param>
			/// <returns>Filtered symbol.</returns>
			/// <remarks>
			/// Ie. the method is invoked after <see cref="OnPreprocessRawInputSymbol"/> has done its work.
			/// </remarks>
			protected virtual ParseSymbol FilterInputToken(ParseSymbol symbol)
			{
				return symbol;
			}

			/// <summary>
			/// Loads a new token to the current automaton's parse run instance.
			/// </summary>
			private ParseSymbol LoadNewToken()
			{
				return GetInputToken();
			}

			/// <summary>Consumes a look-ahead symbol, unless it is the end symbol.</summary>
			/// <param name="run">The parse run in which the symbol is consumed.</param>
			/// <param name="symbol">Set to <c>null</c> unless it denotes the end of input.</param>
			private void ConsumeToken(ParseRun run, ref ParseSymbol symbol)
			{
				if (SymbolType.End != symbol.Symbol.Type)
					symbol = null;
			}

			#endregion
		}

		#endregion
	}
}
