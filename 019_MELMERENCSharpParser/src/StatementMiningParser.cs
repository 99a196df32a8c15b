/*
 * Turns the reductions of a C# grammar parser into statement-level callbacks. After the base class
 * has handled a reduction, ReduceAction casts the rule index to RuleConstants and calls a matching
 * virtual hook. Rules whose names end in ENTERED call an Enter hook that receives only a
 * ParseComment. Rules that complete a construct, or one part of it, call a hook that receives the
 * reduced symbol's comment and region, plus the end computed by GetPrevEnd. Every hook here is
 * empty and the class has no fields, so any bookkeeping, such as pairing an Enter with its Leave,
 * belongs to an overriding subclass.
 */
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.XUtility;

namespace MELMEREN.CSharpParser
{
	/// <summary>
	/// Adds nothing to CSharpParser but the ReduceAction override and the hook methods it calls.
	/// </summary>
	public class StatementMiningParser: CSharpParser
	{
		/// <summary>
		/// Returns the RegionEnd of the stack entry directly beneath the ruleCount topmost entries,
		/// or 0 when the stack holds no more than ruleCount entries. With 6 entries and a rule of 2
		/// symbols, index 6 - 2 - 1 = 3 is read. With 2 entries and the same rule, the result is 0.
		/// </summary>
		static int GetPrevEnd(ParseStack stack, int ruleCount)
		{

			// The <= test also covers Count equal to ruleCount, where the computed index would be
			// -1, so a negative index is never read.
			return ((stack.Count <= ruleCount) ? 0 : (stack[stack.Count - ruleCount - 1].RegionEnd));
		}

