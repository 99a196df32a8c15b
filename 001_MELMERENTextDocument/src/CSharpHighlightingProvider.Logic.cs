using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using MELMEREN.Parser;
using MELMEREN.Threading;
using MELMEREN.CSharpParser;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
  public partial class CSharpHighlightingProvider : ISynchronized
  {
    #region [Object Values]
    private readonly IReaderWriterLock syncLock;
    private readonly IFiniteAutomaton finiteAutomaton;
    #endregion

    #region [Hidden Base Instance Values]
    private ITextLine acquiredLine;
    private string acquiredLineContents;
    /// <summary>
    /// Offset and length of the part of the line not yet returned by Get; both advance after each
    /// word.
    /// </summary>
    private int offset;
    private int length;
    /// <summary>
    /// Span state at the current offset; Get updates it so the next call continues where the last
    /// ended.
    /// </summary>
    private IHighlightingOpenSpanValue enterOpenSpan;
    #endregion

    #region [PP Directive State Variables]
    /// <summary>
    /// Preprocessor directive progress for the acquired line; reset in Acquire.
    /// </summary>
    private PPState ppState;
    #endregion

    #region [Constructors]
    /// <summary>
    /// Initializes a new instance of the <see cref="CSharpHighlightingProvider"/> class.
    /// </summary>
    public CSharpHighlightingProvider() : this(new CSharpFiniteAutomaton())
    {

    }

    private CSharpHighlightingProvider(IFiniteAutomaton finiteAutomaton)
    {
      if (finiteAutomaton == null)
        throw new ArgumentNullException("finiteAutomaton");

      // Each provider has its own lock, so one instance serves one line at a time.
      this.syncLock = new ReaderWriterLock();
      this.finiteAutomaton = finiteAutomaton;
    }
    #endregion

    #region [ISynchronized Implementation]
    /// <summary>Gets the synchronization object of the host (this object is a host for itself). This property is read-only.</summary>
    public IReaderWriterLock SyncLock
    {
      get { Contract.Ensures(Contract.Result<IReaderWriterLock>() != null); return this.syncLock; }
    }
    #endregion

    #region [IHighlightingProvider Members]
    #region [Properties]
    /// <summary>Gets the initial open span. This property is read-only.</summary>
    /// <remarks>See <see cref="IHighlightingProvider.StartingOpenSpan"/> for more information.</remarks>
    public IHighlightingOpenSpanValue StartingOpenSpan
    {
      get { return OpenSpanValue.None; }
    }
    #endregion

    #region [Methods]

    /// <summary>
    /// Acquires the highlighting provider object for rendering line contents from specified position.
    /// </summary>
    /// <param name="line">Text line to be rendered.</param>
    /// <param name="startIndex">Index of the first character to be processed (inclusive).</param>
    /// <param name="length">Number of characters to be processed.</param>
    /// <param name="enterOpenSpan">Open span value at the start coordinates.</param>
    /// <remarks>See <see cref="IHighlightingProvider.Acquire"/> for more information.</remarks>
    public void Acquire(ITextLine line, int startIndex, int length, IHighlightingOpenSpanValue enterOpenSpan)
    {
      if (line == null)
        throw new ArgumentNullException("line");

      // Only this class's own span values are accepted, since Get compares them by reference.
      if (!(enterOpenSpan is OpenSpanValue))
      {
        if (enterOpenSpan != null)
          throw new ArgumentException("Invalid span object.", "enterOpenSpan");

        throw new ArgumentNullException("enterOpenSpan");
      }

      int lineLength = line.Length;
      if (startIndex < 0 || startIndex > lineLength)
        throw new ArgumentOutOfRangeException("startIndex");

      // startIndex + length must stay within the line; for a line of 10, startIndex 4 allows
      // length up to 6.
      if (length < 0 || startIndex + length > lineLength)
        throw new ArgumentOutOfRangeException("length");

      using (SyncLock.AcquireWriter())
      {
        // Release must be called before the next Acquire; nested acquisition throws.
        if (this.acquiredLine != null)
          throw new InvalidOperationException();

        this.acquiredLine = line;
        // Contents are copied once so Get reads a single string.
        this.acquiredLineContents = line.Contents;
        this.offset = startIndex;
        this.length = length;
        this.enterOpenSpan = enterOpenSpan;
        // A directive may only start on a line that begins outside any comment or verbatim string.
        this.ppState = (this.enterOpenSpan == OpenSpanValue.None) ? PPState.majorPrefixExpected : PPState.majorNone;
      }
    }

    /// <summary>
    /// Releases the highlighting provider after line rendering.
    /// </summary>
    /// <param name="line">Text line that has been rendered.</param>
    /// <remarks>See <see cref="IHighlightingProvider.Release"/> for more information.</remarks>
    public void Release(ITextLine line)
    {
      if (line == null)
        throw new ArgumentNullException("line");
      using (SyncLock.AcquireWriter())
      {
        // Release must name the same line that was acquired.
        if (this.acquiredLine != line)
          throw new InvalidOperationException();

        this.acquiredLine = null;
        this.acquiredLineContents = null;
      }
    } 

    /// <summary>
    /// Gets open span for the symbol currently being returned by <see cref="CSharpHighlightingProvider.Get"/> method.
    /// This property is read-only.
    /// </summary>
    /// <remarks>See <see cref="IHighlightingProvider.OpenSpan"/> for more information.</remarks>
    public IHighlightingOpenSpanValue OpenSpan
    {
      get
      {
        IHighlightingOpenSpanValue value;

        using (SyncLock.AcquireReader())
        {
          if (this.acquiredLine == null)
            throw new InvalidOperationException();

          value = this.enterOpenSpan;
        }

        return value;
      }
    }
    
    /// <summary>
    /// Returns a visual representation of the next symbol found in the specified line.
    /// </summary>
    /// <param name="wordOffset">Word offset.</param>
    /// <param name="wordLength">Word length.</param>
    /// <param name="wordConfiguration">Word configuration.</param>
    /// <param name="wordTextRenderer">Word renderer.</param>
    /// <returns><b>true</b> if a symbol was found and all return parameters has been set properly; <b>false</b> if no more tokens in the line.</returns>
    /// <remarks>See <see cref="IHighlightingProvider.Get"/> for more information.</remarks>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "It's necessary to maintain performance.")]
    public bool Get(out int wordOffset, out int wordLength, out TextColorConfiguration wordConfiguration, out MELMEREN.TextDocument.Editor.IDocumentTextRenderer wordTextRenderer)
    {
      using (SyncLock.AcquireWriter())
      {
        if (this.acquiredLine == null)
          throw new InvalidOperationException();

        wordTextRenderer = null;
        wordOffset = offset;
        // Zero remaining length means the line is fully consumed; Get returns false and changes no
        // state.
        if (length <= 0)
        {
          wordLength = 0;
          wordConfiguration = TextColorConfiguration.Default;
          return false;
        }

        IHighlightingOpenSpanValue open_span = this.enterOpenSpan;

        int scan_offs = offset, scan_len = length;
        // The automaton is reset for each word, since every match starts from a clean state.
        finiteAutomaton.Reset();

        // Continuing a verbatim string: feeding @" first lets the automaton match the rest as the
        // string body.
        if (open_span == OpenSpanValue.VerbatimString)
        {
          finiteAutomaton.Move('@');
          finiteAutomaton.Move('\"');
          open_span = OpenSpanValue.None;
        }

        Symbol symbol;
        int symbol_end, text_len;
        TextColorConfiguration directiveConfiguration = null;

        while (true)
        {
          symbol = null;
          symbol_end = scan_offs;
          text_len = scan_len;

          {
            int scan_offs_2 = scan_offs;
            // Longest match: keeps feeding characters and remembers the last accepting position,
            // so symbol_end and text_len describe the longest token found.
            for (int text_index_2 = scan_len; text_index_2-- > 0 && finiteAutomaton.Move(this.acquiredLineContents[scan_offs_2++]); )
            {
              if (finiteAutomaton.Accepting != null)
              {
                symbol = finiteAutomaton.Accepting;

                symbol_end = scan_offs_2;
                text_len = text_index_2;
              }
            }
          }

          // No token, or an empty one: take one character so scanning always advances.
          if (symbol == null || symbol_end == scan_offs)
          {
            symbol_end = scan_offs + 1;
            text_len = scan_len - 1;
          }

          if (open_span == OpenSpanValue.None)
          {
            // Only the major nibble decides the step; the minor one only picks the contents
            // colour.
            PPState majorState = this.ppState & PPState.MajorStateMask;

            if (majorState == PPState.majorPrefixExpected)
            {
              // Leading whitespace keeps the line eligible for a directive.
              if (!WhitespaceSymbol.Equals(symbol))
              {
                if (PPSignSymbol.Equals(symbol))
                {
                  this.ppState = PPState.majorDirectiveExpected;

                  // The # is folded into the same word as the directive name; when # ends the line
                  // it is returned alone.
                  if (text_len > 0)
                  {
                    scan_offs = symbol_end;
                    scan_len = text_len;
                    finiteAutomaton.Reset();
                    continue;
                  }
                }
                else
                {
                  this.ppState = PPState.majorNone;
                }
              }

              // After prefix handling the rest of this call is processed as ordinary code.
              majorState = PPState.majorNone;
            }

            switch (majorState)
            {
              case PPState.majorDirectiveExpected:
                if (WhitespaceSymbol.Equals(symbol))
                {
                  // Whitespace between # and the name is also absorbed into the directive word.
                  if (text_len > 0)
                  {
                    scan_offs = symbol_end;
                    scan_len = text_len;
                    finiteAutomaton.Reset();
                    continue;
                  }

                  symbol = null;
                }
                else if (IdentifierSymbol.Equals(symbol))
                {
                  switch (this.acquiredLineContents.Substring(scan_offs, symbol_end - scan_offs))
                  {
                    case "error":
                      // 1|2 gives major 3 (contents expected) together with the error minor bits.
                      this.ppState = PPState.majorPrefixExpected | PPState.majorDirectiveExpected | PPState.minorContentsError;
                      directiveConfiguration = ConfigurationPPDirError;
                      break;

                    case "warning":
                      this.ppState = PPState.majorPrefixExpected | PPState.majorDirectiveExpected | PPState.minorContentsWarning;
                      directiveConfiguration = ConfigurationPPDirWarning;
                      break;

                    default:
                      // Any other name, e.g. region or if, colours the rest of the line with the
                      // general directive colour.
                      this.ppState = PPState.majorContentsExpected;
                      directiveConfiguration = ConfigurationPPDirGeneral;
                      break;
                  }
                }
                else
                {
                  // Anything other than a name after # gets no symbol colour of its own.
                  symbol = null;
                }

                break;

              case PPState.majorContentsExpected:
                symbol = null;

                // Directive contents run to the end of the line as one word.
                symbol_end += text_len;
                text_len = 0;

                switch (this.ppState & PPState.MinorStateMask)
                {
                  case PPState.minorContentsError:
                    directiveConfiguration = ConfigurationPPDirError;
                    break;

                  case PPState.minorContentsWarning:
                    directiveConfiguration = ConfigurationPPDirWarning;
                    break;

                  case PPState.minorContentsGeneral:
                    directiveConfiguration = ConfigurationPPDirGeneral;
                    break;

                  default:
                    throw new InvalidOperationException();
                }

                break;

              case PPState.majorNone:
                // A line comment swallows the rest of the line.
                if (LineCommentSymbol.Equals(symbol))
                {
                  symbol_end += text_len;
                  text_len = 0;
                }
                else if (CommentBeginSymbol.Equals(symbol))
                {
                  // The block comment start does not end the word; the loop continues inside the
                  // comment.
                  open_span = OpenSpanValue.BlockComment;
                }
                else if (VerbatimStringErrorSymbol.Equals(symbol))
                {
                  open_span = OpenSpanValue.VerbatimString;
                }

                break;

              default:
                throw new InvalidOperationException();
            }

            // Unless a block comment just opened, the token found is the word to return.
            if (open_span != OpenSpanValue.BlockComment)
              break;
          }
          else if (open_span != OpenSpanValue.BlockComment)
          {
            throw new InvalidOperationException();
          }

          if (CommentEndSymbol.Equals(symbol))
          {
            open_span = OpenSpanValue.None;
            // Block comment text is reported as LineCommentSymbol to get the comment colour.
            symbol = LineCommentSymbol;
            break;
          }

          // Reaching the line end inside a block comment returns the rest as comment and leaves
          // the span open.
          if (scan_len-- <= 1)
          {
            symbol_end += text_len;
            text_len = 0;
            symbol = LineCommentSymbol;
            break;
          }

          // Step one character inside the comment and try again for a comment end.
          scan_offs++;
          finiteAutomaton.Reset();
        }

        wordLength = symbol_end - wordOffset;
        // A directive colour takes precedence over the symbol's own colour.
        wordConfiguration = directiveConfiguration ?? GetConfiguration(symbol, acquiredLineContents, wordOffset, wordLength);

        offset = symbol_end;
        length = text_len;

        // The span at the end of this word becomes the entry span of the next call.
        enterOpenSpan = open_span;

        return true;
      }
    }
    #endregion
    #endregion

    #region [Synchronized Helpers]
    /// <summary>Gets presentation configuration for specific open span, symbol, line contents and range.</summary>
    /// <param name="symbol">Symbol to get configuration for.</param>
    /// <param name="lineContents">Line contents.</param>
    /// <param name="index">Index of the first character in <paramref name="lineContents"/> string.</param>
    /// <param name="length">Number of characters to take from <paramref name="lineContents"/> string starting at index <paramref name="index"/>.</param>
    [Pure]
    private TextColorConfiguration GetConfiguration(Symbol symbol, string lineContents, int index, int length)
    {
      if (symbol != null)
      {
        // Literal, type and line comment symbols come from the table; a missing key gives null.
        TextColorConfiguration configuration = (TextColorConfiguration)CSharpHighlightingProvider.Configurations[symbol];
        if (configuration != null)
        {
          return configuration;
        }

        if (IdentifierSymbol.Equals(symbol))
        {
          // return if identifier is a true C# keyword
          if (!IsKeyword(lineContents.Substring(index, length)))
            return CSharpHighlightingProvider.ConfigurationIdentifier;

          return CSharpHighlightingProvider.ConfigurationKeyword;
        }
      }

      return TextColorConfiguration.Default;
    }

    /// <summary>Determines whether the specified text is a C# keyword.</summary>
    /// <param name="word">The text to check.</param>
    [Pure]
    private bool IsKeyword(string word)
    {
      // get, set and value are contextual words that the keyword table does not return, so they
      // are added here.
      return CSharpTokenizer.TranslateKeywordToSymbol(word)
        != null || word == "get" || word == "set" || word == "value";
    }
    #endregion
  }
}
