using System;
using System.Text;

namespace MELMEREN.Windows.Forms
{
  /// <summary>
  /// Provides word, whitespace, newline and markup tag parsing
  /// functionality.
  /// </summary>
  /// <seealso cref="MarkupStringWrapper"/>
  /// <seealso cref="MarkupStringPainter"/>
  public abstract class MarkupStringParser
  {
    #region Inner Types

    #region Class  Instance

    /// <summary>
    /// Parser instance. Stores information about current parsing status.
    /// </summary>
    protected class Instance
    {
      public readonly String Text;

      /// <summary>
      /// Advanced by Parse as it consumes text, so it always points at the next unread character.
      /// </summary>
      internal int textCursor;

      public Instance(String text)
        : this(text, 0)
      {
      }

      public Instance(String text, int initialTextCursor)
      {
        if (text == null)
          throw new ArgumentNullException("text");

        // Equal to Text.Length is allowed and means nothing is left to parse; a negative value is
        // not checked here.
        if (initialTextCursor > text.Length)
          throw new ArgumentOutOfRangeException("initialTextCursor");

        this.Text = text;
        this.textCursor = initialTextCursor;
      }

      public int TextCursor
      {
        get
        {
          return this.textCursor;
        }
      }
    }

    #endregion

    #endregion

    #region Fields

    private bool enableMarkers = true;

    #endregion

    #region Properties

    /// <summary>
    /// Enables or disables the recognition of \markup markers.
    /// </summary>
    public bool EnableMarkers
    {
      get
      {
        return this.enableMarkers;
      }
      set
      {
        this.enableMarkers = value;
      }
    }

    #endregion

    #region Methods

    #region static

    /// <summary>
    /// Returns whether the specified character is whitespace.
    /// New lines are handled separately, so this method
    /// will return false when checking a new line.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private static bool IsWhitespaceChar(
      string text, int index)
    {
      return IsWhitespaceChar(text[index]);
    }
    /// <summary>
    /// Returns whether the specified character is whitespace.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    private static bool IsWhitespaceChar(char c)
    {
      // CR and LF are excluded so that Parse can report them as line separators rather than
      // folding them into a whitespace run.
      return (c != '\r' && c != '\n' && Char.IsWhiteSpace(c));
    }

