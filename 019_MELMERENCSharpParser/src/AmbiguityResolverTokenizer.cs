/*
 * Wraps a token source so that, as the parser reduces rules, tokens the grammar cannot tell apart
 * with one symbol of lookahead are settled by reading further ahead. Source tokens pass through a
 * tap layer, which hands out lookahead tokenizers, and an inject layer on top, from which the
 * parser reads. After each reduction ReduceAction picks a solver by rule. A solver either peeks a
 * few tokens or runs a nested trial parse from a given start state, then injects a zero-width
 * pseudo token or relabels the parser's '?' lookahead. Trial parses wrap their lookahead in
 * another instance of this class, so their own ambiguities are resolved the same way.
 */
namespace MELMEREN.CSharpParser
{
	#region using directives

	using MELMEREN.Parser;

	using System;

	#endregion using directives

	public class AmbiguityResolverTokenizer : Tokenizer
	{
		#region Constructors and Destructors

		/// <summary>
		/// Throws ArgumentNullException on a null source. The tap sits directly on the source and
		/// the inject layer on the tap. Solvers take lookaheads from the tap and push pseudo tokens
		/// into the inject layer, and Get, CurrentLocation and CurrentPosition all read from that
		/// inject layer.
		/// </summary>
		public AmbiguityResolverTokenizer( Tokenizer sourceTokenizer )
		{
			if ( sourceTokenizer == null )
			{
				throw new ArgumentNullException( "sourceTokenizer" );
			}

			this.tapSourceTokenizer = new TapTokenizer( sourceTokenizer );
			this.injectTapSourceTokenizer = new InjectTokenizer( this.tapSourceTokenizer );
		}

		#endregion Constructors and Destructors

		#region Public Properties

		/// <summary>
		/// Location and position come from the inject layer, so they match the stream Get returns
		/// and fix where pseudo tokens are placed.
		/// </summary>
		public override ParseLocation CurrentLocation
		{
			get
			{
				return this.injectTapSourceTokenizer.CurrentLocation;
			}
		}

		public override int CurrentPosition
		{
			get
			{
				return this.injectTapSourceTokenizer.CurrentPosition;
			}
		}

		#endregion Public Properties

		#region Public Methods and Operators

		public override ParseSymbol Get()
		{
			return this.injectTapSourceTokenizer.Get();
		}

		#endregion Public Methods and Operators

		#region Methods

		/// <summary>
		/// Runs the base handling first, then dispatches on the reduced rule's index. Rules with no
		/// case, and LV_NAME_TYPE, leave the stream untouched. Solvers given laSymbol by reference
		/// may relabel or replace the token the parser is about to use.
		/// </summary>
		protected internal override void ReduceAction( Rule rule, ParseSymbol lhsSymbol, ParseStack stack, ref ParseSymbol laSymbol )
		{
			base.ReduceAction( rule, lhsSymbol, stack, ref laSymbol );
			switch ( ( RuleConstants )rule.RuleIndex )
			{
				case RuleConstants.CAST_TEST_PARENTHESIS_LPARAN:
					this.SolveCastAmbiguity();
					break;

				case RuleConstants.TYPEOF_TEST_PARENTHESIS_LPARAN:
					this.SolveTypeofAmbiguity();
					break;

				case RuleConstants.MEMBER_NAME_IDENTIFIER_IDENTIFIER:
					this.SolveMemberName( ref laSymbol );
					break;

				case RuleConstants.EXPRESSION_IDENTIFIER_IDENTIFIER:
					this.SolveExpressionNameTypeArgs( ref laSymbol );
					break;

				case RuleConstants.NAME_TYPE:
				case RuleConstants.PRIMITIVE_TYPE:
					this.SolveNullableConditionalExpressionAmbiguity( stack, rule, ref laSymbol );
					break;

				case RuleConstants.SWITCH_BLOCK_LPARAN_NLA_LBRACE:
					this.SolveSwitchDefaultLabel1st( ref laSymbol );
					break;

				case RuleConstants.SWITCH_LABELS:
				case RuleConstants.SWITCH_LABELS2:
					this.SolveSwitchDefaultLabelNth( ref laSymbol );
					break;

				case RuleConstants.STATEMENT_LIST_RECOVERED:
				case RuleConstants.STATEMENT_LIST_RECOVERED2:
				case RuleConstants.STATEMENT_LIST_RECOVERED_ERROR:
				case RuleConstants.STATEMENT_LIST_RECOVERED_ERROR2:
					this.SolveSwitchDefaultStatements( stack, rule, ref laSymbol );
					break;

				case RuleConstants.BALTIE_DIRECT_CODE_DECLARATION_STATEMENT_LOOKAHEAD:
					this.SolveBaltieDirectCodeDeclarationStatementLookahead( stack, rule, ref laSymbol );
					break;

				case RuleConstants.LV_NAME_TYPE:
					break;

				case RuleConstants.LV_TYPE_OR_EXPRESSION_NAME:
					this.SolveLocalNullableType( stack, rule, ref laSymbol );
					break;

				case RuleConstants.MODIFIERS_OPT:
				case RuleConstants.MODIFIERS_OPT2:
					this.SolveMemberNullableType( ref laSymbol );
					break;
			}
		}

