using System;
using System.Collections;
using System.Diagnostics;
using System.Text;

using MELMEREN.Localization;
using MELMEREN.Parser;

namespace MELMEREN.CSharpParser
{
public class PreprocessorTokenizer : Tokenizer
{
	/// <summary>
	/// Cached once and compared by reference against every token in Get to detect the start of a
	/// directive.
	/// </summary>
	static Symbol ppSignSymbol = CSharpParser.GetCSharpSymbol(SymbolConstants.PP_SIGN);

	readonly Tokenizer sourceTokenizer;
	/// <summary>
	/// Once true, #define and #undef are reported as errors. Get sets it when it returns an
	/// Identifier, EOF or Error token; the constructor sets it from the start when defineEnabled is
	/// false.
	/// </summary>
	bool firstTokenPassed;
	/// <summary>
	/// While true, Get discards ordinary tokens, but it still returns whitespace and still
	/// processes directives so that a later #else or #endif can end the skipped region.
	/// </summary>
	bool ignoreInput;
	/// <summary>
	/// Created lazily, kept free of duplicates, and set back to null at EOF.
	/// </summary>
	ArrayList preprocessorSymbols;
	/// <summary>
	/// Created lazily on the first push; each entry is a boxed PreprocessorState.
	/// </summary>
	Stack preprocessorStack;

	public enum PreprocessorMessageType
	{
		Warning,
		Error
	}

	/// <summary>
	/// The low four bits hold the expected closing directive, and WithinDisabled marks a block
	/// opened inside skipped input. BranchTaken marks a conditional block in which a branch has
	/// already been taken.
	/// </summary>
	[Flags]
	enum PreprocessorState
	{
		/// <summary>
		/// A value of 0 is never pushed; LeavePreprocessorState uses it only as the answer to give
		/// when no block is open.
		/// </summary>
		ExpectedIfRegion			= 0,
		ExpectedIfRegionEndregion	= 1,
		ExpectedElifElseEndifRegion	= 2,
		ExpectedEndifRegion			= 3,
		ExpectedMask				= 0x0f,
		WithinDisabled				= 0x10,
		BranchTaken					= 0x20,
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to this method are compiled only in builds that
	/// define DEBUG.
	/// </summary>
	[Conditional("DEBUG")]
	public static void WriteDebug(string msg)
	{
	}

	/// <summary>
	/// Passes defineEnabled as true, so #define and #undef are accepted until the first identifier
	/// token.
	/// </summary>
	public PreprocessorTokenizer(Tokenizer sourceTokenizer) : this(sourceTokenizer, true)
	{
	}

	/// <summary>
	/// True while a new line has been seen since the last ordinary token. It starts true so that a
	/// directive may appear on the first line.
	/// </summary>
	bool ppValid = true;
	public PreprocessorTokenizer(Tokenizer sourceTokenizer, bool defineEnabled)
	{
		if (sourceTokenizer == null)
		{
			throw new ArgumentNullException("sourceTokenizer");
		}
		this.sourceTokenizer = sourceTokenizer;
		firstTokenPassed = !defineEnabled;
	}

	public override ParseLocation CurrentLocation
	{
		get { return sourceTokenizer.CurrentLocation; }
	}

	public override int CurrentPosition
	{
		get { return sourceTokenizer.CurrentPosition; }
	}

