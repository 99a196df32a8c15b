/*
 * Builds a tree of type-expression nodes from a C# expression read by a tokenizer, so that its
 * type can be resolved later. The static BuildTypeExpressionAST creates a fresh parser instance
 * and can pre-feed an already built expression followed by a dot, so that the input is parsed as a
 * continuation of it. It then runs the shared launcher. For each grammar reduction during that
 * run, ReduceAction stores a partial TypeExpression, or a list of them, in the reduced symbol's
 * Data, and parent rules read their children back from the parse stack. The top-level expression
 * rules copy the finished node into the result field, and Result exposes it once the parse
 * returns.
 */
using System;
using System.Collections.Generic;

using PT = MELMEREN.Parser;
using CC = MELMEREN.CodeCompletion;
using XU = MELMEREN.XUtility;

////////
//@		QC -> expression
//@		Produces TypeExpression AST
////////

namespace MELMEREN.CSharpParser
{
/// <summary>
/// Each instance serves one parse: ReduceAction writes result while the launcher runs, and Result
/// is read afterwards.
/// </summary>
public class TypeExpressionCSharpParser : MELMEREN.CSharpParser.CodeCompletion.TypeBuildingCSharpParser
{
	/// <summary>
	/// Written only by the EXPRESSION_EXT family of rules in ReduceAction, and stays null if none
	/// of them is reduced; when several are reduced, the last one wins.
	/// </summary>
	private CC::TypeExpression result;

	/// <summary>
	/// Picks the immediate type by the runtime type of the value TranslateIntegerLiteral returns: a
	/// boxed int gives int, a uint gives uint, and so on. An exception is logged as nonfatal and
	/// turned into null instead of propagating out of the parse.
	/// </summary>
	public static CC::TypeExpression FromIntegerLiteral(string literal)
	{
		try
		{
			object type = CSharpTokenizer.TranslateIntegerLiteral(literal);
			if(type is int) return CC::ImmediateTypeExpression.Instances.IntInstance;
			if(type is uint) return CC::ImmediateTypeExpression.Instances.UIntInstance;
			if(type is long) return CC::ImmediateTypeExpression.Instances.LongInstance;
			if(type is ulong) return CC::ImmediateTypeExpression.Instances.ULongInstance;
			// Reached for any other boxed type, and also for a null value, since the is tests are
			// false on null.
			return null;
		}
		catch(Exception e)
		{
			XU::ErrorReportingLogger.ReportNonfatalException(e);
			return null;
		}
	}

	/// <summary>
	/// Only the last character decides: "1.5f" gives Single, "2.0M" gives Decimal, and "3.0", "1e3"
	/// or an unsuffixed literal give Double. Unlike FromIntegerLiteral, a null argument throws
	/// instead of returning null.
	/// </summary>
	public static CC::TypeExpression FromRealLiteral(string literal)
	{
		if(literal == null) throw new ArgumentNullException("literal");
		// An empty string has no last character, so 'd' is used, which falls into the default
		// Double branch.
		char suffix = literal.Length > 0 ? literal[literal.Length-1] : 'd';
		switch(suffix)
		{
		case 'f':
		case 'F':
			return CC::ImmediateTypeExpression.Instances.SingleInstance;
		case 'm':
		case 'M':
			return CC::ImmediateTypeExpression.Instances.DecimalInstance;
		default:
			return CC::ImmediateTypeExpression.Instances.DoubleInstance;
		}
	}

	/// <summary>
	/// Overload for a standalone expression with no preceding AST; on a failed parse it returns
	/// null.
	/// </summary>
	public static CC::TypeExpression BuildTypeExpressionAST(PT::Tokenizer expressionInput)
	{
		return BuildTypeExpressionAST(null, expressionInput);
	}