		/// <summary>
		/// Shared Error handler for every trial parser: setting Terminate stops that trial at its
		/// first error.
		/// </summary>
		private static void parser_Error( object sender, ParserErrorArgs e )
		{
			( ( Parser )sender ).Terminate = true;
		}

		/// <summary>
		/// Acts only when the parser holds no lookahead symbol yet. A trial parse from the
		/// local-declaration detection state checks whether the coming tokens form a local
		/// declaration. If so, a PSEUDO_LOCAL_VAR_DECL is injected at the current position;
		/// otherwise the stream is left as it is.
		/// </summary>
		private void SolveBaltieDirectCodeDeclarationStatementLookahead( ParseStack stack, Rule rule, ref ParseSymbol parserLASymbol )
		{
			if ( parserLASymbol == null )
			{
				Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
				CSharpParser parser = new CSharpParser();
				parser.Error += AmbiguityResolverTokenizer.parser_Error;
				Parser.ParseRun parseRun = new Parser.ParseRun( parser, new AmbiguityResolverTokenizer( tokenizer ), false, CSharpParser.LocalDeclarationDetectInitState, AmbiguityResolverTokenizer.Symbol_LOCAL_DECLARATION_DETECT );
				ParseSymbol laSymbol;
				if ( !parseRun.Start( false, false, out laSymbol ) )
				{
					return;
				}

				int position = this.injectTapSourceTokenizer.CurrentPosition;
				ParseSymbol pseudoLocalVarDecl = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_LOCAL_VAR_DECL, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
				this.injectTapSourceTokenizer.Inject( pseudoLocalVarDecl );
			}
		}

		/// <summary>
		/// The parenthesised tokens must parse as a type followed by ')', and the token after ')'
		/// then decides. A literal, identifier, '(', '~', '!', true, false, null or any keyword
		/// other than as/is means a cast. Any other terminal, such as '-', starts a second trial
		/// that parses the same tokens as an expression, and success there cancels the cast.
		/// Example: a type in parentheses followed by an identifier gets PSEUDO_CAST at once.
		/// </summary>
		private void SolveCastAmbiguity()
		{
			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			CSharpParser parserType = new CSharpParser();
			parserType.Error += AmbiguityResolverTokenizer.parser_Error;
			Parser.ParseRun typeParseRun = new Parser.ParseRun( parserType, new AmbiguityResolverTokenizer( tokenizer ), false, CSharpParser.TypeInitState, AmbiguityResolverTokenizer.Symbol_TYPE );
			ParseSymbol typeLASymbol;
			if ( !typeParseRun.Start( false, false, out typeLASymbol ) )
			{
				return;
			}

			// Without a ')' right after the type there is no cast.
			if ( typeLASymbol == null || !typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_RPARAN ) )
			{
				return;
			}