	/// <summary>
	/// Loops until it has a token worth returning. Whitespace is returned as is. After a '#',
	/// GetPPToken moves to the directive name, ParsePPDirective consumes the arguments, and SkipPP
	/// discards whatever remains, so the returned token is the newline-bearing whitespace or EOF
	/// that ends the directive line.
	/// </summary>
	public override ParseSymbol Get()
	{
		ParseSymbol symbol;
		while (true)
		{
			symbol = GetSourceToken();
			if (symbol.Symbol.Type == SymbolType.WhiteSpace)
			{
				// The |= keeps ppValid true once set. For "x #define", the token x clears it at
				// the end of Get, the following space holds no newline, so the '#' is reported.
				ppValid |= (CSharpNewLineCharacterFinder.Instance.FindNewLineCharacter((string)symbol.Data) >= 0);
				return symbol;
			}
			else if (symbol.Symbol == ppSignSymbol)
			{
				if (!ppValid)
				{
					// PP sign was not on New Line
					ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPDirectiveStart"), symbol);
				}
				else
				{
					GetPPToken(ref symbol);
					// The name token is kept because ParsePPDirective advances symbol, and the
					// error should point at the name.
					ParseSymbol old = symbol;
					if (!ParsePPDirective(ref symbol))
					{
						ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPDirectiveExpected"), old);
					}
				}
				// This runs even after an error, so the rest of a bad directive line is never
				// passed on as code.
				SkipPP(ref symbol);
				return symbol;
			}
			else if (!ignoreInput || symbol.Symbol.Type == SymbolType.EOF)
			{
				break;
			}
		}
		// An ordinary token is being returned, so a '#' later on this same line cannot start a
		// directive.
		ppValid = false;
		// Any token of Identifier type ends the window for #define, including keywords.
		// Punctuation does not end it.
		switch (symbol.Symbol.Type)
		{
			case SymbolType.Identifier:
			case SymbolType.EOF:
			case SymbolType.Error: firstTokenPassed = true; break;
		}
		if (symbol.Symbol.Type == SymbolType.EOF)
		{
			preprocessorSymbols = null;
			if (preprocessorStack != null && preprocessorStack.Count > 0)
			{
				// Only the innermost open block is popped and checked, so at most one message is
				// reported at EOF.
				if (LeavePreprocessorState(PreprocessorState.ExpectedElifElseEndifRegion) ||
					LeavePreprocessorState(PreprocessorState.ExpectedEndifRegion))
				{
					ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPEndifExpected"));
				}
				else if (LeavePreprocessorState(PreprocessorState.ExpectedIfRegionEndregion))
				{
					ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPEndregionExpected"));
				}
				else
				{
					ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPUnexpectedEndOfInput"));
				}
			}
		}
		return symbol;
	}

	/// <summary>
	/// Reached only for names that are neither true nor false and are not in the #define list; the
	/// default treats them as undefined.
	/// </summary>
	protected virtual void OnPreprocessorConditional(string conditionalSymbol, out bool defined)
	{
		defined = false;
	}

	protected virtual void OnPreprocessorMessage(string message, PreprocessorMessageType type)
	{
	}

	/// <summary>
	/// Unlike the message hook, this is called even inside a branch that is not taken.
	/// </summary>
	protected virtual void OnPreprocessorPragma(string pragmaText)
	{
	}

	/// <summary>
	/// The WithinDisabled tag records ignoreInput as it was before the block opened. Callers must
	/// push before they change ignoreInput, or the wrong state would be restored.
	/// </summary>
	void EnterPreprocessorState(PreprocessorState state)
	{
		if (preprocessorStack == null)
		{
			preprocessorStack = new Stack();
		}
		preprocessorStack.Push(ignoreInput ? (state | PreprocessorState.WithinDisabled) : state);
	}

	bool CurrentBranchTaken()
	{
		return preprocessorStack != null && preprocessorStack.Count > 0 &&
			(((PreprocessorState) preprocessorStack.Peek()) & PreprocessorState.BranchTaken) != 0;
	}