    /// <summary>
    /// Returns whether the specified character is part of a word.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private static bool IsWordChar(
      string text, int index)
    {
      return IsWordChar(text[index]);
    }
    /// <summary>
    /// Returns whether the specified character is part of a word.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    private static bool IsWordChar(char c)
    {
      // A backslash never counts as a word character, though Parse itself only looks at the
      // backslash through the marker branch.
      return (c != '\\' && !Char.IsWhiteSpace(c));
    }

    /// <summary>
    /// Helper method. Removes all markup markers from the supplied string.
    /// </summary>
    /// <param name="value">Value to remove makup markers from.</param>
    public static string RemoveMarkers(string value)
    {
      // Strips each \mark\ while keeping escaped "\\" pairs as written; for example
      // "a\\b\color:Red\c" gives "a\\bc".
      if (value == null)
        throw new ArgumentNullException("value");

      StringBuilder s = new StringBuilder();
      int scanIndex = 0;

      do
      {
        int backSlashIndex = -1;

        // Copies runs that end in an escaped "\\" pair unchanged and stops at the first lone
        // backslash, which opens a marker.
        while (true)
        {
          backSlashIndex = value.IndexOf(@"\", scanIndex);
          if (backSlashIndex == -1)
            break;

          if (backSlashIndex + 1 >= value.Length ||
            backSlashIndex + 1 >= value.Length ||
            value[backSlashIndex + 1] != '\\')
          {
            break;
          }

          s.Append(value.Substring(scanIndex, backSlashIndex + 2 - scanIndex));
          scanIndex = backSlashIndex + 2;
        }

        // No lone backslash remains, so the rest of the text is appended after the loop.
        if (backSlashIndex <= -1)
          break;

        if (backSlashIndex - scanIndex != 0)
            s.Append(value.Substring(scanIndex, backSlashIndex - scanIndex));

        // An unterminated marker drops everything after its opening backslash, whereas Parse
        // throws in that case.
        int closingBackSlashIndex = value.IndexOf('\\', backSlashIndex + 1);
        if (closingBackSlashIndex != -1)
          scanIndex = closingBackSlashIndex + 1;
        else
          scanIndex = value.Length;

      } while (scanIndex < value.Length);

      if (scanIndex < value.Length)
        s.Append(value.Substring(scanIndex));

      return s.ToString();
    }

    #endregion

    #region Virtual methods

    /// <summary>
    /// Called when a markup tag is encountered.
    /// </summary>
    protected virtual void OnMark(Instance instance,
      string mark, string args)
    {
    }

    /// <summary>
    /// Called when a word is encountered.
    /// </summary>
    protected virtual void OnWord(Instance instance,
      string word)
    {
    }

    /// <summary>
    /// Called when a whitespace area is encountered.
    /// </summary>
    protected virtual void OnWhitespace(Instance instance,
      string whitespace)
    {
    }

    /// <summary>
    /// Called when a line separator is encountered.
    /// </summary>
    protected virtual void OnLineSeparator(Instance instance,
      string lineSeparator)
    {
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Walks the text once, reporting words, whitespace runs, line separators and \name:args\
    /// markers in order through the On* callbacks. A word is held back until a marker, newline or
    /// whitespace ends it, so the callbacks see text in its original order.
    /// </summary>
    protected virtual void Parse(Instance instance)
    {
      int wordStartIndex = instance.textCursor;

      while (instance.textCursor < instance.Text.Length)
      {
        int currentIndex = instance.textCursor;
        char c = instance.Text[currentIndex];

        #region Markup marker

        // With markers disabled a backslash falls through to the word branch and is kept inside
        // the word.
        if (c == '\\' && this.enableMarkers)
        {
          // handle markup marker
          int markupIndex = instance.textCursor + 1;
          instance.textCursor = instance.Text.IndexOf('\\', markupIndex);

          // check whether markup marker was terminated correctly
          if (instance.textCursor < 0)
          {
            // The parameter name reported is "markupText", not the name of any parameter of this
            // method.
            throw new ArgumentException(
              String.Concat("RenderMarkupText has encountered unterminated mark. Value = '",
              instance.Text, "'"), "markupText");
          }

          // extract markup string
          int markupLength = instance.textCursor - markupIndex;
          instance.textCursor++;

          // An empty marker "\\" is an escaped backslash; skipping here without resetting
          // wordStartIndex keeps it inside the current word, where Replace turns it into one
          // backslash.
          if (markupLength == 0)
            continue;

          // The pending word is reported before the marker so that the marker's effect, such as a
          // colour change, applies only to later text.
          if (wordStartIndex < currentIndex)
            this.OnWord(
              instance, instance.Text.Substring(wordStartIndex,
              currentIndex - wordStartIndex).Replace(@"\\", @"\"));

          // extract markup arguments & call mark callback
          int markSeparatorIndex =
            instance.Text.IndexOf(':', markupIndex, markupLength);

          string markupName, markupArgs;

          if (markSeparatorIndex < 0)
          {
            // no arguments
            markupName = instance.Text.Substring(
              markupIndex, markupLength);

            markupArgs = String.Empty;
          }
          else
          {
            int nameLength = markSeparatorIndex - markupIndex;
            markupName = instance.Text.Substring(
              markupIndex, nameLength);

            markupArgs = instance.Text.Substring(
              markSeparatorIndex + 1, markupLength - nameLength - 1);
          }

          this.OnMark(instance, markupName, markupArgs);
        }

        #endregion

        #region Newline

        else if (c == '\r' || c == '\n')
        {
          // handle new lines
          if (wordStartIndex < currentIndex)
            this.OnWord(instance,
              instance.Text.Substring(wordStartIndex, currentIndex -
              wordStartIndex).Replace(@"\\", @"\"));

          int newLineStartIndex = instance.textCursor;

          instance.textCursor++;

          // handle DOS style CR/LF new lines
          if (c == '\r' && instance.textCursor < instance.Text.Length &&
            instance.Text[instance.textCursor] == '\n')
          {
            instance.textCursor++;
          }

          this.OnLineSeparator(instance, instance.Text.Substring(newLineStartIndex,
            instance.textCursor - newLineStartIndex));
        }

        #endregion

        #region Whitespace

        else if (IsWhitespaceChar(c))
        {
          // handle whitespace
          if (wordStartIndex < currentIndex)
            this.OnWord(instance,
              instance.Text.Substring(wordStartIndex, currentIndex - wordStartIndex)
              .Replace(@"\\", @"\"));

          int whitespaceStart = instance.textCursor;
          instance.textCursor++;

          while (instance.textCursor < instance.Text.Length &&
            IsWhitespaceChar(instance.Text, instance.textCursor))
          {
            instance.textCursor++;
          }

          this.OnWhitespace(instance, instance.Text.Substring(whitespaceStart,
            instance.textCursor - whitespaceStart));
        }

        #endregion

        #region Word characters

        else
        {
          // handle word characters
          instance.textCursor++;

          // Skips the wordStartIndex reset below so that word characters gather into one word.
          continue;
        }

        #endregion

        // Every branch except the word branch ends a word, so the next word starts after the
        // consumed token.
        wordStartIndex = instance.textCursor;
      }

      // we need to call the word processing callback once at the end
      if (wordStartIndex < instance.Text.Length)
        this.OnWord(instance, instance.Text.Substring(wordStartIndex,
          instance.Text.Length - wordStartIndex).Replace(@"\\", @"\"));
    }

    #endregion

    #endregion
  }
}
