using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MELMEREN.Parser;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The parser engine of 003 reads its grammar from a binary table (strings, symbols, rules,
	// DFA edges and states, LR actions and states). A tiny table built here drives the DFA
	// tokenizer and the LR automaton the same way the C# grammar does. The runtime library's
	// messages are found under the base name it reads them by.
	public class BaseLeftoversTests
	{
		// Symbols: 0 EOF, 1 Error, 2 "a", 3 "b", 4 "ab", 5 S. Rule 0: S -> ab b.
		// DFA: 0 -a-> 1 (accepts a) -b-> 2 (accepts ab); 0 -b-> 3 (accepts b).
		// LR: 0: ab shift 1, S goto 3; 1: b shift 2; 2: EOF reduce 0; 3: EOF accept.
		private static Grammar BuildGrammar()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream, Encoding.UTF8);
			foreach (string s in new[] { "EOF", "Error", "a", "b", "ab", "S" })
				w.Write(s);
			w.Write("");
			// symbols: name string index, type
			int[,] symbols = { { 0, (int)SymbolType.End }, { 1, (int)SymbolType.Error }, { 2, (int)SymbolType.Terminal },
				{ 3, (int)SymbolType.Terminal }, { 4, (int)SymbolType.Terminal }, { 5, (int)SymbolType.NonTerminal } };
			w.Write((ushort)6);
			for (int i = 0; i < 6; i++) { w.Write((ushort)symbols[i, 0]); w.Write((byte)symbols[i, 1]); }
			// rules: index, left-hand symbol, right-hand length
			w.Write((ushort)1); w.Write((ushort)0); w.Write((ushort)5); w.Write((ushort)2);
			// DFA edges: characters (string index), target state
			w.Write((ushort)3);
			w.Write((short)2); w.Write((ushort)1);
			w.Write((short)3); w.Write((ushort)2);
			w.Write((short)3); w.Write((ushort)3);
			// DFA states: accepted symbol, edges
			w.Write((ushort)4);
			w.Write((short)-1); w.Write((ushort)2); w.Write((ushort)0); w.Write((ushort)2);
			w.Write((short)2); w.Write((ushort)1); w.Write((ushort)1);
			w.Write((short)4); w.Write((ushort)0);
			w.Write((short)3); w.Write((ushort)0);
			// LR actions: 0 shift 1, 1 goto 3, 2 shift 2, 3 reduce rule 0, 4 accept
			w.Write((ushort)5);
			w.Write((byte)Action.Shift); w.Write((ushort)1);
			w.Write((byte)Action.Goto); w.Write((ushort)3);
			w.Write((byte)Action.Shift); w.Write((ushort)2);
			w.Write((byte)Action.Reduce); w.Write((ushort)0);
			w.Write((byte)Action.Accept);
			// LR states: (symbol, action) pairs
			w.Write((ushort)4);
			w.Write((ushort)2); w.Write((ushort)4); w.Write((ushort)0); w.Write((ushort)5); w.Write((ushort)1);
			w.Write((ushort)1); w.Write((ushort)3); w.Write((ushort)2);
			w.Write((ushort)1); w.Write((ushort)0); w.Write((ushort)3);
			w.Write((ushort)1); w.Write((ushort)0); w.Write((ushort)4);
			// no selected states, state marks or error codes
			w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0);
			w.Flush();
			stream.Position = 0;
			return Grammar.FromStream(stream);
		}

		// Ends the token stream with the grammar's EOF symbol, as the language tokenizers do.
		private class EndTokenizer : Tokenizer
		{
			private readonly Tokenizer source;
			private readonly Grammar grammar;

			public EndTokenizer(Grammar grammar, string text)
			{
				this.grammar = grammar;
				this.source = new AutomatonTokenizer(grammar, new ScannerReader(new StringReader(text)), new TableFiniteAutomaton(grammar));
			}

			public override ParseLocation CurrentLocation { get { return source.CurrentLocation; } }
			public override int CurrentPosition { get { return source.CurrentPosition; } }

			public override ParseSymbol Get()
			{
				ParseSymbol symbol = source.Get();
				return symbol ?? new ParseSymbol(grammar.GetSymbol(SpecialSymbol.EOF), new ParseRegion(CurrentLocation), CurrentPosition, CurrentPosition);
			}
		}

		private class TinyParser : MELMEREN.Parser.Parser
		{
			public readonly List<string> Reduced = new List<string>();

			public TinyParser(Grammar grammar) : base(grammar) { }

			protected override Symbol ErrorRecoverySymbol { get { return null; } }

			protected override void ReduceAction(ParseRun run, Rule rule, ParseSymbol lhsSymbol)
			{
				StringBuilder text = new StringBuilder(rule.LhsSymbol.Name + ":");
				for (int i = run.Stack.Count - rule.RhsCount; i < run.Stack.Count; i++)
					text.Append(run.Stack[i].Data);
				Reduced.Add(text.ToString());
			}

			public bool Parse(string text)
			{
				return StartAutomaton(new EndTokenizer(Grammar, text), null);
			}
		}

		[Fact]
		public void TokenizerTakesTheLongestMatch()
		{
			Grammar grammar = BuildGrammar();
			EndTokenizer tokens = new EndTokenizer(grammar, "abab");
			Assert.Equal("ab", tokens.Get().Symbol.Name);
			Assert.Equal("ab", tokens.Get().Symbol.Name);
			Assert.Equal(SymbolType.End, tokens.Get().Symbol.Type);

			tokens = new EndTokenizer(grammar, "ba");
			ParseSymbol b = tokens.Get();
			Assert.Equal("b", b.Symbol.Name);
			Assert.Equal("b", b.Data);
			Assert.Equal("a", tokens.Get().Symbol.Name);
		}

		[Fact]
		public void LRAutomatonReducesAndAcceptsOnlyTheGrammarsSentences()
		{
			Grammar grammar = BuildGrammar();
			TinyParser parser = new TinyParser(grammar);
			List<ParserError> errors = new List<ParserError>();
			parser.Error += delegate(object sender, ParserErrorArgs e) { errors.Add(e.Error); };

			Assert.True(parser.Parse("abb"));
			Assert.Equal(new[] { "S:abb" }, parser.Reduced);
			Assert.Empty(errors);

			// Read by longest match, "abab" is two "ab" tokens, and the second cannot follow the first.
			parser.Reduced.Clear();
			Assert.False(parser.Parse("abab"));
			Assert.Single(errors);
			Assert.Empty(parser.Reduced);

			errors.Clear();
			Assert.False(parser.Parse("ab"));
			Assert.Single(errors);
		}

		[Fact]
		public void RuntimeMessagesAreFoundUnderTheirBaseName()
		{
			// The runtime library (029) reads its messages through RENSANIA.AssemblyResources.
			XManifestResourceManager manager = new XManifestResourceManager("RENSANIA.l10n.strings", typeof(XUserSettings).Assembly);
			Assert.Equal("Sound file not found", manager.GetString("Baltie.SoundFileNotFound", CultureInfo.InvariantCulture));
			Assert.Equal("Sound file not found", manager.GetString("Baltie.SoundFileNotFound", new CultureInfo("cs-CZ")));
		}
	}
}