	/// <summary>
	/// Pops only when the low four bits of the top entry match state, and then restores ignoreInput
	/// from WithinDisabled. For example, a top entry of 0x13 passed ExpectedEndifRegion masks to 3,
	/// so it is popped and ignoreInput becomes true. With an empty stack, every closing directive
	/// fails.
	/// </summary>
	bool LeavePreprocessorState(PreprocessorState state)
	{
		if (preprocessorStack == null || preprocessorStack.Count == 0)
		{
			return state == PreprocessorState.ExpectedIfRegion;
		}

		PreprocessorState current = (PreprocessorState) preprocessorStack.Peek();
		if ((current & PreprocessorState.ExpectedMask) == state)
		{
			preprocessorStack.Pop();
			ignoreInput = ((current & PreprocessorState.WithinDisabled) != 0);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Expects symbol on the directive name, which may be an identifier or a keyword such as if or
	/// else. Returns false for unknown names so that Get reports them. The GetPPToken call at the
	/// top moves to the first argument before dispatch.
	/// </summary>
	bool ParsePPDirective(ref ParseSymbol symbol)
	{
		ParseSymbol pp = symbol;
		if (pp != null&& pp.Symbol.Type == SymbolType.Identifier &&
			(pp.Keyword || pp.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER)))
		{
			GetPPToken(ref symbol);

			switch ((string)pp.Data)
			{
				case "define": ParsePPDefineUndef(ref symbol, pp, true); break;
				case "undef": ParsePPDefineUndef(ref symbol, pp, false); break;
				case "if": 
				{
					bool result;
					ParsePPIf(ref symbol, out result);
					// If the outer input is active and the #if is false, 0x02 is pushed and
					// ignoreInput becomes true. The matching #endif pops that entry and restores
					// false.
					EnterPreprocessorState(PreprocessorState.ExpectedElifElseEndifRegion | (result ? PreprocessorState.BranchTaken : 0));
					ignoreInput = ignoreInput || !result;
					break;
				}
				case "elif":
				{
					// Read before Leave pops the block. For example, after a true #if, an #elif
					// pushes 0x22 and ignores its branch whatever its own condition gives, though
					// that condition is still parsed and may still call the hook.
					bool taken = CurrentBranchTaken();
					if (LeavePreprocessorState(PreprocessorState.ExpectedElifElseEndifRegion))
					{
						bool result;
						ParsePPElif(ref symbol, out result);
						EnterPreprocessorState(PreprocessorState.ExpectedElifElseEndifRegion | ((taken || result) ? PreprocessorState.BranchTaken : 0));
						ignoreInput = ignoreInput || taken || !result;
					}
					else
					{
						ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPUnexpectedDirective"), pp);
					}
					break;
				}
				case "else":
				{
					// Captured before Leave pops the block; the else branch runs only when no
					// earlier branch was taken.
					bool taken = CurrentBranchTaken();
					if (LeavePreprocessorState(PreprocessorState.ExpectedElifElseEndifRegion))
					{
						ParsePPElse(ref symbol);
						// From here only #endif can close the block, so a second #else or a later
						// #elif is reported as unexpected.
						EnterPreprocessorState(PreprocessorState.ExpectedEndifRegion);
						ignoreInput = ignoreInput || taken;
					}
					else
					{
						ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPUnexpectedDirective"), pp);
					}
					break;
				}
				case "endif":
				{
					// Accepts a block whether it is still in its #if/#elif part or already past
					// #else.
					if (LeavePreprocessorState(PreprocessorState.ExpectedElifElseEndifRegion) ||
						LeavePreprocessorState(PreprocessorState.ExpectedEndifRegion))
					{
						ParsePPEndif(ref symbol);
					}
					else
					{
						ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPUnexpectedDirective"), pp);
					}
					break;
				}
				// The arguments are left on the line, and SkipPP in Get discards them.
				case "line": ParsePPLine(ref symbol); break;
				case "error": ParsePPError(ref symbol); break;
				case "warning": ParsePPWarning(ref symbol); break;
				case "region": ParsePPRegion(ref symbol); break;
				case "endregion":
				{
					// Succeeds only if a #region is the innermost block, so regions and
					// conditionals must nest properly.
					if (LeavePreprocessorState(PreprocessorState.ExpectedIfRegionEndregion))
					{
						ParsePPEndregion(ref symbol);
					}
					else
					{
						ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPUnexpectedDirective"), pp);
					}
					break;
				}
				case "pragma": ParsePPPragma(ref symbol); break;
				default:
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The symbol name is parsed even inside an ignored branch, so the line is consumed, but the
	/// list changes only for active input. The end-of-line check runs only when a valid name was
	/// found.
	/// </summary>
	void ParsePPDefineUndef(ref ParseSymbol symbol, ParseSymbol directiveSymbol, bool define)
	{
		if (!firstTokenPassed)
		{
			string text = ParsePPConditionalSymbol(ref symbol);
			if (text != null)
			{
				if (!ignoreInput)
				{
					if (define)
					{
						if (preprocessorSymbols == null)
						{
							preprocessorSymbols = new ArrayList();
						}
						// Keeping the list free of duplicates lets a single ArrayList.Remove fully
						// undefine a name.
						if (!preprocessorSymbols.Contains(text))
						{
							preprocessorSymbols.Add(text);
						}
					}
					else if (preprocessorSymbols != null)
					{
						preprocessorSymbols.Remove(text);
					}
				}
				ParsePPNewLine(ref symbol);
			}
			else
			{
				ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPExpectedIdentifier"), symbol);
			}
		}
		else
		{
			ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPInvalidDefineUndef"), directiveSymbol);
		}
	}

	void ParsePPIf(ref ParseSymbol symbol, out bool result)
	{
		if (ParsePPExpression(ref symbol, out result))
		{
			ParsePPNewLine(ref symbol);
		}
	}

	void ParsePPElif(ref ParseSymbol symbol, out bool result)
	{
		if (ParsePPExpression(ref symbol, out result))
		{
			ParsePPNewLine(ref symbol);
		}
	}

	void ParsePPElse(ref ParseSymbol symbol)
	{
		ParsePPNewLine(ref symbol);
	}

	void ParsePPEndif(ref ParseSymbol symbol)
	{
		ParsePPNewLine(ref symbol);
	}

	void ParsePPLine(ref ParseSymbol symbol)
	{
	}

	/// <summary>
	/// The message is read even when ignored, so the line's tokens are consumed either way.
	/// </summary>
	void ParsePPError(ref ParseSymbol symbol)
	{
		string message = ParsePPMessage(ref symbol);
		if (!ignoreInput)
		{
			OnPreprocessorMessage(message, PreprocessorMessageType.Error);
		}
	}

	void ParsePPWarning(ref ParseSymbol symbol)
	{
		string message = ParsePPMessage(ref symbol);
		if (!ignoreInput)
		{
			OnPreprocessorMessage(message, PreprocessorMessageType.Warning);
		}
	}

	void ParsePPPragma(ref ParseSymbol symbol)
	{
		string text = ParsePPPragmaText(ref symbol);
		OnPreprocessorPragma(text);
	}

	string ParsePPPragmaText(ref ParseSymbol symbol)
	{
		return ParsePPMessage(ref symbol);
	}

	/// <summary>
	/// Pushed even inside ignored input, so the matching #endregion still finds it.
	/// </summary>
	void ParsePPRegion(ref ParseSymbol symbol)
	{
		ParsePPMessage(ref symbol);
		EnterPreprocessorState(PreprocessorState.ExpectedIfRegionEndregion);
	}

	void ParsePPEndregion(ref ParseSymbol symbol)
	{
		ParsePPMessage(ref symbol);
	}

	/// <summary>
	/// Precedence from lowest to highest is ||, &amp;&amp;, == and !=, unary !, then primary. A
	/// false return at any level stops the parse. Both operands are always parsed and evaluated,
	/// because their tokens must be consumed.
	/// </summary>
	bool ParsePPExpression(ref ParseSymbol symbol, out bool result)
	{
		return ParsePPOrExpression(ref symbol, out result);
	}

	bool ParsePPOrExpression(ref ParseSymbol symbol, out bool result)
	{
		if (!ParsePPAndExpression(ref symbol, out result))
		{
			return false;
		}
		while (symbol != null && symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.PIPEPIPE))
		{
			GetPPToken(ref symbol);
			bool other;
			if (!ParsePPAndExpression(ref symbol, out other))
			{
				return false;
			}
			result = result || other;
		}
		return true;
	}

	bool ParsePPAndExpression(ref ParseSymbol symbol, out bool result)
	{
		if (!ParsePPEqualityExpression(ref symbol, out result))
		{
			return false;
		}
		while (symbol != null && symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.AMPAMP))
		{
			GetPPToken(ref symbol);
			bool other;
			if (!ParsePPEqualityExpression(ref symbol, out other))
			{
				return false;
			}

			result = result && other;
		}
		return true;
	}

	bool ParsePPEqualityExpression(ref ParseSymbol symbol, out bool result)
	{
		if (!ParsePPUnaryExpression(ref symbol, out result))
		{
			return false;
		}
		while (symbol != null)
		{
			bool check;
			if (symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.EQEQ))
			{
				check = true;
			}
			else if (symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.EXCLAMEQ))
			{
				check = false;
			}
			else
			{
				break;
			}
			GetPPToken(ref symbol);

			bool other;
			if (!ParsePPUnaryExpression(ref symbol, out other))
			{
				return false;
			}
			// Worked example: for A == B with A true and B false, (true == false) == true gives
			// false. With != it is (false) == false, which gives true.
			result = ((result == other) == check);
		}
		return true;
	}