	/// <summary>
	/// With a preceding AST, the input is parsed as if it followed that expression and a dot. The
	/// returned tree can then extend the earlier one, for example as a member access on it.
	/// </summary>
	public static CC::TypeExpression BuildTypeExpressionAST(CC::TypeExpression precedingExprAST,
		PT::Tokenizer expressionInput)
	{
		if(expressionInput == null) throw new ArgumentNullException("expressionInput");
		TypeExpressionCSharpParser client = new TypeExpressionCSharpParser();
		PT::ParseSymbol[] preFeed;
		if(precedingExprAST != null)
		{
			// Two synthetic symbols are pushed ahead of the real tokens: an external primary
			// expression whose Data is the preceding AST, then a dot token. They use a zero region
			// because they have no position in the input text.
			preFeed = new PT::ParseSymbol[2];
			(preFeed[0] = new PT::ParseSymbol(GetCSharpSymbol(SymbolConstants.EXTERNAL_PRIMARY_EXPR), PT::ParseRegion.Zero, 0, 0)).Data = precedingExprAST;
			(preFeed[1] = new PT::ParseSymbol(GetCSharpSymbol(SymbolConstants.DOT), PT::ParseRegion.Zero, 0, 0)).Data = ".";
		}
		else preFeed = null;
		// On a failed parse the caller gets back the preceding AST unchanged, so a partial chain
		// is not lost.
		if(!Launcher.Default.ParseExpressionExtended(client, expressionInput, preFeed))
		{
			return precedingExprAST;
		}
		// This can still be null after a successful parse if no EXPRESSION_EXT rule was reduced.
		return client.Result;
	}

	/// <summary>
	/// A null name is mapped to the TypeExpression.Null member instead of being wrapped in a
	/// NameTypeExpression.
	/// </summary>
	private static CC::TypeExpression GeneralNameToTypeExpression(CC::GeneralName name)
	{
		if(name == null) return CC::TypeExpression.Null;
		return new CC::NameTypeExpression(name);
	}

	public CC::TypeExpression Result
	{
		get { return this.result; }
	}

