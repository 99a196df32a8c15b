using MELMEREN.SourceCode;
using MELMEREN.Parser;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Represents the framework for creating a boundary parser using finite automatons.
  /// </summary>
  public abstract class FiniteAutomatonWordFinder :
    AbstractWordBoundaryStrategy
  {
    /// <summary>
    /// Retrieves whether the <c>symbol</c> given qualifies as a whitespace in
    /// the language tested.
    /// </summary>
    protected abstract bool IsWhitespaceSymbol(Symbol symbol);

    /// <summary>
    /// Creates the finite automaton to use in the parser.
    /// </summary>
    protected abstract IFiniteAutomaton CreateFiniteAutomaton();

    /// <summary>
    /// This routine can be overridden to treat accept symbols returned by the parser
    /// as boundaries. By default this routine always returns false because all
    /// parser accept symbols are treated as words.
    /// </summary>
    protected virtual bool IsResetSymbol(Symbol acceptSymbol)
    {
      return false;
    }

    /// <summary>
    /// Parses a line using the functionality of a finite automaton.
    /// </summary>
    protected override int ParseLine(
      ITextLine line,
      int character,
      bool forward,
      WordBoundaryOptions options)
    {
      // A fresh automaton is created per call, so no tokeniser state leaks between lines or calls.
      IFiniteAutomaton parserFiniteAutomaton = CreateFiniteAutomaton();
      int lineLength = line.Length;
      int leftBoundry = 0;
      int lastBoundry = 0;
      bool lastWhitespace = false;

      // The line is always scanned from column 0, even when moving forward, because token
      // boundaries depend on all preceding text.
      for (int i = 0; i < lineLength; i++)
      {
        char c = line[i];
        bool acceptable = parserFiniteAutomaton.Move(c);
        // A token ends when the automaton can no longer move, or when it reaches a reset symbol.
        // The current character is then fed again as the first character of the next token.
        if (!acceptable || IsResetSymbol(parserFiniteAutomaton.Accepting))
        {
          parserFiniteAutomaton.Reset();
          // A character that cannot even start a token is skipped; the boundary state is left
          // unchanged.
          if (parserFiniteAutomaton.Move(c))
          {
            Symbol acceptingSymbol = parserFiniteAutomaton.Accepting;
            bool isWhitespaceSymbol = IsWhitespaceSymbol(acceptingSymbol);
            if (lastWhitespace)
            {
              if (isWhitespaceSymbol)
                continue;

              if (forward)
              {
                // With ExcludeRelCoords, a token starting exactly at the caret is not a boundary,
                // so forward movement always makes progress.
                if ((options & WordBoundaryOptions.ExcludeRelCoords) != 0 ?
                     i > character : i >= character)
                {
                  if((options & WordBoundaryOptions.IgnoreWhitespaceBefore) == 0)
                    return i;
                  options &= ~WordBoundaryOptions.IgnoreWhitespaceBefore;
                }
              }
              else
              {
                if((options & WordBoundaryOptions.ExcludeRelCoords) != 0 ?
                  i >= character : i > character)
                {
                  // Moving backward, the last boundary recorded before passing the caret is the
                  // answer.
                  return lastBoundry;
                }

                if((options & WordBoundaryOptions.IgnoreWhitespaceBefore) == 0)
                {
                  lastBoundry = leftBoundry = i;
                }
              }
            }
            else if (isWhitespaceSymbol)
            {
              if(forward)
              {
                if((options & WordBoundaryOptions.ExcludeRelCoords) != 0 ?
                  i > character : i >= character)
                {
                  if((options & WordBoundaryOptions.IgnoreWhitespaceAfter) == 0)
                    return i;
                  options &= ~WordBoundaryOptions.IgnoreWhitespaceBefore;
                }
              }
              else
              {
                // leftSeek chooses between landing after the whitespace (lastBoundry) and before
                // it (leftBoundry).
                bool leftSeek = (options & WordBoundaryOptions.IgnoreWhitespaceAfter) == 0;
                if((options & WordBoundaryOptions.ExcludeRelCoords) != 0 ?
                  i >= character : i > character)
                {
                  return leftSeek ? lastBoundry : leftBoundry;
                }
                
                if(!leftSeek)
                {
                  lastBoundry = leftBoundry;
                  leftBoundry = i;
                }
                else
                {
                  lastBoundry = i;
                }
              }
            }
            else if(forward)
            {
              if((options & WordBoundaryOptions.ExcludeRelCoords) != 0 ?
                i > character : i >= character)
              {
                return i;
              }
            }
            else
            {
              if((options & WordBoundaryOptions.ExcludeRelCoords) != 0 ?
                i >= character : i > character)
              {
                return lastBoundry;
              }
              lastBoundry = leftBoundry = i;
            }
            lastWhitespace = isWhitespaceSymbol;
          }
        }
      }

      // With no later token, forward returns the end of the line and backward returns the last
      // token start recorded, or 0.
      return forward ? lineLength : lastBoundry;
    }
  }
}
