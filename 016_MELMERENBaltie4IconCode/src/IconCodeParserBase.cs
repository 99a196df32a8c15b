/*
 * Parses icon code using a compiled grammar that is read from an embedded resource on a background
 * thread, which the static constructor starts. Every path to the grammar goes through
 * IconCodeGrammar, which waits once for that thread, so constructors, start states and symbol
 * lookups block until loading ends. The class adapts the generic parser in four ways. A special
 * symbol creates stack entries that save currentContext when pushed and restore it when popped,
 * calling virtual hooks as they do. Symbols that carry IconCommand data get tooltip-based names
 * and error messages. Reductions by single-symbol rules copy Data up to the left-hand side.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Reflection;

using MELMEREN.Parser;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode
{
    public class IconCodeParserBase : MELMEREN.Parser.Parser
    {
        #region Private data member initialization
        /// <summary>
        /// Loader thread handle. IconCodeGrammar sets it to null after the first join, so a null
        /// value means the grammar is ready.
        /// </summary>
        private static Thread iconCodeGrammarLoadingThread;
        private static object loadingSync;
        /// <summary>
        /// Runs once, on first use of the class, so grammar loading starts before any parser is
        /// built. It also resets the lazily cached fields to null.
        /// </summary>
        static IconCodeParserBase()
        {
            loadingSync = new object();
            defaultInitConf = null;
            argumentInitConf = null;
            symbol_SAVE_CONTEXT = null;
            symbol_ERROR2 = null;

            iconCodeGrammarLoadingThread = new Thread(IconCodeGrammarLoadingRoutine);
            iconCodeGrammarLoadingThread.Name = "IconCode grammar loader";
            // As a background thread, an unfinished load does not keep the process alive at
            // shutdown.
            iconCodeGrammarLoadingThread.IsBackground = true;
            iconCodeGrammarLoadingThread.Start();
        }
        #endregion

        #region Grammar Loading
        private static Grammar iconCodeGrammarLoaded;
        /// <summary>
        /// Runs on the loader thread. The result is stored only in the static field, which readers
        /// reach through IconCodeGrammar after the Join.
        /// </summary>
        private static void IconCodeGrammarLoadingRoutine()
        {
            using (Stream stream = Assembly.GetAssembly(typeof(IconCodeParser))
                .GetManifestResourceStream("MELMEREN.Baltie4.IconCode.IconCodeParser.compact.cgt"))
            {
                iconCodeGrammarLoaded = Grammar.FromStream(stream);
            }
            
        }
        #endregion
        /// <summary>
        /// Double-checked wait. The outer check skips the lock once loading is done. The inner
        /// check makes sure only the first caller joins and clears the thread, while later callers
        /// hold on the lock until it finishes.
        /// </summary>
        public static Grammar IconCodeGrammar
        {
            get
            {
                if (iconCodeGrammarLoadingThread != null)
                {
                    lock (loadingSync)
                    {
                        if (iconCodeGrammarLoadingThread != null)
                        {
                            iconCodeGrammarLoadingThread.Join();
                            iconCodeGrammarLoadingThread = null;
                        }
                    }
                }
                return iconCodeGrammarLoaded;
            }
        }
        #region Static Members
        /// <summary>
        /// Initializes the MELMEREN.Baltie4.IconCode.IconCodeParser class. This static constructor loads the
        /// Iconcode grammar if it wasn't loaded yet.
        /// </summary>
        public static void Initialize()
        {
        }

        #region Pregenerated global Symbols and Rules
        /// <summary>
        /// State 0 of the grammar is used as the start state for parsing a lone argument, not the
        /// grammar's own InitLRState.
        /// </summary>
        public static LRState ArgumentInitState
        {
            get
            {
                return IconCodeGrammar.GetLRState(0);
            }
        }
        #region Conveniece properties for global symbols
        /// <summary>
        /// Casts the enum value straight to a symbol index, so SymbolConstants values must match
        /// the symbol table order in the compiled grammar.
        /// </summary>
        public static Symbol GetSymbol(SymbolConstants index)
        {
            return IconCodeGrammar.GetSymbol((int)index);
        }
        #endregion
        #endregion

        #region Static generated data
        private static ParserInitConfiguration defaultInitConf = null;
        /// <summary>
        /// Built on first read from the grammar's normal start state with no root symbol, then
        /// reused.
        /// </summary>
        public static ParserInitConfiguration DefaultInitConf
        {
            get
            {
                if (defaultInitConf == null)
                {
                    defaultInitConf = new ParserInitConfiguration(
                        IconCodeGrammar.InitLRState, null);
                }
                return defaultInitConf;
            }
        }

        private static ParserInitConfiguration argumentInitConf = null;
        /// <summary>
        /// Pairs the argument start state with the ROOT_ARGUMENT symbol, so a parse can begin at a
        /// single argument.
        /// </summary>
        public static ParserInitConfiguration ArgumentInitConf
        {
            get
            {
                if (argumentInitConf == null)
                {
                    argumentInitConf = new ParserInitConfiguration(
                        ArgumentInitState, GetSymbol(SymbolConstants.ROOT_ARGUMENT));
                }
                return argumentInitConf;
            }
        }
        #endregion

        /// <summary>
        /// These message properties are looked up on every read, with no caching. Each one turns
        /// Environment.NewLine into "\n", so "\r\n" on Windows becomes a single "\n" in the result.
        /// </summary>
        protected static string ErrorText
        {
            get
            {
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.GenerateErrorText")
                    .Replace(Environment.NewLine, "\n");
            }
        }

        protected static string InvalidArgument
        {
            get
            {
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.InvalidArgument")
                    .Replace(Environment.NewLine, "\n");
            }
        }

        protected static string InvalidArgumentCount
        {
            get
            {
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.InvalidArgumentCount")
                    .Replace(Environment.NewLine, "\n");
            }
        }

        protected static string InvalidCharacterOrTemplate
        {
            get
            {
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.GenerateInvalidCharacterOrTemplate")
                    .Replace(Environment.NewLine, "\n");
            }
        }

        protected static string InvalidTemplate
        {
            get
            {
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.GenerateInvalidTemplate")
                    .Replace(Environment.NewLine, "\n");
            }
        }

        protected static string ArgumentExpectedText
        {
            get
            {
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.ArgumentExpectedText")
                    .Replace(Environment.NewLine, "\n");
            }
        }
        #endregion

        #region Destructor, virtual Constructor, etc
        /// <summary>
        /// Hands the grammar to the base parser, which blocks until the background load has
        /// finished.
        /// </summary>
        public IconCodeParserBase() : base(IconCodeGrammar)
        {
        }
        #endregion

        private static Symbol symbol_SAVE_CONTEXT = null;
        /// <summary>
        /// Resolved on first use and cached, because CreateStackSymbol compares against it for
        /// every stack symbol.
        /// </summary>
        private static Symbol Symbol_SAVE_CONTEXT
        {
            get
            {
                if (symbol_SAVE_CONTEXT == null)
                {
                    symbol_SAVE_CONTEXT = GetSymbol(SymbolConstants.SAVE_CONTEXT);
                }
                return symbol_SAVE_CONTEXT;
            }
        }

        private static Symbol symbol_ERROR2 = null;
        private static Symbol Symbol_ERROR2
        {
            get
            {
                if (symbol_ERROR2 == null)
                {
                    symbol_ERROR2 = GetSymbol(SymbolConstants.ERROR2);
                }
                return symbol_ERROR2;
            }
        }

        #region Override functions
        /// <summary>
        /// Only SAVE_CONTEXT symbols, matched with ==, become context markers. All others get the
        /// base parser's stack symbol.
        /// </summary>
        protected override ParseSymbol CreateStackSymbol(ParseRun run,
            MELMEREN.Parser.Symbol symbol, ParseRegion region, int regionStart, int regionEnd,
            ParseComment comment, bool empty)
        {
            if (symbol == Symbol_SAVE_CONTEXT)
            {
                return new ContextMarkParseSymbol(symbol, region,
                    regionStart, regionEnd, comment, empty);
            }
            else
            {
                return base.CreateStackSymbol(run, symbol, region,
                    regionStart, regionEnd, comment, empty);
            }
        }
        /// <summary>
        /// Error recovery uses the grammar's ERROR2 symbol.
        /// </summary>
        protected override MELMEREN.Parser.Symbol ErrorRecoverySymbol
        {
            get
            {
                return Symbol_ERROR2;
            }
        }

        /// <summary>
        /// For a stack symbol whose Data is an IconCommand, the command's tooltip with its markup
        /// markers removed is used as the name. Null symbols or other data fall back to the base
        /// name.
        /// </summary>
        protected override string GetSymbolName(ParseSymbol symbol)
        {
            if (symbol != null)
            {
                IconCommand cmd = symbol.Data as IconCommand;
                if (cmd != null)
                {
                    return MarkupStringParser.RemoveMarkers(cmd.ToolTip);
                }
            }
            return base.GetSymbolName(symbol);
        }

        /// <summary>
        /// An IconCommand that reports itself as unsupported gets the invalid-template message.
        /// Supported commands and other symbols get the base message.
        /// </summary>
        protected override string CreateUnexpectedSymbolErrorMessage(
            ParseSymbol unexpectedSymbol)
        {
            if (unexpectedSymbol != null)
            {
                IconCommand cmd = unexpectedSymbol.Data as IconCommand;
                if (cmd != null)
                {
                    if (!cmd.IsCommandSupported())
                        return InvalidTemplate;
                }
            }
            return base.CreateUnexpectedSymbolErrorMessage(unexpectedSymbol);
        }

        /// <summary>
        /// The three inline-statement symbols share one localized name, and the two
        /// inline-expression symbols share another. The argument is dereferenced, so it must not be
        /// null.
        /// </summary>
        protected override String GetSymbolName(Symbol symbol)
        {
            if (symbol.Equals(GetSymbol(SymbolConstants.INLINEMEMBERSTATEMENT)) ||
                symbol.Equals(GetSymbol(SymbolConstants.INLINESINGLESTATEMENT)) ||
                symbol.Equals(GetSymbol(SymbolConstants.INLINESTATEMENTS)))
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.InlineCodeSymbolName");
            else if (symbol.Equals(GetSymbol(SymbolConstants.INLINEEXPRESSION)) ||
                symbol.Equals(GetSymbol(SymbolConstants.INLINEMEMBEREXPRESSION)))
                return LocalizationManager.GetString(
                    "MELMEREN.Baltie4.IconCode.IconCodeParser.InlineExprSymbolName");
            else
                return base.GetSymbolName(symbol);
        }
        #endregion

        /// <summary>
        /// Hooks that do nothing by default. A derived parser overrides them to react when a marker
        /// is pushed, or when the context is restored.
        /// </summary>
        protected virtual void OnContextSaved(ParseRun run) { }
        protected virtual void OnContextRestored(object previous, ParseRun run) { }

        /// <summary>
        /// Stack entry for SAVE_CONTEXT that scopes currentContext to the part of the parse it
        /// spans.
        /// </summary>
        private class ContextMarkParseSymbol : ParseSymbol
        {
            private object savedContext;
            public ContextMarkParseSymbol(MELMEREN.Parser.Symbol symbol, ParseRegion region,
                int regionStart, int regionEnd,  ParseComment comment, bool empty)
                : base( symbol, region, regionStart, regionEnd, comment, empty ) { }
            /// <summary>
            /// Captures the parser's current context after the base push has run, then notifies the
            /// parser.
            /// </summary>
            protected internal override void OnPushed(ParseRun run)
            {
                base.OnPushed(run);
                IconCodeParserBase parser = (IconCodeParserBase)run.Parser;
                savedContext = parser.currentContext;
                parser.OnContextSaved(run);
            }
            /// <summary>
            /// Restores the context captured at push and passes the context being replaced to
            /// OnContextRestored, so nested markers unwind in LIFO order. Example: context A, then
            /// marker 1 saves A, code sets B, marker 2 saves B, code sets C. Popping marker 2
            /// restores B and the hook gets C. Popping marker 1 restores A and the hook gets B.
            /// </summary>
            protected internal override void OnPopped(ParseRun run)
            {
                base.OnPopped(run);
                IconCodeParserBase parser = (IconCodeParserBase)run.Parser;
                object currentlySaved = parser.currentContext;
                parser.currentContext = savedContext;
                parser.OnContextRestored(currentlySaved, run);
            }
        }

        /// <summary>
        /// Reads the single right-hand symbol from the top of run.Stack, so it expects that symbol
        /// still to be on the stack here. For rules of any other length, lhsSymbol.Data is left as
        /// it is.
        /// </summary>
        protected override void ReduceAction(ParseRun run, Rule rule, ParseSymbol lhsSymbol)
        {
            // Pass the data up if the rule we are currently reducing is a single
            // production rule, that means N -> Q. In these cases we will just pass
            // the attributes of Q up to N.
            if (rule.RhsCount == 1)
            {
                lhsSymbol.Data = run.Stack[run.Stack.Count - 1].Data;
            }
        }

        /// <summary>
        /// An opaque value that derived parsers set. The base class uses it only through the save
        /// and restore done by ContextMarkParseSymbol.
        /// </summary>
        protected object currentContext;
    }
}