	/// <summary>
	/// The base reduction runs first, so that the names, simple names and type literals it builds
	/// are available; this override then sets Data for expression rules. run.Stack[rule, i] reads
	/// the Data of the rule's i-th right-hand symbol, so binary operators read 0 and 2, skipping
	/// the operator token at 1. Rules with no case here keep whatever Data the base reduction left.
	/// </summary>
	protected override void ReduceAction(PT::Parser.ParseRun run, PT::Rule rule, PT::ParseSymbol lhsSymbol)
	{
		base.ReduceAction(run, rule, lhsSymbol);
		switch((RuleConstants) rule.RuleIndex)
		{
		// This literal rule is always typed as bool, without inspecting the token.
		case RuleConstants.LITERAL:
			lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.BoolInstance;
			break;
		case RuleConstants.LITERAL2:
			// If the integer literal cannot be classified, because FromIntegerLiteral returned
			// null, ulong is used as the fallback type.
			lhsSymbol.Data = FromIntegerLiteral((string) run.Stack[rule, 0].Data);
			if(lhsSymbol.Data == null)
				lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.ULongInstance;
			break;
		case RuleConstants.LITERAL_REAL_LITERAL:
			lhsSymbol.Data = FromRealLiteral((string) run.Stack[rule, 0].Data);
			break;
		case RuleConstants.LITERAL_CHARACTER_LITERAL:
			lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.CharInstance;
			break;
		case RuleConstants.LITERAL3:
			lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.StringInstance;
			break;
		case RuleConstants.LITERAL4:
			lhsSymbol.Data = CC::TypeExpression.Null;
			break;
		case RuleConstants.PARENTHESIZED_EXPRESSION_RPARAN:
			// Index 1 is the inner expression after the opening parenthesis, so "(x)" has the type
			// of x.
			lhsSymbol.Data = run.Stack[rule, 1].Data;
			break;
		// Both forms take the member name from index 3. The first has an expression target at
		// index 0. The second has a PrimitiveType at index 0, which goes through OnTypeReference
		// and is wrapped with the flag true, whereas new, cast and as wrap with false.
		case RuleConstants.MEMBER_ACCESS_DOT_IDENTIFIER:
		case RuleConstants.MEMBER_ACCESS_DOT_IDENTIFIER2:
			{
				CC::TypeExpression target;
				if(rule.RuleIndex == (int) RuleConstants.MEMBER_ACCESS_DOT_IDENTIFIER)
					target = (CC::TypeExpression) run.Stack[rule, 0].Data;
				else
					target = new CC::ImmediateTypeExpression((CC::ITypeLiteral) this.OnTypeReference((PrimitiveType) run.Stack[rule, 0].Data), true);
				// A null target leaves lhsSymbol.Data as it was, so no node is built on a missing
				// child.
				if(target == null) break;
				lhsSymbol.Data = new CC::MemberTypeExpression(target, (CC::SimpleName) run.Stack[rule, 3].Data);
				break;
			}
		// Index 1 is the argument List, already unwrapped by the parenthesized-argument-list case.
		// The second form starts from a bare name instead of an expression.
		case RuleConstants.INVOCATION_EXPRESSION:
		case RuleConstants.INVOCATION_EXPRESSION2:
			{
				CC::TypeExpression target;
				if(rule.RuleIndex == (int) RuleConstants.INVOCATION_EXPRESSION)
					target = (CC::TypeExpression) run.Stack[rule, 0].Data;
				else
					target = GeneralNameToTypeExpression((CC::GeneralName) run.Stack[rule, 0].Data);
				if(target == null) break;
				lhsSymbol.Data = new CC::InvocationTypeExpression(target, (List<CC::TypeExpression>) run.Stack[rule, 1].Data);
				break;
			}
		// These pass through the symbol at index 1: the List inside "( ... )", or the operand
		// inside checked(x) or unchecked(x), which keeps x's type.
		case RuleConstants.PARENTHESIZED_ARGUMENT_LIST_LPARAN_RPARAN:
		case RuleConstants.CHECKED_EXPRESSION_CHECKED:
		case RuleConstants.UNCHECKED_EXPRESSION_UNCHECKED:
			lhsSymbol.Data = run.Stack[rule, 1].Data;
			break;
		case RuleConstants.EXPAND_VAR_EXPRESSION_EXPAND_VAR:
			lhsSymbol.Data = CC::TypeExpression.Null;
			break;
		// Argument lists grow left to right as one shared List. "(a, b, c)" reduces to [a], then
		// [a, b], then [a, b, c], each COMMA step appending index 2 to the list at index 0.
		// Elements may be null.
		case RuleConstants.ARGUMENT_LIST:
			{
				List<CC::TypeExpression> list = new List<CC::TypeExpression>();
				list.Add((CC::TypeExpression) run.Stack[rule, 0].Data);
				lhsSymbol.Data = list;
				break;
			}
		case RuleConstants.ARGUMENT_LIST_COMMA:
			{
				List<CC::TypeExpression> list = (List<CC::TypeExpression>) run.Stack[rule, 0].Data;
				// A null left list stays null; no new list is started for the remaining arguments.
				if(list != null) list.Add((CC::TypeExpression) run.Stack[rule, 2].Data);
				lhsSymbol.Data = list;
				break;
			}
		// This mirrors the invocation case, with the index list at 1 coming from the
		// bracketed-expression-list case below.
		case RuleConstants.ELEMENT_ACCESS:
		case RuleConstants.ELEMENT_ACCESS2:
			{
				CC::TypeExpression target;
				if(rule.RuleIndex == (int) RuleConstants.ELEMENT_ACCESS)
					target = (CC::TypeExpression) run.Stack[rule, 0].Data;
				else
					target = GeneralNameToTypeExpression((CC::GeneralName) run.Stack[rule, 0].Data);
				if(target == null) break;
				lhsSymbol.Data = new CC::ElementTypeExpression(target, (List<CC::TypeExpression>) run.Stack[rule, 1].Data);
				break;
			}
		// Unwraps "[ ... ]" to the expression List at index 1.
		case RuleConstants.BRACKETED_EXPRESSION_LIST_LBRACKET_RBRACKET:
			lhsSymbol.Data = run.Stack[rule, 1].Data;
			break;
		case RuleConstants.THIS_ACCESS_THIS:
			lhsSymbol.Data = CC::TypeExpression.This;
			break;
		// "base[...]" becomes an element access on TypeExpression.Base, with the index list at 1.
		case RuleConstants.BASE_ACCESS_BASE:
			lhsSymbol.Data = new CC::ElementTypeExpression(CC::TypeExpression.Base, (List<CC::TypeExpression>) run.Stack[rule, 1].Data);
			break;
		// "base.x" is a member access on TypeExpression.Base, with the name at index 3 as in the
		// general member-access case.
		case RuleConstants.BASE_ACCESS_BASE_DOT_IDENTIFIER:
			lhsSymbol.Data = new CC::MemberTypeExpression(CC::TypeExpression.Base, (CC::SimpleName) run.Stack[rule, 3].Data);
			break;
		// Postfix operators read their operand at index 0 and give a one-operand
		// OperatorTypeExpression.
		case RuleConstants.POST_DECREMENT_EXPRESSION_MINUSMINUS:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 0].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		// The name-based variant has no null check, because GeneralNameToTypeExpression never
		// passes on a null name; a null name becomes TypeExpression.Null.
		case RuleConstants.POST_DECREMENT_EXPRESSION_MINUSMINUS2:
			lhsSymbol.Data = new CC::OperatorTypeExpression(GeneralNameToTypeExpression((CC::GeneralName) run.Stack[rule, 0].Data));
			break;
		case RuleConstants.POST_INCREMENT_EXPRESSION_PLUSPLUS:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 0].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		case RuleConstants.POST_INCREMENT_EXPRESSION_PLUSPLUS2:
			lhsSymbol.Data = new CC::OperatorTypeExpression(GeneralNameToTypeExpression((CC::GeneralName) run.Stack[rule, 0].Data));
			break;
		// "new T(...)": the type literal at index 1, after the new keyword, is the result type,
		// and the arguments are ignored.
		case RuleConstants.OBJECT_CREATION_EXPRESSION_NEW:
			lhsSymbol.Data = new CC::ImmediateTypeExpression((CC::ITypeLiteral) run.Stack[rule, 1].Data, false);
			break;
		// The ArrayList at index 2 supplies only its Count to DefaultTypeLiteralArray, and the
		// element type literal is at index 3. For example, an ArrayList with two entries passes 2.
		case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW:
		case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW3:
			lhsSymbol.Data = new CC::ImmediateTypeExpression(
				new CC::DefaultTypeLiteralArray(((System.Collections.ArrayList) run.Stack[rule, 2].Data).Count,
					(CC::ITypeLiteral) run.Stack[rule, 3].Data), false);
			break;
		// These two forms have the same shape, but the type literal is at index 1, before the list
		// at index 2.
		case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW2:
		case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW4:
			lhsSymbol.Data = new CC::ImmediateTypeExpression(
				new CC::DefaultTypeLiteralArray(((System.Collections.ArrayList) run.Stack[rule, 2].Data).Count,
					(CC::ITypeLiteral) run.Stack[rule, 1].Data), false);
			break;
		// This form uses the type literal at index 2 directly, without an array wrapper.
		case RuleConstants.ARRAY_CREATION_EXPRESSION_NEW5:
			lhsSymbol.Data = new CC::ImmediateTypeExpression(
				(CC::ITypeLiteral) run.Stack[rule, 2].Data, false);
			break;
		// Every typeof form gives Type, including the error and pseudo variants, since the operand
		// does not affect the result.
		case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_RPARAN:
		case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_RPARAN2:
		case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_ERROR_RPARAN:
		case RuleConstants.TYPEOF_EXPRESSION_TYPEOF_LPARAN_PSEUDO_TYPEOF_RPARAN:
			lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.TypeInstance;
			break;
		case RuleConstants.SIZEOF_EXPRESSION_SIZEOF_LPARAN_RPARAN:
			lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.IntInstance;
			break;
		// Prefix unary operators read their operand at index 1, after the operator token.
		case RuleConstants.UNARY_EXPRESSION_MINUS:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		case RuleConstants.UNARY_EXPRESSION_PLUS:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		// A bare name in expression position becomes a NameTypeExpression here, which is where
		// plain identifiers enter the tree.
		case RuleConstants.UNARY_EXPRESSION2:
			lhsSymbol.Data = GeneralNameToTypeExpression((CC::GeneralName) run.Stack[rule, 0].Data);
			break;
		// "&x" is wrapped in an AddressTypeExpression, not in an operator node.
		case RuleConstants.UNSAFE_UNARY_EXPRESSION_AMP:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::AddressTypeExpression(target);
				break;
			}
		case RuleConstants.UNARY_EXPRESSION_EXCLAM:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		case RuleConstants.UNARY_EXPRESSION_TILDE:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		case RuleConstants.PRE_DECREMENT_EXPRESSION_MINUSMINUS:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		case RuleConstants.PRE_INCREMENT_EXPRESSION_PLUSPLUS:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(target);
				break;
			}
		// The cast-type literal at index 0 is the result type; the operand being cast is not
		// examined.
		case RuleConstants.CAST_EXPRESSION:
			lhsSymbol.Data = new CC::ImmediateTypeExpression((CC::ITypeLiteral) run.Stack[rule, 0].Data, false);
			break;
		// Every binary arithmetic, shift, relational and bitwise case from here on builds a
		// two-operand OperatorTypeExpression from indices 0 and 2, and builds nothing if either
		// side is null.
		case RuleConstants.MULTIPLICATIVE_EXPRESSION_DIV:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.MULTIPLICATIVE_EXPRESSION_PERCENT:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.MULTIPLICATIVE_EXPRESSION_TIMES:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.ADDITIVE_EXPRESSION_MINUS:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.ADDITIVE_EXPRESSION_PLUS:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.SHIFT_EXPRESSION_GTGT:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.SHIFT_EXPRESSION_LTLT:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		// This rule passes through index 1 unchanged.
		case RuleConstants.RELATIONAL_EXPRESSION_TYPE:
			lhsSymbol.Data = run.Stack[rule, 1].Data;
			break;
		// "x as T" has the type of the literal at index 2.
		case RuleConstants.RELATIONAL_EXPRESSION_AS:
			lhsSymbol.Data = new CC::ImmediateTypeExpression((CC::ITypeLiteral) run.Stack[rule, 2].Data, false);
			break;
		case RuleConstants.RELATIONAL_EXPRESSION_GT:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.RELATIONAL_EXPRESSION_GTEQ:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		// "is", "&&" and "||" always give bool, whatever the operand types.
		case RuleConstants.RELATIONAL_EXPRESSION_IS:
		case RuleConstants.CONDITIONAL_AND_EXPRESSION_AMPAMP:
		case RuleConstants.CONDITIONAL_OR_EXPRESSION_PIPEPIPE:
			lhsSymbol.Data = CC::ImmediateTypeExpression.Instances.BoolInstance;
			break;
		case RuleConstants.RELATIONAL_EXPRESSION_LT:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.RELATIONAL_EXPRESSION_LTEQ:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.EQUALITY_EXPRESSION_EQEQ:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.EQUALITY_EXPRESSION_EXCLAMEQ:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.AND_EXPRESSION_AMP:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.EXCLUSIVE_OR_EXPRESSION_CARET:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.INCLUSIVE_OR_EXPRESSION_PIPE:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 0].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 2].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::OperatorTypeExpression(left, right);
				break;
			}
		// The condition at index 0 is ignored; only the two branches at 2 and 4 are kept. If
		// either branch is null, no node is built.
		case RuleConstants.CONDITIONAL_EXPRESSION_QUESTION_COLON:
			{
				CC::TypeExpression left = (CC::TypeExpression) run.Stack[rule, 2].Data;
				CC::TypeExpression right = (CC::TypeExpression) run.Stack[rule, 4].Data;
				if(left == null || right == null) break;
				lhsSymbol.Data = new CC::TernaryOperatorTypeExpression(left, right);
				break;
			}
		case RuleConstants.ASSIGNMENT:
			// An assignment takes the type of its left-hand side at index 0.
			lhsSymbol.Data = run.Stack[rule, 0].Data;
			break;
		// ambiguities
		case RuleConstants.EXPRESSION_EXT:
			// Publishes the Data already on the symbol as the parse result.
			result = (CC::TypeExpression) lhsSymbol.Data;
			break;
		// "base" on its own sets both the symbol and the result to TypeExpression.Base.
		case RuleConstants.EXPRESSION_EXT_BASE:
			lhsSymbol.Data = CC::TypeExpression.Base;
			result = CC::TypeExpression.Base;
			return;
		// The "alias::" form sets only result, from the identifier string at index 0;
		// lhsSymbol.Data is left untouched.
		case RuleConstants.CS2_EXPRESSION_EXT__IDENTIFIER_COLONCOLON:
			result = new CC::QualifiedAliasTypeExpression((string) run.Stack[rule, 0].Data);
			return;
		case RuleConstants.EXPRESSION_EXT2:
			// A primitive type at index 0 is wrapped the same way as in the second member-access
			// form and also becomes the result.
			lhsSymbol.Data = new CC::ImmediateTypeExpression((CC::ITypeLiteral) this.OnTypeReference((PrimitiveType) run.Stack[rule, 0].Data), true);
			result = (CC::TypeExpression) lhsSymbol.Data;
			break;
		case RuleConstants.EXPRESSION_EXT3:
			lhsSymbol.Data = CC::TypeExpression.Null;
			result = CC::TypeExpression.Null;
			break;
		// Expression lists are built like argument lists: a one-element List first, then COMMA
		// steps appending to it.
		case RuleConstants.EXPRESSION_LIST:
			{
				List<CC::TypeExpression> list = new List<CC::TypeExpression>();
				list.Add((CC::TypeExpression) run.Stack[rule, 0].Data);
				lhsSymbol.Data = list;
			}
			break;
		case RuleConstants.EXPRESSION_LIST_COMMA:
			{
				List<CC::TypeExpression> list = (List<CC::TypeExpression>) run.Stack[rule, 0].Data;
				if(list != null) list.Add((CC::TypeExpression) run.Stack[rule, 2].Data);
				lhsSymbol.Data = list;
			}
			break;
		// These reductions add nothing, and the symbol keeps whatever Data the base reduction or
		// the parser left on it.
		case RuleConstants.ARGUMENT_REF:
		case RuleConstants.ARGUMENT_OUT:
		case RuleConstants.EXPRESSION_LIST_COMMA_ERROR:
		case RuleConstants.EXPRESSION_LIST_ERROR:
		case RuleConstants.EXPRESSION_LIST_ERROR2:
		case RuleConstants.PRIMARY_EXPRESSION:
		case RuleConstants.PRIMARY_EXPRESSION2:
		case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN:
		case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN2:
		case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN3:
		case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN4:
		case RuleConstants.UNSAFE_CAST_TYPE1:
		case RuleConstants.UNSAFE_CAST_TYPE2:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION2:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION3:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION4:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION5:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION6:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION7:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION8:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION9:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION10:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION11:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION12:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION13:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION14:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION15:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION16:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION17:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION18:
		case RuleConstants.PRIMARY_NO_ARRAY_CREATION_EXPRESSION19:
		case RuleConstants.EXTERNAL_PRIMARY_EXPRESSION_EXTERNAL_PRIMARY_EXPR:
		case RuleConstants.PREDEFINED_TYPE:
		case RuleConstants.PARENTHESIZED_ARGUMENT_LIST_LPARAN_ERROR_RPARAN:
		case RuleConstants.BRACKETED_EXPRESSION_LIST_LBRACKET_ERROR_RBRACKET:
		case RuleConstants.UNARY_EXPRESSION3:
		case RuleConstants.UNARY_EXPRESSION4:
		case RuleConstants.UNARY_EXPRESSION5:
		case RuleConstants.UNARY_EXPRESSION6:
		case RuleConstants.PARENTHESIZED_EXPRESSION_ERROR_RPARAN:
		case RuleConstants.CAST_TEST_PARENTHESIS_LPARAN:
		case RuleConstants.MULTIPLICATIVE_EXPRESSION:
		case RuleConstants.ADDITIVE_EXPRESSION:
		case RuleConstants.SHIFT_EXPRESSION:
		case RuleConstants.RELATIONAL_EXPRESSION:
		case RuleConstants.CONDITIONAL_EXPR_AMBIGUITY:
		case RuleConstants.EQUALITY_EXPRESSION:
		case RuleConstants.AND_EXPRESSION:
		case RuleConstants.EXCLUSIVE_OR_EXPRESSION:
		case RuleConstants.INCLUSIVE_OR_EXPRESSION:
		case RuleConstants.CONDITIONAL_AND_EXPRESSION:
		case RuleConstants.CONDITIONAL_OR_EXPRESSION:
		case RuleConstants.NULL_COALESCING_EXPRESSION:
		case RuleConstants.NULL_COALESCING_EXPRESSION_QUESTIONQUESTION:
		case RuleConstants.CONDITIONAL_EXPRESSION:
			break;
		// "*p" is wrapped in a PointerIndirectionTypeExpression around p's type.
		case RuleConstants.UNSAFE_POINTER_INDIRECTION_EXPRESSION_TIMES:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 1].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::PointerIndirectionTypeExpression(target);
				break;
			}
		// "p->x" is treated as member access x on the indirection of p; the member name is at
		// index 3.
		case RuleConstants.UNSAFE_POINTER_MEMBER_ACCESS_MINUSGT_IDENTIFIER1:
			{
				CC::TypeExpression target = (CC::TypeExpression) run.Stack[rule, 0].Data;
				if(target == null) break;
				lhsSymbol.Data = new CC::MemberTypeExpression(new CC::PointerIndirectionTypeExpression(target),
					(CC::SimpleName) run.Stack[rule, 3].Data);
				break;
			}
		// Name-based variant of the above, with no null check.
		case RuleConstants.UNSAFE_POINTER_MEMBER_ACCESS_MINUSGT_IDENTIFIER2:
			lhsSymbol.Data = new CC::MemberTypeExpression(new CC::PointerIndirectionTypeExpression(
				GeneralNameToTypeExpression((CC::GeneralName) run.Stack[rule, 0].Data)),
				(CC::SimpleName) run.Stack[rule, 3].Data);
			break;
		}
	}

	/// <summary>
	/// Turns a NameTypeExpression into a name type literal. Anything else, including null, maps to
	/// the shared DefaultTypeLiteralError instance rather than null.
	/// </summary>
	protected override object OnTypeReference(object expression)
	{
		CC::NameTypeExpression nameExpr = expression as CC::NameTypeExpression;
		if(nameExpr == null) return CC::DefaultTypeLiteralError.Instance;
		return new CC::DefaultTypeLiteralName(nameExpr.Name);
	}
}
}
