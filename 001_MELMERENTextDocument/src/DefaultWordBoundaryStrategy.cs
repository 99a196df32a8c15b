using System;

using MELMEREN.SourceCode;
using MELMEREN.Parser;
using MELMEREN.CSharpParser;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Represents the default word boundary strategies used to navigate words.
  /// </summary>
  public sealed class DefaultWordBoundaryStrategy
  {
    /// <summary>
    /// Only the two static strategy instances are used, so the class itself is never instantiated.
    /// </summary>
    private DefaultWordBoundaryStrategy()
    {
    }

    /// <summary>
    /// The default way to find word boundaries.
    /// </summary>
    public static readonly IWordBoundaryStrategy DefaultWordFinder =
      new _DefaultWordFinder();

    /// <summary>
    /// Finds word boundaries using the C# language tokens.
    /// </summary>
    public static readonly IWordBoundaryStrategy CSharpWordFinder =
      new _CSharpWordFinder();

    /// <summary>
    /// Represents a character grouping strategy using the <see cref="char"/> value
    /// matching rules.
    /// </summary>
    private class _DefaultWordFinder :
      AbstractWordBoundaryStrategy
    {
      ///
      /// Defines character groupings, string sequences within same character groups
      /// are considered a single word.
      ///
      private enum CharGroup
      {
        /// <summary>
        /// Zero is the group assumed before the start of a line or past its end, so the first real
        /// character always differs from it and starts a word.
        /// </summary>
        None = 0,
        Whitespaces = 1,
        LettersAndDigits = 2,
        Other = 3
      }

      ///
      /// Converts a <c>char</c> into the char group using the matching rules implemented.
      ///
      private static CharGroup ToCharGroup(char c)
      {
        if(char.IsWhiteSpace(c))
          return CharGroup.Whitespaces;

        if(char.IsLetterOrDigit(c))
          return CharGroup.LettersAndDigits;
        
        return CharGroup.Other;
      }

      ///
      /// Parses a line using the <c>char</c> value matching rules.
      ///
      protected override int ParseLine(
        ITextLine line,
        int character,
        bool forward,
        WordBoundaryOptions options)
      {
        int lineLength;
        CharGroup lastGroup;
        CharGroup group;

        if(forward)
        {
          lineLength = line.Length;
          // At the start of the line there is no previous character, so lastGroup is None and the
          // first character's group always counts as a change.
          lastGroup = character <= 0 ? 0 : ToCharGroup(line[character - 1]);
          for(; character < lineLength; character++)
          {
            group = ToCharGroup(line[character]);
            if(group != lastGroup)
            {
              // ExcludeRelCoords makes the starting position itself ineligible as a boundary; only
              // the first iteration sees it, because the flag is cleared once per character below.
              if((options & WordBoundaryOptions.ExcludeRelCoords) == 0)
              {
                if(lastGroup == CharGroup.Whitespaces)
                {
                  if((options & WordBoundaryOptions.IgnoreWhitespaceBefore) == 0)
                    return character;
                }
                else if(group == CharGroup.Whitespaces)
                {
                  if((options & WordBoundaryOptions.IgnoreWhitespaceAfter) == 0)
                    return character;
                }
                else
                {
                  return character;
                }

                // IgnoreWhitespaceBefore only skips the first whitespace-to-word transition; after
                // that, later transitions are returned normally.
                options &= ~WordBoundaryOptions.IgnoreWhitespaceBefore;
              }

              lastGroup = group;
            }
            // The exclusion applies only to the starting character. For example, forward from 3 in
            // "ab cd" with the flag set returns 5, not 3.
            options &= ~WordBoundaryOptions.ExcludeRelCoords;
          }

          return lineLength;
        }

        // Going backward, the group at the caret seeds the comparison. At or past the end of the
        // line it is None, so the character before the caret always differs from it.
        CharGroup prevGroup = character >= line.Length ? 0 : ToCharGroup(line[character]);
        // The post-decrement means character indexes the character left of the current position. A
        // boundary found there is reported as character + 1, the position between the two
        // characters.
        while(character-- > 0)
        {
          CharGroup currentGroup = ToCharGroup(line[character]);
          if(currentGroup != prevGroup)
          {
            if((options & WordBoundaryOptions.ExcludeRelCoords) == 0)
            {
              if(prevGroup == CharGroup.Whitespaces)
              {
                if((options & WordBoundaryOptions.IgnoreWhitespaceAfter) == 0)
                  return character + 1;
              }
              else if(currentGroup == CharGroup.Whitespaces)
              {
                if((options & WordBoundaryOptions.IgnoreWhitespaceBefore) == 0)
                  return character + 1;
              }
              else
              {
                return character + 1;
              }

              // This mirrors the forward case: only the first whitespace transition is skipped
              // when walking left.
              options &= ~WordBoundaryOptions.IgnoreWhitespaceAfter;
            }
            prevGroup = currentGroup;
          }

          options &= ~WordBoundaryOptions.ExcludeRelCoords;
        }

        // If no transition is found, the boundary is the start of the line.
        return 0;
      }
    }

    /// <summary>
    /// Represents a character grouping strategy using C# parameters.
    /// </summary>
    private class _CSharpWordFinder :
      FiniteAutomatonWordFinder
    {
      ///
      /// Accesses the whitespace symbol in a safe way.
      ///
      private static Symbol _whitespaceSymbol;
      /// <summary>
      /// This lazy cache is not locked. Two threads may both fetch the symbol, which is harmless as
      /// long as GetCSharpSymbol returns equal symbols.
      /// </summary>
      private static Symbol WhitespaceSymbol
      {
        get
        {
          if(_whitespaceSymbol == null)
            _whitespaceSymbol = CSharpParser.CSharpParser.GetCSharpSymbol(
              SymbolConstants.WHITESPACE);
          return _whitespaceSymbol;
        }
      }

      ///
      /// Accesses the <c>RejectRegularStringLit</c> symbol in a safe way.
      ///
      private static Symbol _regularStringLiteralErrorSymbol;
      private static Symbol RegularStringLiteralErrorSymbol
      {
        get
        {
          if(_regularStringLiteralErrorSymbol == null)
            _regularStringLiteralErrorSymbol = CSharpParser.CSharpParser.GetCSharpSymbol(
              SymbolConstants.REGULAR_STRING_LITERAL_ERROR);
          return _regularStringLiteralErrorSymbol;
        }
      }

      ///
      /// Accesses the <c>RejectVerbatimStringLit</c> symbol in a safe way.
      ///
      private static Symbol _verbatimStringLiteralErrorSymbol;
      private static Symbol VerbatimStringLiteralErrorSymbol
      {
        get
        {
          if(_verbatimStringLiteralErrorSymbol == null)
            _verbatimStringLiteralErrorSymbol = CSharpParser.CSharpParser.GetCSharpSymbol(
              SymbolConstants.VERBATIM_STRING_LITERAL_ERROR);
          return _verbatimStringLiteralErrorSymbol;
        }
      }

      ///
      /// Accesses the <c>RejectCharacterLit</c> symbol in a safe way.
      ///
      private static Symbol _characterLiteralErrorSymbol;
      private static Symbol CharacterLiteralErrorSymbol
      {
        get
        {
          if(_characterLiteralErrorSymbol == null)
            _characterLiteralErrorSymbol = CSharpParser.CSharpParser.GetCSharpSymbol(
              SymbolConstants.CHARACTER_LITERAL_ERROR);
          return _characterLiteralErrorSymbol;
        }
      }

      ///
      /// Matches a whitespace symbol in terms of C# parsing.
      /// 
      protected override bool IsWhitespaceSymbol(Symbol symbol)
      {
        return WhitespaceSymbol.Equals(symbol);
      }

      ///
      /// Creates a new C# finite automaton for parsing the language.
      ///
      protected override IFiniteAutomaton CreateFiniteAutomaton()
      {
        return new CSharpFiniteAutomaton();
      }

      /// 
      /// If a critical parsing error is found it is essentially as though we hit some
      /// sort of whitespace boundary.
      /// 
      protected override bool IsResetSymbol(Symbol acceptSymbol)
      {
        // A null accept symbol means the automaton is in a non-accepting state, so the base rule
        // decides.
        if(acceptSymbol != null)
        {
          // An unterminated string or character literal would otherwise swallow the rest of the
          // line as one word. Treating it as a reset restarts tokenising at the current character.
          if(RegularStringLiteralErrorSymbol.Equals(acceptSymbol) ||
             VerbatimStringLiteralErrorSymbol.Equals(acceptSymbol) ||
             CharacterLiteralErrorSymbol.Equals(acceptSymbol))
          {
            return true;
          }
        }
        return base.IsResetSymbol(acceptSymbol);
      }
    }
  }
}
