/*
 * Loads two compiled grammar tables once from the library's embedded resources and drives the
 * library's table-driven parser with them through TableParser, a subclass that keeps every
 * reported error and the index of every reduced rule. C# text is split into tokens by an
 * AutomatonTokenizer whose automaton reads identifiers itself and hands everything else to the
 * table's DFA, then keywords are rewritten and comments and whitespace removed. Icon-code input is
 * given as a space-separated list of terminal names instead of text. The tests check that parsing
 * succeeds, which rules were reduced, and where errors are reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELMEREN.Parser;
using Xunit;

namespace MELMEREN.Tests
{
	// The grammar tables (019's C# table, 016's icon-code table) are embedded in the library and
	// read by Grammar.FromStream; these tests drive the real LALR engine with them.
	public class GrammarTableTests
	{
		static Grammar Load(string resource)
		{
			// The stream is disposed as soon as FromStream returns, so the whole table must be
			// read inside this call.
			using (Stream stream = typeof(Grammar).Assembly.GetManifestResourceStream(resource))
				return Grammar.FromStream(stream);
		}

		static readonly Grammar CSharp = Load("MELMEREN.CSharpParser.csharp.compact");
		static readonly Grammar IconCode = Load("MELMEREN.Baltie4.IconCode.IconCodeParser.compact.cgt");

		// Identifiers are read by hand, the rest through the table's DFA, as 019's
		// CSharpFiniteAutomaton does.
		sealed class CSharpAutomaton : IFiniteAutomaton
		{
			/// <summary>
			/// state is 0 after Reset, 2 while inside an identifier, and 1 once the token has been
			/// handed to the table. For "ab1 " the moves on 'a', 'b' and '1' stay in state 2 and
			/// accept IDENTIFIER, and the space fails; for "=a" the '=' switches to state 1, so the
			/// following 'a' also goes to the table.
			/// </summary>
			readonly TableFiniteAutomaton table = new TableFiniteAutomaton(CSharp);
			int state;
			Symbol accepting;
			public Symbol Accepting { get { return accepting; } }
			/// <summary>
			/// Must be called before each token, since both the local state and the table's DFA
			/// carry over between moves.
			/// </summary>
			public void Reset() { table.Reset(); accepting = null; state = 0; }
			public bool Move(char c)
			{
				if (state != 1 && (state == 2 || char.IsLetter(c) || c == '_'))
				{
					// The first character that cannot continue an identifier ends it: the move
					// fails and nothing is accepting.
					if (state == 2 && !char.IsLetterOrDigit(c) && c != '_') { accepting = null; return false; }
					state = 2;
					accepting = CSharp.GetSymbol("IDENTIFIER");
					return true;
				}
				state = 1;
				bool moved = table.Move(c);
				accepting = table.Accepting;
				return moved;
			}
		}

		// Turns keywords into their terminals (as 019's CSharpTokenizer does) and the end of the
		// input into EOF.
		sealed class KeywordTokenizer : Tokenizer
		{
			readonly Tokenizer source;
			public KeywordTokenizer(Tokenizer source) { this.source = source; }
			public override ParseLocation CurrentLocation { get { return source.CurrentLocation; } }
			public override int CurrentPosition { get { return source.CurrentPosition; } }
			public override ParseSymbol Get()
			{
				ParseSymbol symbol = source.Get();
				// A null from the source means the input is used up; it becomes a zero-length EOF
				// symbol at the current position so the parser can finish.
				if (symbol == null)
					return new ParseSymbol(CSharp.GetSymbol(SpecialSymbol.EOF), new ParseRegion(CurrentLocation), CurrentPosition, CurrentPosition);
				if (symbol.Symbol.Name == "IDENTIFIER")
				{
					// The identifier's text is looked up as a symbol name, so text such as "class"
					// is given that keyword's terminal, while ordinary names stay IDENTIFIER.
					Symbol keyword = CSharp.GetSymbol((string)symbol.Data, false, false, true);
					if (keyword != null) symbol.Symbol = keyword;
				}
				return symbol;
			}
		}

		// The icon-code tokenizer produces symbols from icons; here they are given by name.
		sealed class SymbolListTokenizer : Tokenizer
		{
			readonly string[] names;
			int position;
			/// <summary>
			/// Names must be separated by single spaces; Get hands them out in order, one per call.
			/// </summary>
			public SymbolListTokenizer(string names) { this.names = names.Split(' '); }
			/// <summary>
			/// Character holds the index of the next name, not a text offset, so error positions in
			/// these tests count symbols.
			/// </summary>
			public override ParseLocation CurrentLocation { get { ParseLocation l = new ParseLocation(); l.Character = position; return l; } }
			public override int CurrentPosition { get { return position; } }
			public override ParseSymbol Get()
			{
				ParseLocation start = CurrentLocation;
				int at = position;
				// Once the list is used up, every call returns EOF without moving the position.
				Symbol symbol = position < names.Length ? IconCode.GetSymbol(names[position++]) : IconCode.GetSymbol(SpecialSymbol.EOF);
				return new ParseSymbol(symbol, new ParseRegion(start, CurrentLocation), at, position);
			}
		}

		sealed class TableParser : MELMEREN.Parser.Parser
		{
			readonly Symbol recovery;
			public readonly List<ParserError> Errors = new List<ParserError>();
			public readonly List<int> Rules = new List<int>();
			public TableParser(Grammar grammar, string recoverySymbol) : base(grammar)
			{
				// The recovery terminal is named by the caller: "ERROR" in the C# table and
				// "ERROR2" in the icon-code table.
				recovery = grammar.GetSymbol(recoverySymbol, false, true, true);
				Error += (sender, e) => Errors.Add(e.Error);
			}
			protected override Symbol ErrorRecoverySymbol { get { return recovery; } }
			/// <summary>
			/// Records only the rule index, in reduction order; no tree is built and lhsSymbol is
			/// ignored.
			/// </summary>
			protected override void ReduceAction(ParseRun run, Rule rule, ParseSymbol lhsSymbol) { Rules.Add(rule.RuleIndex); }
			public bool Parse(Tokenizer input) { return StartAutomaton(input, null); }
			public bool Parse(Tokenizer input, int selectedState, string stopSymbol)
			{
				// Starts from the given LR state instead of the grammar's start and stops at the
				// named symbol.
				return StartAutomaton(input, new ParserInitConfiguration(Grammar.GetLRState(selectedState), Grammar.GetSymbol(stopSymbol)), null);
			}
		}

		static Tokenizer CSharpInput(string text)
		{
			Tokenizer tokenizer = new AutomatonTokenizer(CSharp, new ScannerReader(new StringReader(text)), new CSharpAutomaton());
			// Keywords are rewritten on the raw tokens, before comments and whitespace are
			// filtered out.
			return new GenericWhitespaceFilterTokenizer(new GenericCommentFilterTokenizer(new KeywordTokenizer(tokenizer)));
		}

		[Fact]
		public void CSharpTableParsesASmallClass()
		{
			TableParser parser = new TableParser(CSharp, "ERROR");
			Assert.True(parser.Parse(CSharpInput(
				"using System;\n" +
				"namespace Demo {\n" +
				"  // counts\n" +
				"  public class Counter : Base {\n" +
				"    private int count = 0;\n" +
				"    public int Count { get { return count; } }\n" +
				"    public void Add(int n, int* data) { int? limit = null; for (int i = 0; i < n; i++) count += i * 2; Console.WriteLine(\"done\"); }\n" +
				"    void Link(Node* node) { int* at = &count; *at = *at + 1; node->next = null; Next()->prev = node; }\n" +
				"  }\n" +
				"}\n")));
			// No error may be reported at all, recovered or not.
			Assert.Empty(parser.Errors);
			// The reductions carry the rule numbers the reduce code switches on (019 RuleConstants).
			Assert.Contains(599, parser.Rules); // CLASS_DECLARATION_HEADER_CLASS_IDENTIFIER
			Assert.Contains(665, parser.Rules); // METHOD_DECLARATION_HEADER2 (void)
			Assert.Contains(304, parser.Rules); // UNSAFE_UNARY_EXPRESSION_AMP
			Assert.Contains(977, parser.Rules); // UNSAFE_POINTER_INDIRECTION_EXPRESSION_TIMES
			Assert.Contains(978, parser.Rules); // UNSAFE_POINTER_MEMBER_ACCESS_MINUSGT_IDENTIFIER1 (a primary)
			Assert.Contains(979, parser.Rules); // UNSAFE_POINTER_MEMBER_ACCESS_MINUSGT_IDENTIFIER2 (a name)
		}

		// The '?' of a nullable type is told from a conditional operator by 019's
		// AmbiguityResolverTokenizer, so these go through CSharpParser itself.
		[Fact]
		public void CSharpParserTellsANamedNullableTypeFromAConditional()
		{
			MELMEREN.CSharpParser.CSharpParser parser = new MELMEREN.CSharpParser.CSharpParser();
			List<ParserError> errors = new List<ParserError>();
			parser.Error += (sender, e) => errors.Add(e.Error);
			// Goes through the full parser and its own tokenizer rather than the table setup
			// above; any error event, or a false result, fails the test.
			Assert.True(MELMEREN.CSharpParser.CSharpParser.Launcher.Default.ParseFile(parser, new MELMEREN.CSharpParser.CSharpTokenizer(new ScannerReader(new StringReader(
				"class C {\n" +
				"  S? f; S? P { get; } S? M() { return null; } public static S? F; int? g; int? Q { get; } int? N() { return null; } string? t;\n" +
				"  void M(Point? at, int? n) { Point? p = at; Sys.Point? q = null, r; List<int>? s; using (Res? u = null) { } int k = flag ? 1 : 2; using (flag ? a : b) { } }\n" +
				"}\n")))));
			Assert.Empty(errors);
		}

		[Fact]
		public void CSharpTableReportsTheErrorPositionAndRecovers()
		{
			// The ';' right after '=' is the first token that cannot follow; it is at offset 35 on
			// the third line.
			string text = "class C {\n  void M() {\n    int x = ;\n    x = 2;\n  }\n}\n";
			TableParser parser = new TableParser(CSharp, "ERROR");
			parser.Parse(CSharpInput(text));
			ParserError error = Assert.Single(parser.Errors);
			// Offset 35: ten characters for the first line, thirteen for the second and twelve
			// before the ';'.
			Assert.Equal(text.IndexOf(';'), error.RegionStart);
			Assert.Equal(2, error.Region.Start.Line);
		}

		[Fact]
		public void IconCodeTableParsesAShortIconProgramAndReportsAnError()
		{
			TableParser parser = new TableParser(IconCode, "ERROR2");
			Assert.True(parser.Parse(new SymbolListTokenizer(
				"BALTIEGO BALTIETURNLEFT NUMBER COUNTEDCYCLE LBRACE BALTIEGO BALTIESAY RBRACE " +
				"VARIABLEDECL EQ NUMBER PLUS NUMBER IF LPAREN VARIABLE GT NUMBER RPAREN BALTIEUP ELSE BALTIEDOWN")));
			Assert.Empty(parser.Errors);

			// A new parser starts with empty Errors and Rules lists.
			parser = new TableParser(IconCode, "ERROR2");
			parser.Parse(new SymbolListTokenizer("BALTIEGO IF LPAREN RPAREN BALTIEUP"));
			// RPAREN is the fourth name, at index 3, where an empty condition cannot stand, and it
			// is the only error reported.
			Assert.Equal(3, Assert.Single(parser.Errors).RegionStart);
		}
	}
}