		/// <summary>
		/// For rules that complete a construct, passes lhsSymbol.Comment, GetPrevEnd(run.Stack,
		/// rule.RhsCount) and lhsSymbol's region to the hook. For ENTERED rules, passes only the
		/// comment of a stack symbol picked by offset. Several rule variants share one hook, such
		/// as the three FOR_INITIALIZER rules, so an override cannot tell which variant matched.
		/// </summary>
		protected override void ReduceAction(MELMEREN.Parser.Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
		{
			// Runs before the dispatch, so the hooks see lhsSymbol as the base reduction leaves
			// it.
			base.ReduceAction(run, rule, lhsSymbol);
			// There is no default branch, so a rule index not named below behaves exactly like the
			// rules listed with only a break: no callback.
			switch ((RuleConstants) (rule.RuleIndex))
			{
				// Four statement rules all report through OnStatement with the statement's own
				// region.
				case RuleConstants.STATEMENT2:
				case RuleConstants.STATEMENT_NO_DECLARATION:
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK:
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK2:
					OnStatement
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.BLOCK_STATEMENT_ENTERED:
					// Enter offsets differ per rule: -2 for block, for, foreach, using and fixed,
					// and -1 for all other ENTERED rules. A new case copied from another must get
					// its own offset checked.
					OnEmbeddedBlockEnter(run.Stack[rule, -2].Comment);
					break;
				// Both brace variants of an embedded block close through the same hook.
				case RuleConstants.BLOCK_STATEMENT_LBRACE_RBRACE:
				case RuleConstants.BLOCK_STATEMENT_LBRACE_RBRACE2:
					OnEmbeddedBlockLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.IF_STATEMENT_ENTERED:
					OnIfEnter(run.Stack[rule, -1].Comment);
					break;
				// An if with or without else ends in OnIfLeave; the else branch is signalled only
				// by OnElseEnter at IF_ELSE_ENTERED.
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_IF_LPARAN_RPARAN:
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_IF_LPARAN_RPARAN_ELSE:
					OnIfLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.IF_ELSE_ENTERED:
					OnElseEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.WHILE_STATEMENT_ENTERED:
					OnWhileEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_WHILE_LPARAN_RPARAN:
					OnWhileLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FOR_STATEMENT_ENTERED:
					OnForEnter(run.Stack[rule, -2].Comment);
					break;
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_FOR_LPARAN_SEMI_SEMI_RPARAN:
					OnForLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// The for header's initializer, condition and iterator each report through their
				// own hook and region, besides OnForEnter and OnForLeave.
				case RuleConstants.FOR_INITIALIZER:
				case RuleConstants.FOR_INITIALIZER2:
				case RuleConstants.FOR_INITIALIZER3:
					OnForInitializer
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FOR_CONDITION:
				case RuleConstants.FOR_CONDITION2:
					OnForCondition
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FOR_ITERATOR:
				case RuleConstants.FOR_ITERATOR2:
					OnForIterator
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FOREACH_STATEMENT_ENTERED:
					OnForeachEnter(run.Stack[rule, -2].Comment);
					break;
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_FOREACH_LPARAN_IN_RPARAN:
					OnForeachLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// The foreach type, identifier and expression each get a separate hook carrying
				// that part's own region.
				case RuleConstants.FOREACH_TYPE:
					OnForeachType
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FOREACH_IDENTIFIER_IDENTIFIER:
					OnForeachIdentifier
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FOREACH_EXPRESSION:
					OnForeachExpression
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.LOCK_STATEMENT_ENTERED:
					OnLockEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_LOCK_LPARAN_RPARAN:
					OnLockLeave(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// The locked expression gets its own hook, separate from OnLockLeave.
				case RuleConstants.LOCK_EXPRESSION:
					OnLockExpression
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.USING_STATEMENT_ENTERED:
					OnUsingEnter(run.Stack[rule, -2].Comment);
					break;
				case RuleConstants.EMBEDDED_STATEMENT_NO_BLOCK_USING_LPARAN_RPARAN:
					OnUsingLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.FIXED_STATEMENT_ENTERED:
					OnFixedEnter(run.Stack[rule, -2].Comment);
					break;
				case RuleConstants.UNSAFE_EMBEDDED_STATEMENT_NO_BLOCK_FIXED_LPARAN_RPARAN:
					OnFixedLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// The unsafe-statement rule reaches no hook, while fixed does.
				case RuleConstants.UNSAFE_EMBEDDED_STATEMENT_NO_BLOCK__UNSAFE_STATEMENT:
					break;
				case RuleConstants.SWITCH_STATEMENT_ENTERED:
					OnSwitchEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.SWITCH_STATEMENT_SWITCH_LPARAN_RPARAN:
					OnSwitchLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// Offset 1 picks the label symbol, whose region is passed after the whole label's
				// region.
				case RuleConstants.SWITCH_LABEL_CASE_COLON:
				{
					ParseSymbol label = run.Stack[rule, 1];
					OnSwitchCase
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							label.RegionStart, label.RegionEnd);
					break;
				}
				// The error variant reports exactly like a well-formed case label, so a malformed
				// label still produces OnSwitchCase.
				case RuleConstants.SWITCH_LABEL_CASE_ERROR_COLON:
				{
					ParseSymbol label = run.Stack[rule, 1];
					OnSwitchCase
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							label.RegionStart, label.RegionEnd);
					break;
				}
				case RuleConstants.SWITCH_LABEL_DEFAULT_COLON:
					OnSwitchDefault(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// Sections and label lists produce no callbacks; only single labels and the switch
				// itself do.
				case RuleConstants.SWITCH_SECTIONS:
				case RuleConstants.SWITCH_SECTIONS2:
				case RuleConstants.SWITCH_SECTION:
				case RuleConstants.SWITCH_SECTION_ENTERED:
				case RuleConstants.SWITCH_LABELS:
				case RuleConstants.SWITCH_LABELS2:
				case RuleConstants.SWITCH_SECTION_STATEMENTS:
				case RuleConstants.SWITCH_SECTION_STATEMENTS2:
					break;
				case RuleConstants.DO_STATEMENT_ENTERED:
					OnDoWhileEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.DO_STATEMENT_DO_WHILE_LPARAN_RPARAN_SEMI:
					OnDoWhileLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// Statement expression lists, as in for headers, give no callback of their own.
				case RuleConstants.STATEMENT_EXPRESSION_LIST:
				case RuleConstants.STATEMENT_EXPRESSION_LIST_COMMA:
					break;
				case RuleConstants.BREAK_STATEMENT_BREAK_SEMI:
					OnBreak(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.CONTINUE_STATEMENT_CONTINUE_SEMI:
					OnContinue(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.GOTO_STATEMENT_GOTO_CASE_SEMI:
				{
					// Offset 2 picks the case expression of a goto case.
					ParseSymbol expr = run.Stack[rule, 2];
					OnGotoCase
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							expr.RegionStart, expr.RegionEnd);
					break;
				}
				case RuleConstants.GOTO_STATEMENT_GOTO_DEFAULT_SEMI:
					OnGotoDefault(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.GOTO_STATEMENT_GOTO_IDENTIFIER_SEMI:
				{
					// Offset 1 picks the label name of a plain goto.
					ParseSymbol identifier = run.Stack[rule, 1];
					OnGoto
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							identifier.RegionStart, identifier.RegionEnd);

					break;
				}
				case RuleConstants.RETURN_STATEMENT_RETURN_SEMI:
				{
					// Offset 1 picks the returned value, whose region becomes valueRegionStart and
					// valueRegionEnd.
					ParseSymbol returnValue = run.Stack[rule, 1];
					OnReturn
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							returnValue.RegionStart, returnValue.RegionEnd);
					break;
				}
				case RuleConstants.RETURN_STATEMENT_RETURN_SEMI2:
				{
					ParseSymbol returnValue = run.Stack[rule, 1];
					// This variant passes the symbol's RegionStart as both ends, so OnReturn gets
					// a zero-length value region. If that symbol starts at 40, the hook receives
					// 40 and 40, so an override can test start == end to recognise this rule.
					OnReturn
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							returnValue.RegionStart, returnValue.RegionStart);
					break;
				}
				case RuleConstants.THROW_STATEMENT_THROW_SEMI:
				{
					ParseSymbol throwValue = run.Stack[rule, 1];
					OnThrow
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							throwValue.RegionStart, throwValue.RegionEnd);
					break;
				}
				case RuleConstants.THROW_STATEMENT_THROW_SEMI2:
				{
					ParseSymbol throwValue = run.Stack[rule, 1];
					// As with the return variant, the thrown value region collapses to zero length
					// at the symbol's start.
					OnThrow
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd,
							throwValue.RegionStart, throwValue.RegionStart);
					break;
				}
				case RuleConstants.TRY_STATEMENT_ENTERED:
					OnTryEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.TRY_STATEMENT_TRY:
				// All three try variants end through OnTryLeave.
				case RuleConstants.TRY_STATEMENT_TRY2:
				case RuleConstants.TRY_STATEMENT_TRY3:
					OnTryLeave(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// Clause lists give no callback; each catch clause reports itself below.
				case RuleConstants.CATCH_CLAUSES:
				case RuleConstants.CATCH_CLAUSES2:
				case RuleConstants.CATCH_CLAUSES3:
				case RuleConstants.SPECIFIC_CATCH_CLAUSES:
				case RuleConstants.SPECIFIC_CATCH_CLAUSES2:
					break;
				case RuleConstants.CATCH_CLAUSE_ENTERED:
					OnTryCatchEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.SPECIFIC_CATCH_CLAUSE_CATCH_LPARAN_RPARAN:
				// Specific and general catch clauses both end in OnTryCatchLeave, so type and
				// identifier details arrive only through OnTryCatchClauseSpecifier.
				case RuleConstants.GENERAL_CATCH_CLAUSE_CATCH:
					OnTryCatchLeave(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// The catch identifier rule has no hook; its region reaches overrides through the
				// specifier rules.
				case RuleConstants.CATCH_IDENTIFIER_IDENTIFIER:
					break;
				case RuleConstants.FINALLY_CLAUSE_ENTERED:
					OnTryFinallyEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.FINALLY_CLAUSE_FINALLY:
					OnTryFinallyLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.CHECKED_STATEMENT_ENTERED:
					OnCheckedEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.CHECKED_STATEMENT_CHECKED:
					OnCheckedLeave(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.UNCHECKED_STATEMENT_ENTERED:
					OnUncheckedEnter(run.Stack[rule, -1].Comment);
					break;
				case RuleConstants.UNCHECKED_STATEMENT_UNCHECKED:
					OnUncheckedLeave
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// These yield rules reach neither OnReturn nor OnBreak.
				case RuleConstants.YIELD_STATEMENT_RETURN_SEMI:
				case RuleConstants.YIELD_STATEMENT_BREAK_SEMI:
					break;
				case RuleConstants.YIELD_KEYWORD_IDENTIFIER:
					break;
				// Plain blocks give no callback, unlike the embedded-block rules handled above.
				case RuleConstants.BLOCK_LBRACE_RBRACE:
				case RuleConstants.BLOCK_LBRACE_RBRACE2:
				case RuleConstants.BLOCK_ENTERED:
					break;
				case RuleConstants.SPECIFIC_CATCH_CLAUSE_SPECIFIER:
				{
					// Unlike other hooks, this one gets the type and identifier regions (offsets 0
					// and 1) instead of lhsSymbol's region.
					ParseSymbol type = run.Stack[rule, 0];
					ParseSymbol identifier = run.Stack[rule, 1];
					OnTryCatchClauseSpecifier
						(
							lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), type.RegionStart, type.RegionEnd, identifier.RegionStart,
							identifier.RegionEnd);
					break;
				}
				case RuleConstants.SPECIFIC_CATCH_CLAUSE_SPECIFIER2:
				{
					ParseSymbol type = run.Stack[rule, 0];
					// Without an identifier, the identifier span collapses to zero length at the
					// type's end. A type spanning 10..19 gives 10, 19, 19, 19.
					OnTryCatchClauseSpecifier
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), type.RegionStart, type.RegionEnd, type.RegionEnd, type.RegionEnd);
					break;
				}
				case RuleConstants.SPECIFIC_CATCH_CLAUSE_SPECIFIER_ERROR:
				{
					ParseSymbol type = run.Stack[rule, 0];
					// In the error variant, all four positions are the type's start, so both spans
					// are empty. A type starting at 10 gives 10, 10, 10, 10.
					OnTryCatchClauseSpecifier
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), type.RegionStart, type.RegionStart, type.RegionStart, type.RegionStart);
					break;
				}
				case RuleConstants.BOOLEAN_EXPRESSION:
					// Fires wherever BOOLEAN_EXPRESSION reduces, with no argument naming the
					// enclosing statement; an override has to relate it to the surrounding Enter
					// and Leave calls.
					OnBooleanExpression
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.SWITCH_EXPRESSION:
					// Reports the switch governing expression separately from OnSwitchEnter and
					// OnSwitchLeave.
					OnSwitchExpression
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				case RuleConstants.RESOURCE_ACQUISITION:
				case RuleConstants.RESOURCE_ACQUISITION2:
					// Both using-resource forms report through one hook.
					OnResourceAcquisition
						(lhsSymbol.Comment, GetPrevEnd(run.Stack, rule.RhsCount), lhsSymbol.RegionStart, lhsSymbol.RegionEnd);
					break;
				// Semicolon-or-error rules give no callback.
				case RuleConstants.SEMI_OR_ERROR_SEMI:
				case RuleConstants.SEMI_OR_ERROR_ERROR:
					break;
			}
		}

		/// <summary>
		/// prevEnd is the RegionEnd of the stack entry below the rule's symbols, or 0 when there is
		/// none; regionStart and regionEnd are the reduced symbol's span.
		/// </summary>
		protected virtual void OnStatement(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnBreak(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnContinue(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		/// <summary>
		/// When the RETURN_SEMI2 rule matched, valueRegionStart equals valueRegionEnd.
		/// </summary>
		protected virtual void OnReturn
			(ParseComment comment, int prevEnd, int regionStart, int regionEnd, int valueRegionStart, int valueRegionEnd)
		{
		}

		protected virtual void OnThrow
			(ParseComment comment, int prevEnd, int regionStart, int regionEnd, int valueRegionStart, int valueRegionEnd)
		{
		}

		/// <summary>
		/// The case region is the expression picked at offset 2, not the whole statement.
		/// </summary>
		protected virtual void OnGotoCase
			(ParseComment comment, int prevEnd, int regionStart, int regionEnd, int caseRegionStart, int caseRegionEnd)
		{
		}

		protected virtual void OnGotoDefault(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		/// <summary>
		/// The label region comes from the identifier picked at offset 1.
		/// </summary>
		protected virtual void OnGoto
			(ParseComment comment, int prevEnd, int regionStart, int regionEnd, int labelRegionStart, int labelRegionEnd)
		{
		}

		/// <summary>
		/// Receives only a comment; no region is known when Enter hooks fire.
		/// </summary>
		protected virtual void OnIfEnter(ParseComment comment)
		{
		}

		/// <summary>
		/// Called for if statements with and without else alike.
		/// </summary>
		protected virtual void OnIfLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnElseEnter(ParseComment comment)
		{
		}

		protected virtual void OnWhileEnter(ParseComment comment)
		{
		}

		protected virtual void OnWhileLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForEnter(ParseComment comment)
		{
		}

		protected virtual void OnForLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForInitializer(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForCondition(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForIterator(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForeachEnter(ParseComment comment)
		{
		}

		protected virtual void OnForeachLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForeachType(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForeachIdentifier(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnForeachExpression(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnLockEnter(ParseComment comment)
		{
		}

		protected virtual void OnLockLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnLockExpression(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnUsingEnter(ParseComment comment)
		{
		}

		protected virtual void OnUsingLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnFixedEnter(ParseComment comment)
		{
		}

		protected virtual void OnFixedLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnSwitchEnter(ParseComment comment)
		{
		}

		protected virtual void OnSwitchLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		/// <summary>
		/// Called for both well-formed and error case labels, with the label symbol's region last.
		/// </summary>
		protected virtual void OnSwitchCase
			(
				ParseComment comment, int prevEnd, int regionStart, int regionEnd, int labelRegionStart, int labelRegionEnd)
		{
		}

		protected virtual void OnSwitchDefault(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnDoWhileEnter(ParseComment comment)
		{
		}

		protected virtual void OnDoWhileLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnTryEnter(ParseComment comment)
		{
		}

		protected virtual void OnTryLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnTryCatchEnter(ParseComment comment)
		{
		}

		protected virtual void OnTryCatchLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		/// <summary>
		/// catchIdentifierStart equals catchIdentifierEnd when no identifier was parsed, and all
		/// four positions are equal for the error rule.
		/// </summary>
		protected virtual void OnTryCatchClauseSpecifier
			(
				ParseComment comment, int prevEnd, int catchTypeStart, int catchTypeEnd, int catchIdentifierStart, int catchIdentifierEnd)
		{
		}

		protected virtual void OnTryFinallyEnter(ParseComment comment)
		{
		}

		protected virtual void OnTryFinallyLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnCheckedEnter(ParseComment comment)
		{
		}

		protected virtual void OnCheckedLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnUncheckedEnter(ParseComment comment)
		{
		}

		protected virtual void OnUncheckedLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		/// <summary>
		/// Called for BLOCK_STATEMENT_ENTERED only, not for BLOCK_ENTERED.
		/// </summary>
		protected virtual void OnEmbeddedBlockEnter(ParseComment comment)
		{
		}

		protected virtual void OnEmbeddedBlockLeave(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnBooleanExpression(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		protected virtual void OnSwitchExpression(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}

		/// <summary>
		/// Called for both RESOURCE_ACQUISITION rules with the resource's own region.
		/// </summary>
		protected virtual void OnResourceAcquisition(ParseComment comment, int prevEnd, int regionStart, int regionEnd)
		{
		}
	}
	
}