			// The trial already read ')' as its lookahead, so the next read from the same
			// tokenizer yields the token that follows ')'.
			typeLASymbol = tokenizer.Get();
			if ( typeLASymbol.Symbol.Type != SymbolType.Term )
			{
				return;
			}

			if ( !typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_TILDE ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_EXCLAM ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_LPARAN ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_IDENTIFIER ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_TRUE ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_FALSE ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_DECIMAL_INTEGER_LITERAL ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_HEXADECIMAL_INTEGER_LITERAL ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_REAL_LITERAL ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_CHARACTER_LITERAL ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_REGULAR_STRING_LITERAL ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_VERBATIM_STRING_LITERAL ) &&
				!typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_NULL ) &&
				( !typeLASymbol.Keyword || typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_AS ) ||
				typeLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_IS ) ) )
			{
				// A fresh lookahead restarts from the same point as the type trial; the parser
				// object is reused for this new run.
				tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
				typeParseRun = new Parser.ParseRun( parserType, new AmbiguityResolverTokenizer( tokenizer ), false, CSharpParser.ExpressionInitState, AmbiguityResolverTokenizer.Symbol_EXPRESSION );
				if ( typeParseRun.Start( false, false, out typeLASymbol ) )
				{
					return;
				}
			}

			// Reached when the follower forces a cast or the expression trial failed; the pseudo
			// token's start and end are both the current position.
			int position = this.injectTapSourceTokenizer.CurrentPosition;
			ParseSymbol pseudoCastSymbol = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_CAST, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
			this.injectTapSourceTokenizer.Inject( pseudoCastSymbol );
		}

		/// <summary>
		/// Trial-parses a type argument list over the coming tokens and injects
		/// PSEUDO_EXPR_NAME_TYPE_ARGS only if that succeeds; a failed trial leaves the stream
		/// unchanged.
		/// </summary>
		private void SolveExpressionNameTypeArgs( ref ParseSymbol parserLASymbol )
		{
			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			CSharpParser parser = new CSharpParser();
			parser.Error += AmbiguityResolverTokenizer.parser_Error;
			Parser.ParseRun parseRun = new Parser.ParseRun( parser, new AmbiguityResolverTokenizer( tokenizer ), false, CSharpParser.TypeArgumentListInitState, AmbiguityResolverTokenizer.Symbol_TYPE_ARGUMENT_LIST );
			ParseSymbol laSymbol;
			if ( !parseRun.Start( false, false, out laSymbol ) )
			{
				return;
			}

			int position = this.injectTapSourceTokenizer.CurrentPosition;
			ParseSymbol pseudoExprNameTypeArgs = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_EXPR_NAME_TYPE_ARGS, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
			this.injectTapSourceTokenizer.Inject( pseudoExprNameTypeArgs );
		}

		/// <summary>
		/// Injects PSEUDO_MEMBER_NAME_CONT only when an optional, separated type argument list
		/// parses and the token after it is '.'.
		/// </summary>
		private void SolveMemberName( ref ParseSymbol parserLASymbol )
		{
			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			CSharpParser typeArgumentsParser = new CSharpParser();
			typeArgumentsParser.Error += AmbiguityResolverTokenizer.parser_Error;
			Parser.ParseRun typeArgumentsParseRun = new Parser.ParseRun( typeArgumentsParser, new AmbiguityResolverTokenizer( tokenizer ), false, CSharpParser.TypeArgumentListOptInitState, AmbiguityResolverTokenizer.Symbol_TYPE_ARGUMENT_LIST_OPT_SEPARATED );
			ParseSymbol laSymbol;
			if ( !typeArgumentsParseRun.Start( false, false, out laSymbol ) )
			{
				return;
			}

			// If the trial finished without a lookahead of its own, the token after the list is
			// read here so the '.' test has something to compare.
			if ( laSymbol == null )
			{
				laSymbol = tokenizer.Get();
			}

			if ( !laSymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_DOT ) )
			{
				return;
			}

			int position = this.injectTapSourceTokenizer.CurrentPosition;
			ParseSymbol pseudoMemberNameCont = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_MEMBER_NAME_CONT, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
			this.injectTapSourceTokenizer.Inject( pseudoMemberNameCont );
		}

		/// <summary>
		/// Called after a type is reduced, with '?' as the lookahead. Outside a
		/// CONDITIONAL_EXPR_AMBIGUITY context the '?' is always relabelled PSEUDO_NULLABLE. Inside
		/// that context, the token after '?' is looked up in a fixed LR state. If that state shifts
		/// the token, '?' stays the conditional operator; any other outcome makes it nullable. The
		/// parser's own lookahead object is changed in place.
		/// </summary>
		private void SolveNullableConditionalExpressionAmbiguity( ParseStack stack, Rule rule, ref ParseSymbol parserLASymbol )
		{
			if ( parserLASymbol == null )
			{
				return;
			}

			if ( !parserLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_QUESTION ) )
			{
				return;
			}

			// stack[rule, -1] is the entry just beneath the reduced right-hand side; the Count
			// test makes sure such an entry exists.
			if ( stack.Count > rule.RhsCount && stack[ rule, -1 ].Symbol.Equals( AmbiguityResolverTokenizer.Symbol_CONDITIONAL_EXPR_AMBIGUITY ) )
			{
				Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
				ParseSymbol la1Symbol = tokenizer.Get();
				// A null action means the state has no entry for that token, which counts the same
				// as no shift.
				LRAction la1Action = AmbiguityResolverTokenizer.LRState_NullableOrConditionalExprSolver[ la1Symbol.Symbol ];
				if ( la1Action != null && la1Action.Action == MELMEREN.Parser.Action.Shift )
				{
					return;
				}
			}

			parserLASymbol.Symbol = AmbiguityResolverTokenizer.Symbol_PSEUDO_NULLABLE;
		}

		/// <summary>
		/// A '?' after a name where a local declaration may start is a nullable marker when a
		/// declarator follows it (an identifier, then '=', ',' or ';'); otherwise it stays the
		/// conditional operator.
		/// </summary>
		private void SolveLocalNullableType( ParseStack stack, Rule rule, ref ParseSymbol parserLASymbol )
		{
			if ( parserLASymbol == null || !parserLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_QUESTION ) )
			{
				return;
			}

			// If a state lies beneath the rule and has no transition on LV_TYPE, no local type can
			// be formed here, so '?' is left alone. When no such entry exists, this check is
			// skipped.
			if ( stack.Count > rule.RhsCount && stack[ rule, -1 ].State[ AmbiguityResolverTokenizer.Symbol_LV_TYPE ] == null )
			{
				return;
			}

			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			if ( !tokenizer.Get().Symbol.Equals( AmbiguityResolverTokenizer.Symbol_IDENTIFIER ) )
			{
				return;
			}

			// Example: for 'T? x = y;' the tokens after '?' are x then '=', so '?' becomes
			// PSEUDO_NULLABLE. For 'a ? b : c' the second token is ':', so it stays '?'.
			Symbol la2Symbol = tokenizer.Get().Symbol;
			if ( la2Symbol.Equals( AmbiguityResolverTokenizer.Symbol_EQ ) || la2Symbol.Equals( AmbiguityResolverTokenizer.Symbol_COMMA ) || la2Symbol.Equals( AmbiguityResolverTokenizer.Symbol_SEMI ) )
			{
				parserLASymbol.Symbol = AmbiguityResolverTokenizer.Symbol_PSEUDO_NULLABLE;
			}
		}

		/// <summary>
		/// A '?' right after the first token of a member's type is a nullable marker. It is
		/// relabelled here, before the type is read, as no state there shifts a plain '?'.
		/// </summary>
		private void SolveMemberNullableType( ref ParseSymbol parserLASymbol )
		{
			// Without a parser lookahead there is no first type token to look past.
			if ( parserLASymbol == null )
			{
				return;
			}

			// The token read here is taken as the one following the type's first token.
			ParseSymbol la1Symbol = this.tapSourceTokenizer.CreateLookaheadTokenizer().Get();
			if ( la1Symbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_QUESTION ) )
			{
				la1Symbol.Symbol = AmbiguityResolverTokenizer.Symbol_PSEUDO_NULLABLE;
			}
		}

		/// <summary>
		/// After the rule for a switch block's '{', a following 'default' gets a
		/// PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX injected before it. Unlike the later labels, no ':'
		/// is checked here.
		/// </summary>
		private void SolveSwitchDefaultLabel1st( ref ParseSymbol parserLASymbol )
		{
			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			ParseSymbol laSymbol = tokenizer.Get();

			if ( laSymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_DEFAULT ) )
			{
				int position = this.injectTapSourceTokenizer.CurrentPosition;
				ParseSymbol pseudoDefaultSwitchLabelPrefix = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
				this.injectTapSourceTokenizer.Inject( pseudoDefaultSwitchLabelPrefix );
			}
		}

		/// <summary>
		/// Between labels the prefix is injected only for 'default' followed by ':'. A 'default'
		/// followed by '(', as in default(T), gets none.
		/// </summary>
		private void SolveSwitchDefaultLabelNth( ref ParseSymbol parserLASymbol )
		{
			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			ParseSymbol laSymbol = tokenizer.Get();
			if ( laSymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_DEFAULT ) )
			{
				laSymbol = tokenizer.Get();
				if ( laSymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_COLON ) )
				{
					int position = this.injectTapSourceTokenizer.CurrentPosition;
					ParseSymbol pseudoDefaultSwitchLabelPrefix = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
					this.injectTapSourceTokenizer.Inject( pseudoDefaultSwitchLabelPrefix );
				}
			}
		}

		/// <summary>
		/// Applies when the entry beneath the statement list is SWITCH_SECTION_ENTERED. With no
		/// parser lookahead yet, the two-token check of SolveSwitchDefaultLabelNth is reused.
		/// </summary>
		private void SolveSwitchDefaultStatements( ParseStack stack, Rule rule, ref ParseSymbol parserLASymbol )
		{
			if ( stack.SymbolExists( rule, -1 ) && stack[ rule, -1 ].Symbol.Equals( AmbiguityResolverTokenizer.Symbol_SWITCH_SECTION_ENTERED ) )
			{
				if ( parserLASymbol == null )
				{
					this.SolveSwitchDefaultLabelNth( ref parserLASymbol );
				}
				else
				{
					// Here the parser already holds 'default' as its lookahead, so only one more
					// token, ':', is peeked.
					if ( parserLASymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_DEFAULT ) )
					{
						Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
						ParseSymbol laSymbol = tokenizer.Get();
						if ( laSymbol.Symbol.Equals( AmbiguityResolverTokenizer.Symbol_COLON ) )
						{
							int position = this.injectTapSourceTokenizer.CurrentPosition;
							ParseSymbol pseudoDefaultSwitchLabelPrefix = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
							// Order matters: the held 'default' is pushed back into the inject
							// layer first, and the prefix then becomes the parser's lookahead. The
							// parser therefore sees the prefix, then 'default'.
							this.injectTapSourceTokenizer.Inject( parserLASymbol );
							parserLASymbol = pseudoDefaultSwitchLabelPrefix;
						}
					}
				}
			}
		}

		/// <summary>
		/// Injects PSEUDO_TYPEOF when the coming tokens parse as an unbound type name; otherwise
		/// the stream is unchanged.
		/// </summary>
		private void SolveTypeofAmbiguity()
		{
			Tokenizer tokenizer = this.tapSourceTokenizer.CreateLookaheadTokenizer();
			CSharpParser parser = new CSharpParser();
			parser.Error += AmbiguityResolverTokenizer.parser_Error;
			Parser.ParseRun parseRun = new Parser.ParseRun( parser, new AmbiguityResolverTokenizer( tokenizer ), false, CSharpParser.UnboundTypeNameInitState, AmbiguityResolverTokenizer.Symbol_UNBOUND_TYPE_NAME );
			ParseSymbol laSymbol;
			if ( !parseRun.Start( false, false, out laSymbol ) )
			{
				return;
			}

			int position = this.injectTapSourceTokenizer.CurrentPosition;
			ParseSymbol pseudoTypeof = new ParseSymbol( AmbiguityResolverTokenizer.Symbol_PSEUDO_TYPEOF, new ParseRegion( this.injectTapSourceTokenizer.CurrentLocation ), position, position, null, true );
			this.injectTapSourceTokenizer.Inject( pseudoTypeof );
		}

		#endregion Methods

		#region Static Fields

		/// <summary>
		/// Grammar symbols are looked up once by constant, so the solvers compare tokens against
		/// shared instances with Equals.
		/// </summary>
		private static readonly Symbol Symbol_AS = CSharpParser.GetCSharpSymbol( SymbolConstants.AS );

		private static readonly Symbol Symbol_CHARACTER_LITERAL = CSharpParser.GetCSharpSymbol( SymbolConstants.CHARACTER_LITERAL );

		private static readonly Symbol Symbol_COLON = CSharpParser.GetCSharpSymbol( SymbolConstants.COLON );

		private static readonly Symbol Symbol_COMMA = CSharpParser.GetCSharpSymbol( SymbolConstants.COMMA );

		private static readonly Symbol Symbol_CONDITIONAL_EXPR_AMBIGUITY = CSharpParser.GetCSharpSymbol( SymbolConstants.CONDITIONAL_EXPR_AMBIGUITY );

		private static readonly Symbol Symbol_DECIMAL_INTEGER_LITERAL = CSharpParser.GetCSharpSymbol( SymbolConstants.DECIMAL_INTEGER_LITERAL );

		private static readonly Symbol Symbol_DEFAULT = CSharpParser.GetCSharpSymbol( SymbolConstants.DEFAULT );

		private static readonly Symbol Symbol_DOT = CSharpParser.GetCSharpSymbol( SymbolConstants.DOT );

		private static readonly Symbol Symbol_EQ = CSharpParser.GetCSharpSymbol( SymbolConstants.EQ );

		private static readonly Symbol Symbol_EXCLAM = CSharpParser.GetCSharpSymbol( SymbolConstants.EXCLAM );

		private static readonly Symbol Symbol_EXPRESSION = CSharpParser.GetCSharpSymbol( SymbolConstants.EXPRESSION );

		private static readonly Symbol Symbol_FALSE = CSharpParser.GetCSharpSymbol( SymbolConstants.FALSE );

		private static readonly Symbol Symbol_HEXADECIMAL_INTEGER_LITERAL = CSharpParser.GetCSharpSymbol( SymbolConstants.HEXADECIMAL_INTEGER_LITERAL );

		private static readonly Symbol Symbol_IDENTIFIER = CSharpParser.GetCSharpSymbol( SymbolConstants.IDENTIFIER );

		private static readonly Symbol Symbol_IS = CSharpParser.GetCSharpSymbol( SymbolConstants.IS );

		private static readonly Symbol Symbol_LOCAL_DECLARATION_DETECT = CSharpParser.GetCSharpSymbol( SymbolConstants.LOCAL_DECLARATION_DETECT );

		/// <summary>
		/// A parse state fetched by a fixed index. SolveNullableConditionalExpressionAmbiguity asks
		/// it whether it would shift the token after '?'.
		/// </summary>
		private static readonly LRState LRState_NullableOrConditionalExprSolver = CSharpParser.CSharpGrammar.GetLRState( 200 );

		private static readonly Symbol Symbol_LV_TYPE = CSharpParser.GetCSharpSymbol( SymbolConstants.LV_TYPE );

		private static readonly Symbol Symbol_LPARAN = CSharpParser.GetCSharpSymbol( SymbolConstants.LPARAN );

		private static readonly Symbol Symbol_LT = CSharpParser.GetCSharpSymbol( SymbolConstants.LT );

		private static readonly Symbol Symbol_NULL = CSharpParser.GetCSharpSymbol( SymbolConstants.NULL );

		private static readonly Symbol Symbol_PSEUDO_CAST = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_CAST );

		private static readonly Symbol Symbol_PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_DEFAULT_SWITCH_LABEL_PREFIX );

		private static readonly Symbol Symbol_PSEUDO_EXPR_NAME_TYPE_ARGS = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_EXPR_NAME_TYPE_ARGS );

		private static readonly Symbol Symbol_PSEUDO_LOCAL_VAR_DECL = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_LOCAL_VAR_DECL );

		private static readonly Symbol Symbol_PSEUDO_MEMBER_NAME_CONT = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_MEMBER_NAME_CONT );

		private static readonly Symbol Symbol_PSEUDO_NULLABLE = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_NULLABLE );

		private static readonly Symbol Symbol_QUESTION = CSharpParser.GetCSharpSymbol( SymbolConstants.QUESTION );

		private static readonly Symbol Symbol_REAL_LITERAL = CSharpParser.GetCSharpSymbol( SymbolConstants.REAL_LITERAL );

		private static readonly Symbol Symbol_REGULAR_STRING_LITERAL = CSharpParser.GetCSharpSymbol( SymbolConstants.REGULAR_STRING_LITERAL );

		private static readonly Symbol Symbol_RPARAN = CSharpParser.GetCSharpSymbol( SymbolConstants.RPARAN );

		private static readonly Symbol Symbol_SEMI = CSharpParser.GetCSharpSymbol( SymbolConstants.SEMI );

		private static readonly Symbol Symbol_SWITCH_SECTION_ENTERED = CSharpParser.GetCSharpSymbol( SymbolConstants.SWITCH_SECTION_ENTERED );

		private static readonly Symbol Symbol_TILDE = CSharpParser.GetCSharpSymbol( SymbolConstants.TILDE );

		private static readonly Symbol Symbol_TRUE = CSharpParser.GetCSharpSymbol( SymbolConstants.TRUE );

		private static readonly Symbol Symbol_TYPE = CSharpParser.GetCSharpSymbol( SymbolConstants.TYPE );

		private static readonly Symbol Symbol_TYPE_ARGUMENT_LIST = CSharpParser.GetCSharpSymbol( SymbolConstants.TYPE_ARGUMENT_LIST );

		private static readonly Symbol Symbol_TYPE_ARGUMENT_LIST_OPT_SEPARATED = CSharpParser.GetCSharpSymbol( SymbolConstants.TYPE_ARGUMENT_LIST_OPT_SEPARATED );

		private static readonly Symbol Symbol_UNBOUND_TYPE_NAME = CSharpParser.GetCSharpSymbol( SymbolConstants.UNBOUND_TYPE_NAME );

		private static readonly Symbol Symbol_PSEUDO_TYPEOF = CSharpParser.GetCSharpSymbol( SymbolConstants.PSEUDO_TYPEOF );

		private static readonly Symbol Symbol_VERBATIM_STRING_LITERAL = CSharpParser.GetCSharpSymbol( SymbolConstants.VERBATIM_STRING_LITERAL );

		#endregion Static Fields

		#region Fields

		/// <summary>
		/// Top layer: the parser reads from it and the solvers inject pseudo tokens into it.
		/// </summary>
		private readonly InjectTokenizer injectTapSourceTokenizer;

		/// <summary>
		/// Layer over the source that hands out lookahead tokenizers for peeking and trial parses.
		/// </summary>
		private readonly TapTokenizer tapSourceTokenizer;

		#endregion Fields
	}
}
