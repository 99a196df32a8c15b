/*
 * Works out which bracketed argument list encloses a stop location, what kind of call it is and
 * which argument is current. In the Finding phase, HandleState walks the parse stack down to the
 * nearest call-marked state, classifies the opener and records preceding text, the result position
 * and the argument index. It then switches to EndTracing and lets parsing run on. The nested
 * parser stores argument counts in list symbols' Data while finding, and during tracing uses
 * commas, closing brackets or the popping of the opener to fix the argument and call ends. Both
 * halves share the phase and location fields of the outer instance.
 */
using MELMEREN.Parser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.CSharpParser
{
  public class CallFinderCSharpParser : CSharpActivePointFinder
  {
    /// <summary>
    /// Finding until the enclosing call is found, EndTracing while its ends are sought, Done once
    /// both ends are known; the phase field starts at Finding, the first member.
    /// </summary>
    private enum InternalPhase
    {
      Finding,
      EndTracing,
      Done
    }

    /// <summary>
    /// Parser that writes results back into its finder's fields. Each of the two flags lets its end
    /// be set only once per instance, and LeftParenthesisIndex is the stack position of the opener,
    /// set by HandleState.
    /// </summary>
    private class PrivateCSharpParser : CSharpParser
    {
      private readonly CallFinderCSharpParser finder;
      private bool argEndFound;
      private bool callEndFound;
      private int leftParenthesisIndex = -1;

      public PrivateCSharpParser(CallFinderCSharpParser finder)
      {
        if (finder == null)
          throw new ArgumentNullException(nameof(finder));
        this.finder = finder;
      }

      public int LeftParenthesisIndex
      {
        get
        {
          return this.leftParenthesisIndex;
        }
        set
        {
          this.leftParenthesisIndex = value;
        }
      }

      /// <summary>
      /// Once a pop would leave fewer entries than LeftParenthesisIndex, the list has closed
      /// without a closing rule being seen. Any end not yet found takes the current input location,
      /// and tracing stops. The base handling runs afterwards in every case.
      /// </summary>
      protected internal override void OnStackPop(Parser.Parser.ParseRun run, int count)
      {
        if (this.finder.phase == CallFinderCSharpParser.InternalPhase.EndTracing && run.Stack.Count - count < this.leftParenthesisIndex)
        {
          if (!this.argEndFound)
          {
            this.finder.currentParameterEnd = run.CurrentInputLocation;
            this.argEndFound = true;
          }
          if (!this.callEndFound)
          {
            this.finder.resultLocationEnd = run.CurrentInputLocation;
            this.callEndFound = true;
          }
          this.finder.phase = CallFinderCSharpParser.InternalPhase.Done;
        }
        base.OnStackPop(run, count);
      }

      private void TraceArgumentEnd(Parser.Parser.ParseRun run, Rule rule)
      {
        this.TraceArgumentEnd(run, rule, 1);
      }

      /// <summary>
      /// Takes the start of the rule's symbol at symbolIndex as the argument end only if it is not
      /// before the current parameter end. This skips separators that lie ahead of the argument
      /// being typed. Only the first accepted position counts.
      /// </summary>
      private void TraceArgumentEnd(Parser.Parser.ParseRun run, Rule rule, int symbolIndex)
      {
        if (this.argEndFound)
          return;
        ParseLocation start = run.Stack[rule, symbolIndex].Region.Start;
        if (start >= this.finder.currentParameterEnd)
        {
          this.finder.currentParameterEnd = start;
          this.argEndFound = true;
        }
      }

      /// <summary>
      /// The base reduction runs first, so lhsSymbol is in place before its Data is set.
      /// </summary>
      protected override void ReduceAction(Parser.Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
      {
        base.ReduceAction(run, rule, lhsSymbol);
        switch (this.finder.phase)
        {
          case CallFinderCSharpParser.InternalPhase.Finding:
            // While finding, list symbols carry their element count in Data. A single item gives
            // 1, each comma form adds one to the count of the list at position 0, pass-through
            // forms copy it, and the empty optional list gives 0. After 'f(a, b, ' the list on the
            // stack holds 2, the zero-based index of the third argument.
            switch ((RuleConstants)rule.RuleIndex)
            {
              case RuleConstants.ARGUMENT_LIST:
              case RuleConstants.EXPRESSION_LIST:
                lhsSymbol.Data = 1;
                break;
              case RuleConstants.ARGUMENT_LIST_COMMA:
              case RuleConstants.ARGUMENT_LIST_COMMA_ERROR:
              case RuleConstants.ARGUMENT_LIST_ERROR:
              case RuleConstants.EXPRESSION_LIST_COMMA:
              case RuleConstants.EXPRESSION_LIST_COMMA_ERROR:
              case RuleConstants.EXPRESSION_LIST_ERROR:
                lhsSymbol.Data = (int) run.Stack[rule, 0].Data + 1;
                break;
              case RuleConstants.ARGUMENT_LIST_OPT:
              case RuleConstants.ARGUMENT_LIST_ERROR2:
              case RuleConstants.EXPRESSION_LIST_ERROR2:
                lhsSymbol.Data = run.Stack[rule, 0].Data;
                break;
              case RuleConstants.ARGUMENT_LIST_OPT2:
                lhsSymbol.Data = 0;
                break;
            }
            break;
          case CallFinderCSharpParser.InternalPhase.EndTracing:
            // While tracing, a comma rule marks the argument end at its symbol 1. A closing rule
            // marks the call end at the start of its symbol 2 and also tries the argument end
            // there.
            switch ((RuleConstants) rule.RuleIndex)
            {
              case RuleConstants.ARGUMENT_LIST_COMMA:
              case RuleConstants.ARGUMENT_LIST_COMMA_ERROR:
              case RuleConstants.ARGUMENT_LIST_ERROR:
              case RuleConstants.EXPRESSION_LIST_COMMA:
              case RuleConstants.EXPRESSION_LIST_COMMA_ERROR:
              case RuleConstants.EXPRESSION_LIST_ERROR:
                this.TraceArgumentEnd(run, rule);
                break;
              case RuleConstants.PARENTHESIZED_EXPRESSION_RPARAN:
              case RuleConstants.PARENTHESIZED_EXPRESSION_ERROR_RPARAN:
              case RuleConstants.PARENTHESIZED_ARGUMENT_LIST_LPARAN_RPARAN:
              case RuleConstants.PARENTHESIZED_ARGUMENT_LIST_LPARAN_ERROR_RPARAN:
              case RuleConstants.BRACKETED_EXPRESSION_LIST_LBRACKET_RBRACKET:
              case RuleConstants.BRACKETED_EXPRESSION_LIST_LBRACKET_ERROR_RBRACKET:
                if (!this.callEndFound)
                {
                  ParseSymbol stackSymbol = run.Stack[rule, 2];
                  this.finder.resultLocationEnd = stackSymbol.Region.Start;
                  this.callEndFound = true;
                }
                this.TraceArgumentEnd(run, rule, 2);
                break;
            }
            // The phase moves to Done only when both ends are known; otherwise OnStackPop can
            // still finish it.
            if (this.argEndFound && this.callEndFound)
              this.finder.phase = CallFinderCSharpParser.InternalPhase.Done;
            break;
        }
      }
    }

    /// <summary>
    /// Kind of call found; it keeps its default value when no call-marked state is reached.
    /// </summary>
    private ActivePoint activePoint;
    private CallFinderCSharpParser.InternalPhase phase;
    /// <summary>
    /// HandleState treats marks 4 and 10 alike and handles mark 11 in its own branch.
    /// </summary>
    private static bool IsCallStateMark(int stateMark)
    {
      switch (stateMark)
      {
        case 4:
        case 10:
        case 11:
          return true;
        default:
          return false;
      }
    }

    #region CurrentParameter and ResultEnd
    /// <summary>
    /// -1 means no enclosing call was found; otherwise this holds the zero-based index of the
    /// argument at the stop location. The three locations stay at Zero until HandleState sets them.
    /// </summary>
    private int parameterIndex = -1;
    private ParseLocation resultLocationEnd = ParseLocation.Zero;
    private ParseLocation currentParameterStart = ParseLocation.Zero;
    private ParseLocation currentParameterEnd = ParseLocation.Zero;

    #endregion CurrentParameter and ResultEnd

    public CallFinderCSharpParser(ParseLocation stopLocation, Tokenizer input)
      : base(stopLocation, input)
    {
    }

    public override ActivePoint ActivePoint
    {
      get
      {
        return this.activePoint;
      }
    }

    public int ParameterIndex
    {
      get
      {
        return this.parameterIndex;
      }
    }

    public ParseLocation ResultLocationEnd
    {
      get
      {
        return this.resultLocationEnd;
      }
    }

    public ParseLocation CurrentParameterStart
    {
      get
      {
        return this.currentParameterStart;
      }
    }

    public ParseLocation CurrentParameterEnd
    {
      get
      {
        return this.currentParameterEnd;
      }
    }

    protected override Parser.Parser CreateParserInstance()
    {
      return new CallFinderCSharpParser.PrivateCSharpParser(this);
    }

    protected override StateFinder.HandleStateAction HandleState(Parser.Parser.ParseRun run, ParseSymbol symbol, bool stateMarkAssigned, int stateMark)
    {
      switch (phase)
      {
        case InternalPhase.Finding:
          // Any identifier, not only the stop symbol, starts the search, and the results are reset
          // before each attempt.
          if (!this.IsStopSymbol(symbol) && !symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER)))
            return StateFinder.HandleStateAction.Continue;
          // Without an assigned mark the top state does not count as a call, so the walk starts
          // one entry down.
          if (!stateMarkAssigned)
            stateMark = -1;
          this.SetResult(symbol.Region.Start);
          this.SetResult(symbol.RegionStart);
          this.parameterIndex = -1;
          this.SetPreSelection(string.Empty);
          int index = run.Stack.Count - 1;
          // Walks down from the top entry until a state carries a call mark. The walk stops at
          // index 0; if no mark is found, control falls through to EndOnTop.
          while (index > 0 && !IsCallStateMark(stateMark))
          {
            --index;
            if (!run.Parser.Grammar.GetLRStateMark(run.Stack[index].State, out stateMark))
              stateMark = -1;
          }
          if (IsCallStateMark(stateMark))
          {
            if (index <= 0)
              throw new InvalidOperationException();
            ((PrivateCSharpParser) run.Parser).LeftParenthesisIndex = index;
            ParseSymbol stackSymbol = run.Stack[index];
            Symbol symbol1 = stackSymbol.Symbol;
            // The opener decides the kind. '(' is a method call unless the entry two below is new
            // or an attribute name, which makes it a constructor; '[' is an indexer and '<' a
            // generic argument list. Any other opener throws.
            if (symbol1.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.LPARAN)))
            {
              this.activePoint = ActivePoint.ParameterListMethod;
              if (index >= 2)
              {
                Symbol symbol2 = run.Stack[index - 2].Symbol;
                if (symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.NEW)) || symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.ATTRIBUTE_NAME)))
                  this.activePoint = ActivePoint.ParameterListConstructor;
              }
            }
            else if (symbol1.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.LBRACKET)))
              this.activePoint = ActivePoint.ParameterListIndexer;
            else if (symbol1.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.LT)))
              this.activePoint = ActivePoint.ParameterListGenerics;
            else
              throw new InvalidOperationException();
            switch (stateMark)
            {
              // For these marks the text below the opener becomes the preceding text, and the
              // result moves to just after the opener. The argument index defaults to 0 and is
              // replaced by a following list's stored count; a comma after that list moves the
              // parameter start past the comma.
              case 4:
              case 10:
                this.SetPrecedingTextFromBottom(run, index - 1);
                this.SetResult(stackSymbol.Region.End);
                this.SetResult(stackSymbol.RegionEnd);
                this.parameterIndex = 0;
                this.currentParameterStart = stackSymbol.Region.End;
                if (++index < run.Stack.Count)
                {
                  stackSymbol = run.Stack[index];
                  Symbol symbol2 = stackSymbol.Symbol;
                  if (symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.ARGUMENT_LIST)) || symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.EXPRESSION_LIST)))
                  {
                    object data = stackSymbol.Data;
                    this.parameterIndex = (int) data;
                    if (++index < run.Stack.Count)
                    {
                      stackSymbol = run.Stack[index];
                      if (stackSymbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.COMMA)))
                        this.currentParameterStart = stackSymbol.Region.End;
                    }
                  }
                }
                break;
              case 11:
                // The symbol below '<' is the name, and its Data becomes the pre-selection. A '.'
                // or '->' before the name makes everything below it the preceding text. '::' makes
                // the qualifier plus the '::' the preceding text, with the last flag true when the
                // qualifier is the bottom stack entry.
                this.SetPreSelection((string)run.Stack[index - 1].Data);
                if (index >= 2)
                {
                  ParseSymbol topSymbol = run.Stack[index - 2];
                  Symbol symbol2 = topSymbol.Symbol;
                  if (symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.DOT)) || symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.MINUSGT)))
                    this.SetPrecedingTextFromBottom(run, index - 3);
                  else if (symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.COLONCOLON)))
                  {
                    ParseSymbol stackSymbol2 = run.Stack[index - 3];
                    this.SetPrecedingText(new ParseRegion(stackSymbol2.Region.Start, topSymbol.Region.End), stackSymbol2.RegionStart, topSymbol.RegionEnd, index == 3);
                  }
                  else if (symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.MEMBER_NAME_IDENTIFIER_CONT)))
                    throw new InvalidOperationException();
                }
                this.SetResult(stackSymbol.Region.End);
                this.SetResult(stackSymbol.RegionEnd);
                this.parameterIndex = 0;
                this.currentParameterStart = stackSymbol.Region.End;
                if (++index < run.Stack.Count)
                {
                  stackSymbol = run.Stack[index];
                  Symbol symbol2 = stackSymbol.Symbol;
                  if (symbol2.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE_ARGUMENTS)))
                  {
                    // The index is the size of the collection in TYPE_ARGUMENTS' Data, so one type
                    // argument followed by a comma gives index 1.
                    this.parameterIndex = ((ICollection) stackSymbol.Data).Count;
                    if (++index < run.Stack.Count)
                    {
                      stackSymbol = run.Stack[index];
                      if (stackSymbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.COMMA)))
                        this.currentParameterStart = stackSymbol.Region.End;
                    }
                  }
                }
                break;
              default:
                throw new InvalidOperationException();
            }
            // Both ends start at known positions, so TraceArgumentEnd only accepts later ones.
            // Switching to EndTracing and returning Continue lets the parse run past the stop
            // point until the nested parser finds the closing positions.
            this.currentParameterEnd = this.currentParameterStart;
            this.resultLocationEnd = this.ResultLocation;
            this.phase = InternalPhase.EndTracing;
            return StateFinder.HandleStateAction.Continue;
          }
          break;
        // While tracing, every state is passed on. Once the phase is Done, the switch falls out
        // and EndOnTop ends the run.
        case InternalPhase.EndTracing:
          return StateFinder.HandleStateAction.Continue;
      }
      return StateFinder.HandleStateAction.EndOnTop;
    }
  }
}
