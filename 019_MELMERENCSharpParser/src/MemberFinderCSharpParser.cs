/*
 * Works out, for the symbol where parsing reaches the stop point, what kind of completion context
 * the cursor is in. HandleState accepts only stop symbols and identifiers, backtracking on all
 * others. It records a result location, may take the identifier's text as the preselection, and
 * maps the parser's state mark to an ActivePoint value. For member-access states it also captures
 * the text before the cursor from the top of the parse stack. The ActivePoint property then
 * exposes the value set there.
 */
namespace MELMEREN.CSharpParser
{
    using System;
    using MELMEREN.Parser;
    using MELMEREN.CSharpLanguage;
    using MELMEREN.CSharpParser;

    /// <summary>
    /// Result holder for one search run, so read ActivePoint only after parsing has stopped.
    /// </summary>
    public class MemberFinderCSharpParser : CSharpActivePointFinder
    { private ActivePoint activePoint;

      public MemberFinderCSharpParser(
        ParseLocation stopLocation,
        Tokenizer input
      )
        : base(stopLocation,input) {}

      /// <summary>
      /// Stays at its default until HandleState maps a state mark.
      /// </summary>
      public override ActivePoint ActivePoint { get { return this.activePoint; } }

      protected override HandleStateAction HandleState(
        MELMEREN.Parser.Parser.ParseRun run,
        ParseSymbol symbol,
        bool  stateMarkAssigned,
        int   stateMark
      )
      { if (!
          (
            IsStopSymbol(symbol) ||
            symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER))
          )
         )
        { return HandleStateAction.Backtract; }

        // True when the stop point falls within the symbol, checked against both the region bounds
        // and the separate start and end values.
        bool symbolContainsStopPoint =
          StopPoint.CompareTo(symbol.Region.Start,symbol.RegionStart) >= 0 &&
          StopPoint.CompareTo(symbol.Region.End,symbol.RegionEnd) <= 0;

        if (symbolContainsStopPoint)
        { SetResult(symbol.Region.Start);
          SetResult(symbol.RegionStart);
          // Only an identifier's own text becomes the preselection, so a stop symbol inside the
          // stop point leaves it unchanged.
          if (symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.IDENTIFIER)))
          { SetPreSelection((string) symbol.Data); }
        }
        else
        { switch(StopPoint.Type)
          { case StopPointType.Location:
              SetResult(StopPoint.Location);
              break;
            case StopPointType.Position:
              SetResult(StopPoint.Position);
              break;
            // Any stop point type other than Location or Position is rejected with an exception.
            default:
              throw new InvalidOperationException();
          }
        }
        // The state mark only counts when assigned; when the stop point sits inside a string or
        // character literal, including their error forms, no active point is set.
        if (stateMarkAssigned)
        { if
          (
               !symbolContainsStopPoint ||
               ! (
                   symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.REGULAR_STRING_LITERAL)) ||
                   symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.REGULAR_STRING_LITERAL_ERROR)) ||
                   symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.VERBATIM_STRING_LITERAL)) ||
                   symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.VERBATIM_STRING_LITERAL_ERROR)) ||
                   symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.CHARACTER_LITERAL)) ||
                   symbol.Symbol.Equals(CSharpParser.GetCSharpSymbol(SymbolConstants.CHARACTER_LITERAL_ERROR))
                 )
          )
          { switch((State)stateMark)
            { case State.Simple_name_expression:
                SetPrecedingTextFromTop(run,2);
                // The member-access cases pass 2 so the preceding text is taken from the top two
                // stack entries.
                activePoint = ActivePoint.MemberAccessInstance;
                break;
              case State.Simple_identifier_namespace:
                activePoint = ActivePoint.SimpleNameNamespaceUsingDirectiveMode;
                break;
              case State.Simple_name_type:
              case State.Simple_identifier_type:
                activePoint = ActivePoint.SimpleNameType;
                break;
              case State.Simple_name_expression_general:
              case State.Simple_name_expression_nounsesafe:
              case State.Simple_identifier_general:
                activePoint = ActivePoint.SimpleNameGeneral;
                break;
              case State.Member_access_general:
                SetPrecedingTextFromTop(run,2);
                activePoint = ActivePoint.MemberAccessGeneral;
                break;
              case State.Member_access_pointer:
                SetPrecedingTextFromTop(run,2);
                activePoint = ActivePoint.MemberAccessPointer;
                break;
              case State.Member_access_namespace:
                SetPrecedingTextFromTop(run,2);
                activePoint = ActivePoint.MemberAccessNamespace;
                break;
              case State.Simple_static_identifier_type_using_directive:
                activePoint = ActivePoint.SimpleNameTypeUsingDirectiveMode;
                break;
              case State.Member_access_type:
                SetPrecedingTextFromTop(run,2);
                activePoint = ActivePoint.MemberAccessType;
                break;
              // Builds one region spanning the top two stack symbols, and passes c==2 to flag that
              // they make up the whole stack.
              case State.Member_access_general_sunsafe:
              { int c=run.Stack.Count;
                ParseSymbol start=run.Stack[c-2];
                ParseSymbol end  =run.Stack[c-1];

                SetPrecedingText
                (
                  new ParseRegion
                  ( start.Region.Start,
                    end.Region.End
                  ),
                  start.RegionStart,
                  end.RegionEnd,
                  c==2
                );
                activePoint = ActivePoint.MemberAccessGeneral;
                break;
              }
            }
          }
        }

        // For example, a stop point inside a string literal sets no active point, so the
        // preselection is cleared to empty.
        if (activePoint==ActivePoint.None)
        { SetPreSelection(String.Empty); }

        // Every accepted symbol ends the search.
        return HandleStateAction.Stop;
      }
    }
}
