namespace MELMEREN.Baltie4.IconCode
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using MELMEREN.Localization;
	using MELMEREN.Parser;
	using MELMEREN.SourceCode;

	/// <summary>
	/// The rule actions of the GenerateCode stage: every reduced rule gets the C# text of its
	/// icons as a <see cref="GenerationText"/> in its symbol's Data, and the text of the whole
	/// program is handed to the run when PROGRAM is reduced. Each statement is written on a
	/// line of its own; the bodies of loops and conditions are indented one level.
	/// </summary>
	public partial class IconCodeParser
	{
		#region Code generation tables
		/// <summary>
		/// The C# text of the keyword, operator and punctuation icons.
		/// </summary>
		/// The table is keyed by symbol name, the name the grammar gives the symbol.
		private static readonly Dictionary<string, string> tokenTexts = CreateTokenTexts();

		private static Dictionary<string, string> CreateTokenTexts()
		{
			Dictionary<SymbolConstants, string> texts = new Dictionary<SymbolConstants, string>();
			texts[SymbolConstants.LPAREN] = "(";
			texts[SymbolConstants.RPAREN] = ")";
			texts[SymbolConstants.LBRACE] = "{";
			texts[SymbolConstants.RBRACE] = "}";
			texts[SymbolConstants.LSQBRACKET] = "[";
			texts[SymbolConstants.RSQBRACKET] = "]";
			texts[SymbolConstants.COMMA] = ", ";
			texts[SymbolConstants.SEMI] = ";";
			texts[SymbolConstants.DOT] = ".";
			texts[SymbolConstants.PLUS] = " + ";
			texts[SymbolConstants.MINUS] = " - ";
			texts[SymbolConstants.TIMES] = " * ";
			texts[SymbolConstants.DIV] = " / ";
			texts[SymbolConstants.PERCENT] = " % ";
			texts[SymbolConstants.AMP] = " & ";
			texts[SymbolConstants.PIPE] = " | ";
			texts[SymbolConstants.CARET] = " ^ ";
			texts[SymbolConstants.LTLT] = " << ";
			texts[SymbolConstants.GTGT] = " >> ";
			texts[SymbolConstants.LT] = " < ";
			texts[SymbolConstants.GT] = " > ";
			texts[SymbolConstants.LTEQ] = " <= ";
			texts[SymbolConstants.GTEQ] = " >= ";
			texts[SymbolConstants.EQEQ] = " == ";
			texts[SymbolConstants.EXCLAMEQ] = " != ";
			texts[SymbolConstants.AMPAMP] = " && ";
			texts[SymbolConstants.PIPEPIPE] = " || ";
			texts[SymbolConstants.EXCLAM] = "!";
			texts[SymbolConstants.TILDE] = "~";
			texts[SymbolConstants.PLUSPLUS] = "++";
			texts[SymbolConstants.MINUSMINUS] = "--";
			texts[SymbolConstants.EQ] = " = ";
			texts[SymbolConstants.PLUSEQ] = " += ";
			texts[SymbolConstants.MINUSEQ] = " -= ";
			texts[SymbolConstants.TIMESEQ] = " *= ";
			texts[SymbolConstants.DIVEQ] = " /= ";
			texts[SymbolConstants.PERCENTEQ] = " %= ";
			texts[SymbolConstants.AMPEQ] = " &= ";
			texts[SymbolConstants.PIPEEQ] = " |= ";
			texts[SymbolConstants.CARETEQ] = " ^= ";
			texts[SymbolConstants.LTLTEQ] = " <<= ";
			texts[SymbolConstants.GTGTEQ] = " >>= ";
			texts[SymbolConstants.TERNARYCOND] = " ? ";
			texts[SymbolConstants.TERNARYSEP] = " : ";
			texts[SymbolConstants.TRUE] = "true";
			texts[SymbolConstants.FALSE] = "false";
			texts[SymbolConstants.THISREFERENCE] = "this";
			texts[SymbolConstants.REF] = "ref ";
			texts[SymbolConstants.OUT] = "out ";
			texts[SymbolConstants.IF] = "if ";
			texts[SymbolConstants.ELSE] = "else";
			texts[SymbolConstants.WHILE] = "while ";
			texts[SymbolConstants.DO] = "do";
			texts[SymbolConstants.FOR] = "for ";
			texts[SymbolConstants.FOREACH] = "foreach ";
			texts[SymbolConstants.USING] = "using ";
			texts[SymbolConstants.LOCK] = "lock ";
			texts[SymbolConstants.CHECKED] = "checked";
			texts[SymbolConstants.UNCHECKED] = "unchecked";
			texts[SymbolConstants.TRY] = "try";
			texts[SymbolConstants.CATCH] = "catch";
			texts[SymbolConstants.FINALLY] = "finally";
			texts[SymbolConstants.SWITCH] = "switch ";
			texts[SymbolConstants.CASE] = "case ";
			texts[SymbolConstants.DEFAULT] = "default";
			texts[SymbolConstants.TKNBREAK] = "break";
			texts[SymbolConstants.TKNCONTINUE] = "continue";
			texts[SymbolConstants.TKNRETURN] = "return";
			texts[SymbolConstants.TKNTHROW] = "throw";
			texts[SymbolConstants.TKNAPPEXIT] = "System.Windows.Forms.Application.Exit()";
			// The generated programs hold a RandomGenerator (System.Random) of their own.
			texts[SymbolConstants.RANDOM] = "RandomGenerator.Next";
			Dictionary<string, string> byName = new Dictionary<string, string>();
			foreach (KeyValuePair<SymbolConstants, string> text in texts)
				byName[text.Key.ToString()] = text.Value;
			return byName;
		}

		#endregion

		#region ReduceAction
		protected override void ReduceAction(Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
		{
			IconCodeGenerateRun generateRun = run as IconCodeGenerateRun;
			if (generateRun == null || generateRun.Stage != IconCodeParserStage.GenerateCode)
			{
				base.ReduceAction(run, rule, lhsSymbol);
				return;
			}
			int count = rule.RhsCount;
			ParseSymbol[] rhs = new ParseSymbol[count];
			for (int i = 0; i < count; i++)
			{
				rhs[i] = run.Stack[run.Stack.Count - count + i];
			}

			lhsSymbol.Data = GenerateRule(generateRun, (RuleConstants)rule.RuleIndex, rhs, lhsSymbol);
		}

		/// <summary>
		/// The C# text of one reduced rule.
		/// </summary>
		private GenerationText GenerateRule(IconCodeGenerateRun run, RuleConstants rule, ParseSymbol[] rhs, ParseSymbol lhsSymbol)
		{
			switch (rule)
			{
				case RuleConstants.PROGRAM:
					// The whole program: the run's text is what IconCodeGenerator writes.
					if (rhs[0].Data is GenerationText)
						run.GetText().Add((GenerationText)rhs[0].Data);
					return run.GetText();

				case RuleConstants.STATEMENT_NO_BLOCK:
				case RuleConstants.STATEMENT_NESTED_NO_BLOCK:
					// HEAD_TAIL STATEMENT_COMMON: one statement on a line of its own.
					return new GenerationText(null, Text(run, rhs[1]), GeneratorWriter.NLIfNotYet);

				case RuleConstants.STATEMENT_NO_BLOCK2:
				case RuleConstants.INDENT_STATEMENT_NESTED3:
					// Inline C# written by the user is taken as it is.
					return new GenerationText(null, Text(run, rhs[0]), GeneratorWriter.NL);

				case RuleConstants.STATEMENT_COMMON1:
				case RuleConstants.STATEMENT_COMMON12:
				case RuleConstants.STATEMENT_COMMON1_TKNBREAK:
				case RuleConstants.STATEMENT_COMMON1_TKNCONTINUE:
				case RuleConstants.STATEMENT_COMMON1_TKNRETURN:
				case RuleConstants.STATEMENT_COMMON1_TKNTHROW:
				case RuleConstants.STATEMENT_COMMON1_TKNAPPEXIT:
					// An expression, a declaration or a jump: the statement ends with ';'.
					return new GenerationText(null, Text(run, rhs[0]), ";");

				case RuleConstants.STATEMENT_COMMON1_TKNRETURN_SEMI:
				case RuleConstants.STATEMENT_COMMON1_TKNTHROW_SEMI:
				case RuleConstants.STATEMENT_COMMON1_TKNRETURN2:
				case RuleConstants.STATEMENT_COMMON1_TKNTHROW2:
					return new GenerationText(null, Text(run, rhs[0]), " ", Text(run, rhs[1]), ";");

				case RuleConstants.INDENT_STATEMENT_NESTED:
					// A single statement as the body of a loop or condition is indented.
					return new GenerationText(null, 1, GeneratorWriter.NL, Text(run, rhs[0]));

				case RuleConstants.INDENT_STATEMENT_NESTED2:
					return new GenerationText(null, GeneratorWriter.NL, Text(run, rhs[0]));

				case RuleConstants.BLOCK_LBRACE_RBRACE:
					// LBRACE SAVE_CONTEXT BLOCK_ENTERED BLOCK_STATEMENTS RBRACE
					return new GenerationText(rhs[0].Data, "{", GeneratorWriter.NL,
						new GenerationText(null, 1, Text(run, rhs[3])), "}", GeneratorWriter.NL);

				case RuleConstants.STATEMENT_COMMON1_IF_LPARAN_RPARAN:
				case RuleConstants.STATEMENT_COMMON1_WHILE_LPARAN_RPARAN:
				case RuleConstants.STATEMENT_COMMON1_LOCK_LPARAN_RPARAN:
				case RuleConstants.STATEMENT_COMMON1_USING_LPARAN_RPARAN:
					// KEYWORD ( EXPRESSION ) BODY
					return new GenerationText(rhs[0].Data, Text(run, rhs[0]), "(", Text(run, rhs[2]), ")", Text(run, rhs[4]));

				case RuleConstants.STATEMENT_COMMON1_IF_LPARAN_RPARAN_ELSE:
					return new GenerationText(rhs[0].Data, "if (", Text(run, rhs[2]), ")", Text(run, rhs[4]),
						GeneratorWriter.NL, "else", Text(run, rhs[6]));

				case RuleConstants.STATEMENT_COMMON1_DO_WHILE_LPARAN_RPARAN:
					return new GenerationText(rhs[0].Data, "do", Text(run, rhs[1]), GeneratorWriter.NL,
						"while (", Text(run, rhs[4]), ");");

				case RuleConstants.COUNTED_CYCLE_ITERATION_VARIABLE_FINITE:
				case RuleConstants.COUNTED_CYCLE_ITERATION_VARIABLE_INFINITE:
					// Reduced before the body: the counters of the cycle are named here, so the
					// counter icons inside the body can refer to them.
					run.CountedCycles.Add(new string[] {
						"I" + run.IssueIndex().ToString(CultureInfo.InvariantCulture),
						"I" + run.IssueIndex().ToString(CultureInfo.InvariantCulture) });
					return null;

				case RuleConstants.STATEMENT_COMMON1_COUNTEDCYCLE:
				{
					// EXPRESSION COUNTEDCYCLE COUNTED_CYCLE_ITERATION_VARIABLE_FINITE BODY:
					// for (int I1 = 0, I2 = count ; I1 < I2 ; I1++) body
					string[] counter = PopCountedCycle(run);
					return new GenerationText(rhs[1].Data,
						"for (int ", counter[0], " = 0, ", counter[1], " = ", Text(run, rhs[0]), " ; ",
						counter[0], " < ", counter[1], " ; ", counter[0], "++)", Text(run, rhs[3]));
				}

				case RuleConstants.STATEMENT_COMMON1_INFINITY_COUNTEDCYCLE:
				{
					string[] counter = PopCountedCycle(run);
					return new GenerationText(rhs[1].Data,
						"for (int ", counter[0], " = 0 ; ; ", counter[0], "++)", Text(run, rhs[3]));
				}

				case RuleConstants.PRIMARY_EXPRESSION_COUNTEDCYCLECOUNTER:
					return CountedCycleCounter(run, rhs[0], lhsSymbol);

				case RuleConstants.PRIMARY_EXPRESSION_LITERAL:
					return new GenerationText(rhs[0].Data, ((LiteralCommand)rhs[0].Data).FormatLiteral());

				case RuleConstants.PRIMARY_EXPRESSION_VARIABLE:
					return Variable((VariableCallCommand)rhs[0].Data);

				case RuleConstants.METHOD_CALL_METHODCALL:
					return new GenerationText(rhs[0].Data, ((SourceCodeMethodCallCommand)rhs[0].Data).Name.Value, "()");

				case RuleConstants.METHOD_CALL_METHODCALL_LPARAN_RPARAN:
					return new GenerationText(rhs[0].Data, ((SourceCodeMethodCallCommand)rhs[0].Data).Name.Value,
						"(", Text(run, rhs[2]), ")");

				case RuleConstants.NONARRAY_VARIABLE_DECL_VARIABLEDECL:
					return Declaration(rhs[0], null);

				case RuleConstants.ARRAY_VARIABLE_DECL_VARIABLEDECL:
					// In C# the ranks follow the type: int[,] name.
					return Declaration(rhs[0], Text(run, rhs[1]));

				case RuleConstants.CATCH_SPECIFIER_VARIABLEDECL:
					return new GenerationText(null, " (", Declaration(rhs[0], null), ")");

				case RuleConstants.STATEMENT_COMMON1_FOREACH_LPARAN_RPARAN:
					// FOREACH ( VARIABLE_DECL EXPRESSION ) BODY
					return new GenerationText(rhs[0].Data, "foreach (", Text(run, rhs[2]), " in ", Text(run, rhs[3]), ")", Text(run, rhs[5]));

				case RuleConstants.STATEMENT_COMMON1_TKNTHROWLITERAL:
				{
					// The throw icon followed by a literal: an exception with that message.
					IconCommand[] icons = (IconCommand[])rhs[0].Data;
					return new GenerationText(icons[0], "throw new System.Exception(", ((LiteralCommand)icons[1]).FormatLiteral(), ");");
				}

				case RuleConstants.SWITCH_LABEL_CASE:
					return new GenerationText(rhs[0].Data, "case ", Text(run, rhs[1]), ":", GeneratorWriter.NL);

				case RuleConstants.SWITCH_LABEL_DEFAULT:
					return new GenerationText(rhs[0].Data, "default:", GeneratorWriter.NL);

				case RuleConstants.BALTIE_EXPRESSION_TKNWAIT:
				case RuleConstants.BALTIE_EXPRESSION_TKNWAITEXT_LPARAN_RPARAN:
					return Wait(run, rhs);

				case RuleConstants.PRIMARY_EXPRESSION_RANDOM:
					return new GenerationText(rhs[0].Data, "RandomGenerator.Next()");

				case RuleConstants.BALTIE_EXPRESSION_COLOR:
					// The icon's own colour; with its arguments in brackets, the FromArgb its help names.
					return new GenerationText(rhs[0].Data, FormatColor(((ColorCommand)rhs[0].Data).Color.Value));

				case RuleConstants.BALTIE_EXPRESSION_COLOREXT_LPARAN_RPARAN:
					return new GenerationText(rhs[0].Data, "System.Drawing.Color.FromArgb(", Text(run, rhs[2]), ")");

				case RuleConstants.ARGUMENT_LIST:
					// The arguments and the commas between them stay items of their own, so the
					// call pattern of a functional icon can place each argument.
					return new GenerationText(null, Text(run, rhs[0]));

				case RuleConstants.ARGUMENT_LIST_COMMA:
				{
					GenerationText arguments = Text(run, rhs[0]);
					arguments.Add(", ", Text(run, rhs[2]));
					return arguments;
				}

				case RuleConstants.BALTIE_EXPRESSION_STATICPROPERTY:
				case RuleConstants.BALTIE_EXPRESSION_STATICMETHOD:
					return FunctionalCall(run, rhs[0], null, null, false);

				case RuleConstants.BALTIE_EXPRESSION_STATICPROPERTY_LPARAN_RPARAN:
				case RuleConstants.BALTIE_EXPRESSION_STATICMETHOD_LPARAN_RPARAN:
				case RuleConstants.INVOCATION_EXPRESSION_FUNCTIONINVERSIBLE_LPARAN_RPARAN:
				case RuleConstants.BALTIE_UNARY_EXPRESSION_FUNCTIONTRANSFORMATION_LPARAN_RPARAN:
					return FunctionalCall(run, rhs[0], null, Text(run, rhs[2]), false);

				case RuleConstants.INVOCATION_EXPRESSION_INV_FUNCTIONINVERSIBLE_LPARAN_RPARAN:
					// INV STATICMETHODINV ( ARGUMENT_LIST_OPT ): the inverse call.
					return FunctionalCall(run, rhs[1], null, Text(run, rhs[3]), true);

				case RuleConstants.BALTIE_UNARY_EXPRESSION_FUNCTIONTRANSFORMATION:
					// FUNCTIONTRANSFORMATION UNARY_EXPRESSION: the value after the icon is its
					// only argument.
					return FunctionalCall(run, rhs[0], Text(run, rhs[1]), null, false);

				case RuleConstants.MEMBER_ACCESS_OBJECTPROPERTYHEAD_OBJECTPROPERTY:
					// PRIMARY_EXPRESSION OBJECTPROPERTYHEAD OBJECTPROPERTY: the object on the left
					// is argument {0} of the object member's call pattern.
					return FunctionalCall(run, rhs[2], Text(run, rhs[0]), null, false);

				case RuleConstants.MEMBER_ACCESS_DOT_OBJECTPROPERTYHEAD_OBJECTPROPERTY:
					return FunctionalCall(run, rhs[3], Text(run, rhs[0]), null, false);

				case RuleConstants.MEMBER_ACCESS_OBJECTPROPERTYHEAD_OBJECTPROPERTY_LPARAN_RPARAN:
					return FunctionalCall(run, rhs[2], Text(run, rhs[0]), Text(run, rhs[4]), false);

				case RuleConstants.MEMBER_ACCESS_DOT_OBJECTPROPERTYHEAD_OBJECTPROPERTY_LPARAN_RPARAN:
					return FunctionalCall(run, rhs[3], Text(run, rhs[0]), Text(run, rhs[5]), false);
			}

			// A statement made of one character command, with or without its arguments in
			// brackets: the call of the character's method of the same name.
			if (rhs.Length > 0 && rhs[0].Data is CharacterCommand && (rhs.Length == 1 || rhs.Length == 4))
			{
				string name = rule.ToString();
				if (name.StartsWith("STATEMENT_COMMON1_", StringComparison.Ordinal))
					return CharacterCall(run, rhs, lhsSymbol, true);
				if (name.StartsWith("BALTIE_EXPRESSION_", StringComparison.Ordinal))
					return CharacterCall(run, rhs, lhsSymbol, false);
			}

			// Any other rule: the texts of its symbols one after another.
			if (rhs.Length == 1 && rhs[0].Data is GenerationText)
			{
				return (GenerationText)rhs[0].Data;
			}
			GenerationText result = new GenerationText();
			foreach (ParseSymbol symbol in rhs)
			{
				GenerationText text = Text(run, symbol);
				if (text != null)
					result.Add(text);
			}
			return result;
		}
		#endregion

		#region Generation helpers
		/// <summary>
		/// The C# text of a symbol: the text a reduced rule left in its Data, or the text of the
		/// icon a terminal stands for; null for an empty symbol.
		/// </summary>
		private GenerationText Text(IconCodeGenerateRun run, ParseSymbol symbol)
		{
			if (symbol.Data is GenerationText)
				return (GenerationText)symbol.Data;
			if (symbol.Data is InlineCodeParseResults)
			{
				// Inline C# written by the user is taken as it is.
				InlineCodeCommand inline = ((InlineCodeParseResults)symbol.Data).Command;
				return new GenerationText(inline, inline.Text.Value);
			}
			if (symbol.Symbol.Equals(GetSymbol(SymbolConstants.ERROR2)) || symbol.Symbol.Equals(GetSymbol(SymbolConstants.ERROR)))
			{
				// The syntax error the parser reported: its message goes into the output's #error.
				return GetErrorGT(symbol.Data as ComplexPhraseBuilder, false);
			}
			if (symbol.Symbol.Type != SymbolType.Terminal)
				return null;

			string text;
			if (tokenTexts.TryGetValue(symbol.Symbol.Name, out text))
				return new GenerationText(symbol.Data, text);

			// An icon the generator has no C# for is reported at its place.
			ReportError(run, new ParserError(InvalidTemplate, symbol.Region, symbol.RegionStart, symbol.RegionEnd), true);
			return new GenerationText(symbol.Data, String.Format(LocalizationManager.CurrentUICulture, ErrorText, InvalidTemplate));
		}

		/// <summary>
		/// The call of a character's method: "baltie0.Go();" or "baltie0.Go(arguments);" as a
		/// statement, without the ';' in an expression. The method is the one the command's help
		/// names, else the name of its type without "Baltie" and "Command"; the speed icon sets the
		/// character's Speed, the cloudlet icons its UsingCloudlet, and the say icon says its own
		/// text and a model icon names its model, unless they have them in brackets.
		/// </summary>
		private GenerationText CharacterCall(IconCodeGenerateRun run, ParseSymbol[] rhs, ParseSymbol lhsSymbol, bool statement)
		{
			CharacterCommand command = (CharacterCommand)rhs[0].Data;
			if (!IsValidCharacter(run, command, command.Character, lhsSymbol, false))
				return (GenerationText)lhsSymbol.Data;

			string variable = GenerateCharacterVariableName(run, command.Character);
			GenerationText arguments = rhs.Length == 4 ? Text(run, rhs[2]) : null;
			string end = statement ? ";" : String.Empty;
			if (command is BaltieSpeedCommand)
			{
				// The icon's own speed ("∞" is the highest one) or the speed in brackets, which a 3D
				// Baltie takes through SetSpeed (its Speed is an int); in an expression the
				// character's current speed.
				if (!statement)
					return new GenerationText(command, variable, ".Speed");
				if (arguments != null && command.CurrentTemplateCategory != "2D")
					return new GenerationText(command, variable, ".SetSpeed(", arguments, ")", end);
				string speed = ((BaltieSpeedCommand)command).Text.Value;
				return new GenerationText(command, variable, ".Speed = ", arguments != null ? arguments :
					(speed == "∞" ? "double.PositiveInfinity" : speed), end);
			}
			if (command is BaltieWithCloudletCommand || command is BaltieWithoutCloudletCommand)
			{
				// The cloudlet icons switch the character's cloudlet on and off; with a value in
				// brackets, as it says.
				bool with = command is BaltieWithCloudletCommand;
				if (arguments != null)
					return new GenerationText(command, variable, ".UsingCloudlet = ", with ? "(" : "!(", arguments, ")", end);
				return new GenerationText(command, variable, ".UsingCloudlet = ", with ? "true" : "false", end);
			}

			// The method the icon's help names ("this.baltie0.GoUp"); an icon without such help
			// has the method of its type's name, the unconjure-last icon the removal of the last
			// model conjured in front (in 2D of the front field's one tile).
			HelpResolverStrategy[] help = command.DynamicHelp;
			string method = command.GetType().Name;
			if (help != null && help[0] is HelpResolverStrategyStaticMethod)
				method = help[0].Param.Substring(help[0].Param.LastIndexOf('.') + 1);
			else if (command is BaltieUnconjureLastModelCommand)
				method = command.CurrentTemplateCategory == "2D" ? "Unconjure" : "UnconjureLastObjectFromFrontCube";
			if (method.StartsWith("Baltie", StringComparison.Ordinal))
				method = method.Substring("Baltie".Length);
			if (method.EndsWith("Command", StringComparison.Ordinal))
				method = method.Substring(0, method.Length - "Command".Length);

			GenerationText result = new GenerationText(command, variable, ".", method, "(");
			if (arguments != null)
				result.Add(arguments);
			else if (command is BaltieSayCommand)
				// The say icon's own text, when it has none in brackets.
				result.Add("\"" + command.MakeGeneratedCodeSafeString(((BaltieSayCommand)command).Text.Value) + "\"");
			else if (command is BaltieModelCommand)
				// The model the icon names (in 2D the tile's number).
				result.Add(((BaltieModelCommand)command).GenerateModelName);
			result.Add(")" + end);
			return result;
		}

		/// <summary>
		/// The code of a functional icon (Beep, a prototype's static method, a transformation, an
		/// object's method or property ...): the icon's call pattern for the number of its
		/// arguments, "System.Math.Abs({0,})" or "{0}.Start()" say, with the arguments put at its
		/// placeholders. The first argument, if given, comes before those in brackets: the object
		/// on the left of an object member, the value after a transformation.
		/// </summary>
		private GenerationText FunctionalCall(IconCodeGenerateRun run, ParseSymbol icon, GenerationText first, GenerationText arguments, bool inverse)
		{
			IFunctionalCommand command = (IFunctionalCommand)icon.Data;
			ArrayList args = new ArrayList();
			if (first != null)
				args.Add(first);
			for (int i = 0; arguments != null && i < arguments.Count; i += 2)
				args.Add(arguments[i]);
			string pattern = inverse ? command.GetInverseMethodCall(args.Count) : command.GetMethodCall(args.Count);
			if (pattern == null)
			{
				ReportError(run, new ParserError(InvalidTemplate, icon.Region, icon.RegionStart, icon.RegionEnd), true);
				return new GenerationText(command, String.Format(LocalizationManager.CurrentUICulture, ErrorText, InvalidTemplate));
			}
			GenerationText result = new GenerationText(command);
			FormatFunctionalArguments(result, pattern, args);
			return result;
		}

		/// <summary>
		/// A variable icon by its name; a constant icon (Pi, a key ...) by the static member its
		/// prototype names, or by the code its template gives for it.
		/// </summary>
		private static GenerationText Variable(VariableCallCommand variable)
		{
			ConstantPrototypeManager.ConstantPrototype constant = variable.ConstantPrototype.Value;
			if (constant == null)
				return new GenerationText(variable, variable.Name.Value);
			string code = variable.CurrentTemplate != null ? variable.CurrentTemplate.GetTemplateSpecificCode(constant.PrototypeName) : null;
			return new GenerationText(variable, code != null ? code : constant.TextCode);
		}

		/// <summary>
		/// The declaration of a variable icon: its type, the ranks of an array, and its name.
		/// </summary>
		private static GenerationText Declaration(ParseSymbol symbol, GenerationText ranks)
		{
			VariableHeaderCommand header = (VariableHeaderCommand)symbol.Data;
			GenerationText result = new GenerationText(header, header.Type.Value);
			if (ranks != null)
				result.Add(ranks);
			result.Add(" " + header.Name.Value);
			return result;
		}

		/// <summary>
		/// A run of n counter icons names the counter of the n-th enclosing counted cycle
		/// (one icon: the innermost); final-value icons name its final value.
		/// </summary>
		private GenerationText CountedCycleCounter(IconCodeGenerateRun run, ParseSymbol symbol, ParseSymbol lhsSymbol)
		{
			IconCommand[] icons = (IconCommand[])symbol.Data;
			int level = run.CountedCycles.Count - icons.Length;
			if (level < 0)
			{
				ReportError(run, new ParserError(InvalidArgument, symbol.Region, symbol.RegionStart, symbol.RegionEnd), true);
				return new GenerationText(icons[0], String.Format(LocalizationManager.CurrentUICulture, ErrorText, InvalidArgument));
			}
			string[] counter = run.CountedCycles[level];
			return new GenerationText(icons[0], icons[0] is CountedCycleFinalValueCommand ? counter[1] : counter[0]);
		}

		/// <summary>
		/// The wait icon, as its help names it: "this.Panel.WaitForKey(time)" waits for a key at
		/// most its time in seconds (or the time in brackets), and with a '-' before the time
		/// "this.Panel.WaitForKey(time, false)" waits that long without taking keys; no time or
		/// "∞" waits without limit. A console program waits for a key through XConsoleUtility and
		/// without taking keys through Thread.Sleep.
		/// </summary>
		private GenerationText Wait(IconCodeGenerateRun run, ParseSymbol[] rhs)
		{
			WaitCommand command = (WaitCommand)rhs[0].Data;
			bool console = command.CurrentTemplateCategory == "Console";
			string forKey = console ? "MELMEREN.XUtility.XConsoleUtility.WaitForKey(" : "this.Panel.WaitForKey(";
			if (rhs.Length == 4)
				return new GenerationText(command, forKey, Text(run, rhs[2]), ")");

			string time = command.Text.Value;
			bool key = !time.StartsWith(IconCommand.NumberFormatInfo.NegativeSign, StringComparison.Ordinal);
			if (!key)
				time = time.Substring(IconCommand.NumberFormatInfo.NegativeSign.Length);
			bool endless = time.Length == 0 || time == "∞";
			if (endless)
				time = "-1";
			if (key)
				return new GenerationText(command, forKey, time, ")");
			if (!console)
				return new GenerationText(command, "this.Panel.WaitForKey(", time, ", false)");
			return new GenerationText(command, "System.Threading.Thread.Sleep(",
				endless ? "System.Threading.Timeout.Infinite" : "(int)(" + time + " * 1000)", ")");
		}

		private static string[] PopCountedCycle(IconCodeGenerateRun run)
		{
			string[] counter = run.CountedCycles[run.CountedCycles.Count - 1];
			run.CountedCycles.RemoveAt(run.CountedCycles.Count - 1);
			return counter;
		}
		#endregion
	}
}