	bool ParsePPUnaryExpression(ref ParseSymbol symbol, out bool result)
	{
		if (symbol != null && symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.EXCLAM))
		{
			GetPPToken(ref symbol);
			// The recursion allows stacked negation, so !!A gives A.
			if (!ParsePPUnaryExpression(ref symbol, out result))
			{
				return false;
			}
			result = !result;
			return true;
		}
		return ParsePPPrimaryExpression(ref symbol, out result);
	}

	bool ParsePPPrimaryExpression(ref ParseSymbol symbol, out bool result)
	{
		if (symbol != null)
		{
			// Keywords are accepted here so that true and false, which tokenize as keywords, can
			// be matched by their text.
			if (symbol.Keyword || symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER))
			{
				string id = (string)symbol.Data;

				result = false;
				switch (id)
				{
					case "false": break;
					case "true": result = true; break;
					default:
					{
						if (preprocessorSymbols != null && preprocessorSymbols.Contains(id))
						{
							result = true;
						}
						else
						{
							OnPreprocessorConditional(id, out result);
						}
						break;
					}
				}
				GetPPToken(ref symbol);
				return true;
			}
			else if (symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.LPARAN))
			{
				GetPPToken(ref symbol);
				if (!ParsePPExpression(ref symbol, out result))
				{
					return false;
				}
				// A '(' with no matching ')' falls through to the error below.
				if (symbol != null && symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.RPARAN))
				{
					GetPPToken(ref symbol);
					return true;
				}
			}
		}
		ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPInvalidExpression"));
		// After a failure, result is true, so an #if whose expression is invalid is treated as
		// taken.
		result = true;
		return false;
	}

	/// <summary>
	/// Returns null, without advancing, for true, false or any token that is not a name. Otherwise
	/// it returns the name and moves past it.
	/// </summary>
	string ParsePPConditionalSymbol(ref ParseSymbol symbol)
	{
		if (symbol != null && symbol.Symbol.Type == SymbolType.Identifier &&
			(symbol.Keyword || symbol.Symbol == CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER)))
		{
			string symbolName = (string) symbol.Data;
			switch (symbolName)
			{
				case "true":
				case "false": break;
				default:
				{
					GetPPToken(ref symbol);
					return symbolName;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Only a line comment, whitespace or EOF may follow a directive. The rest of the line is then
	/// skipped either way.
	/// </summary>
	void ParsePPNewLine(ref ParseSymbol symbol)
	{
		ppValid = true;
		if (symbol != null)
		{
			if (symbol.Symbol.Type != SymbolType.LineComment && symbol.Symbol.Type != SymbolType.WhiteSpace &&
				symbol.Symbol.Type != SymbolType.EOF)
			{
				ReportPPError(LocalizationManager.GetString("MELMEREN.CSharpParser.CSharpParser.PPExpectedEOLOrLineComment"), symbol);
			}
			SkipPP(ref symbol);
		}
	}

	/// <summary>
	/// Moves to the next token on the same line, skipping whitespace that holds no newline. It
	/// returns true when it stops on such a token, and false when it stops on newline-bearing
	/// whitespace or EOF, leaving symbol there. Starting on "if" in "if A", it reads " ", then "A",
	/// and returns true.
	/// </summary>
	bool GetPPToken(ref ParseSymbol symbol)
	{
		bool result = false;
		while (true)
		{
			switch (symbol.Symbol.Type)
			{
				case SymbolType.WhiteSpace:
				{
					if (CSharpNewLineCharacterFinder.Instance.FindNewLineCharacter((string) symbol.Data) >= 0)
					{
						return false;
					}
					break;
				}
				case SymbolType.EOF:
				{
					return false;
				}
				default:
				{
					if (result)
					{
						return true;
					}
					break;
				}
			}
			symbol = GetSourceToken();
			result = true;
		}
	}

	/// <summary>
	/// Joins the raw text of the tokens from the current one to the end of the line, keeping inner
	/// whitespace and cutting the final whitespace at its newline. For "#warning careful now", it
	/// returns "careful now" and leaves symbol on the newline whitespace.
	/// </summary>
	string ParsePPMessage(ref ParseSymbol symbol)
	{
		if (symbol != null)
		{
			StringBuilder builder = new StringBuilder();
			string data = (string) symbol.Data;
			if (symbol.Symbol.Type == SymbolType.EOF ||
				(symbol.Symbol.Type == SymbolType.WhiteSpace && CSharpNewLineCharacterFinder.Instance.FindNewLineCharacter(data) >= 0))
			{
				return String.Empty;
			}
			while (true)
			{
				builder.Append(data);
				symbol = GetSourceToken();
				data = (string) symbol.Data;
				switch (symbol.Symbol.Type)
				{
					case SymbolType.EOF:
					{
						return builder.ToString();
					}
					case SymbolType.WhiteSpace:
					{
						int index = CSharpNewLineCharacterFinder.Instance.FindNewLineCharacter(data);
						if (index >= 0)
						{
							builder.Append(data, 0, index);
							return builder.ToString();
						}
						break;
					}
				}
			}
		}
		return String.Empty;
	}

	/// <summary>
	/// Consumes the rest of the directive line. It sets ppValid because the next token begins a new
	/// line.
	/// </summary>
	void SkipPP(ref ParseSymbol symbol)
	{
		ppValid = true;
		while (GetPPToken(ref symbol))
		{
		}
	}

	void ReportPPError(string errorText, ParseSymbol symbol)
	{
		if (symbol != null)
		{
			ReportPPError(errorText, symbol.Region, symbol.RegionStart, symbol.RegionEnd);
		}
		else
		{
			ReportPPError(errorText);
		}
	}

	/// <summary>
	/// Without a token, the error is placed as a zero-length region at the source tokenizer's
	/// current position.
	/// </summary>
	void ReportPPError(string errorText)
	{
		int position = CurrentPosition;
		ReportPPError(errorText, new ParseRegion(CurrentLocation), position, position);
	}

	void ReportPPError(string errorText, ParseRegion region, int regionStart, int regionEnd)
	{
	}

	/// <summary>
	/// All raw input is read here, so the source tokenizer is advanced from this one place only.
	/// </summary>
	ParseSymbol GetSourceToken()
	{
		return sourceTokenizer.Get();
	}
}
}
