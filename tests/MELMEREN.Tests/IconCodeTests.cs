/*
 * Loads the compiled icon-code grammar once and drives a parser with fixed arrays of symbols
 * instead of scanned icons. A small tokenizer hands the symbols out by index, and a parser
 * subclass records each reduced rule and each reported error in order. The tests then check the
 * order and count of those records. The last tests check icon commands directly: the constant
 * icon's command list, undo of a character remap, and enum aliases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.Parser;
using Xunit;

namespace MELMEREN.Tests
{
	// Icon code (016). The icon-code table is driven with the symbols BaltieTokenizer makes from
	// icons; the C# generator of IconCodeParser relies on the order of the reductions checked here.
	public class IconCodeTests
	{
		/// <summary>
		/// Shared by the tokenizer and the parser, so both look symbols up in the same table.
		/// </summary>
		static readonly Grammar Table = LoadTable();

		static Grammar LoadTable()
		{
			// GetManifestResourceStream returns null when the name does not match an embedded
			// resource.
			using (Stream stream = typeof(Grammar).Assembly.GetManifestResourceStream("MELMEREN.Baltie4.IconCode.IconCodeParser.compact.cgt"))
				return Grammar.FromStream(stream);
		}

		sealed class Icons : Tokenizer
		{
			readonly SymbolConstants[] symbols;
			/// <summary>
			/// Index of the next symbol to hand out; it also serves as the character column of
			/// every location.
			/// </summary>
			int position;
			public Icons(params SymbolConstants[] symbols) { this.symbols = symbols; }
			/// <summary>
			/// Only Character is set, so error regions report symbol indices rather than text
			/// positions.
			/// </summary>
			public override ParseLocation CurrentLocation { get { ParseLocation l = new ParseLocation(); l.Character = position; return l; } }
			public override int CurrentPosition { get { return position; } }
			public override ParseSymbol Get()
			{
				ParseLocation start = CurrentLocation;
				int at = position;
				// Symbols are looked up by enum name, so SymbolConstants names must match the
				// table's symbol names. Once the array is used up, each call returns EOF and
				// position stops advancing.
				Symbol symbol = position < symbols.Length ? Table.GetSymbol(symbols[position++].ToString()) : Table.GetSymbol(SpecialSymbol.EOF);
				// Spans one symbol, for example the first one covers indices 0 to 1.
				return new ParseSymbol(symbol, new ParseRegion(start, CurrentLocation), at, position);
			}
		}

		sealed class RecordingParser : MELMEREN.Parser.Parser
		{
			public readonly List<RuleConstants> Rules = new List<RuleConstants>();
			public readonly List<ParserError> Errors = new List<ParserError>();
			/// <summary>
			/// Subscribed in the constructor so errors raised during StartAutomaton are collected.
			/// </summary>
			public RecordingParser() : base(Table) { Error += (sender, e) => Errors.Add(e.Error); }
			protected override Symbol ErrorRecoverySymbol { get { return Table.GetSymbol(SymbolConstants.ERROR2.ToString()); } }
			/// <summary>
			/// The cast assumes RuleConstants values equal the table's rule indices.
			/// </summary>
			protected override void ReduceAction(ParseRun run, Rule rule, ParseSymbol lhsSymbol) { Rules.Add((RuleConstants)rule.RuleIndex); }
			public bool Parse(params SymbolConstants[] icons) { return StartAutomaton(new Icons(icons), null); }
		}

		[Fact]
		public void CountedCycleCountersAreNamedBeforeTheBodyUsesThem()
		{
			// 3 times { x = counter } : the generator names the loop variables when
			// COUNTED_CYCLE_ITERATION_VARIABLE_FINITE is reduced, so that must come before the
			// counter icon inside the body and before the cycle itself.
			RecordingParser parser = new RecordingParser();
			Assert.True(parser.Parse(SymbolConstants.NUMBER, SymbolConstants.COUNTEDCYCLE, SymbolConstants.LBRACE,
				SymbolConstants.VARIABLE, SymbolConstants.EQ, SymbolConstants.COUNTEDCYCLECOUNTER, SymbolConstants.RBRACE));
			Assert.Empty(parser.Errors);
			int named = parser.Rules.IndexOf(RuleConstants.COUNTED_CYCLE_ITERATION_VARIABLE_FINITE);
			int used = parser.Rules.IndexOf(RuleConstants.PRIMARY_EXPRESSION_COUNTEDCYCLECOUNTER);
			int cycle = parser.Rules.IndexOf(RuleConstants.STATEMENT_COMMON1_COUNTEDCYCLE);
			Assert.True(named >= 0 && named < used && used < cycle);
		}

		[Fact]
		public void CharacterCommandsReduceToStatementsOfTheirOwn()
		{
			// Go, turn left, go(2): each character icon is a statement rule of its own, which
			// the generator turns into one call of the character's method.
			RecordingParser parser = new RecordingParser();
			Assert.True(parser.Parse(SymbolConstants.BALTIEGO, SymbolConstants.BALTIETURNLEFT,
				SymbolConstants.BALTIEGOEXT, SymbolConstants.LPAREN, SymbolConstants.NUMBER, SymbolConstants.RPAREN));
			// FindAll keeps reduction order, so this checks both the sequence and that no other
			// TKN statement appears.
			Assert.Equal(new[] { RuleConstants.STATEMENT_COMMON1_TKNGO, RuleConstants.STATEMENT_COMMON1_TKNTURNLEFT, RuleConstants.STATEMENT_COMMON1_TKNGOEXT_LPARAN_RPARAN },
				parser.Rules.FindAll(r => r.ToString().StartsWith("STATEMENT_COMMON1_TKN", StringComparison.Ordinal)).ToArray());
			// One STATEMENT_NO_BLOCK for each of the three character icons.
			Assert.Equal(3, parser.Rules.FindAll(r => r == RuleConstants.STATEMENT_NO_BLOCK).Count);
		}

		[Fact]
		public void AnExtendedIconWithoutItsClosingBracketIsAnErrorAtTheNextIcon()
		{
			RecordingParser parser = new RecordingParser();
			// The result is ignored, and the error is the only thing checked. BALTIEUP sits at
			// index 3, where a closing bracket was expected, so RegionStart is 3.
			parser.Parse(SymbolConstants.BALTIEGOEXT, SymbolConstants.LPAREN, SymbolConstants.NUMBER, SymbolConstants.BALTIEUP);
			Assert.Equal(3, Assert.Single(parser.Errors).RegionStart);
		}

		[Fact]
		public void ConstantIconOffersTheSameConstantsEachTimeItIsAsked()
		{
			VariableCallCommand constant = new VariableCallCommand();
			constant.Modifier = MELMEREN.SourceCode.FieldModifier.Constant;
			int first = 0, second = 0;
			// Enumerating Commands twice checks that the list can be enumerated again and gives
			// the same count.
			foreach (object item in ((ICommandsProvider)constant).Commands) first++;
			foreach (object item in ((ICommandsProvider)constant).Commands) second++;
			Assert.NotEqual(0, first);
			Assert.Equal(first, second);
		}

		[Fact]
		public void UndoOfARemappedWaitOrSendTargetBringsTheOldTargetBack()
		{
			AbstractCharacter old = new Baltie2DCharacter(null, "a", "a"), remapped = new Baltie2DCharacter(null, "b", "b");
			CharacterMap map = new CharacterMap();
			map.Add(old, remapped, "WaitFor");
			map.Add(old, remapped, "SendTo");
			foreach (BaltieTextCommand command in new BaltieTextCommand[] { new BaltieWaitForTextCommand(), new BaltieSendTextCommand() })
			{
				command.ForCharacter = old;
				// A fresh collection per command, so Single proves each remap adds exactly one
				// undo entry.
				CommandManager.CommandCollection undo = new CommandManager.CommandCollection();
				command.RemapCharacters(map, new CommandManager(), undo);
				Assert.Same(remapped, command.ForCharacter);
				Assert.Single(undo);
				// Reversing that entry must restore ForCharacter to the original character object.
				undo[0].Reverse();
				Assert.Same(old, command.ForCharacter);
			}
		}

		[Fact]
		public void TheEditorsNamesOfDirectionsAndLiteralTypesAreTheSavedValues()
		{
			// 015 names the sides of a pair by how they are drawn; the icon code saves Start/End.
			Assert.Equal(IconDirection.Start, IconDirection.Left);
			// These equalities only hold if the aliases share the underlying values.
			Assert.Equal(IconDirection.Start, IconDirection.Down);
			Assert.Equal(IconDirection.End, IconDirection.Right);
			Assert.Equal(IconDirection.End, IconDirection.Up);
			Assert.Equal(IconDirection.StartEnd, IconDirection.OpenClose);
			Assert.NotEqual(IconDirection.Start, IconDirection.End);
			Assert.Equal(LiteralType.Int32, LiteralType.Integer);
			Assert.Equal(LiteralType.Single, LiteralType.Float);
			Assert.Equal(LiteralType.Char, LiteralType.Character);
			Assert.Equal(Number.Mantissa, Number.ESymbol);
		}
	}
}
