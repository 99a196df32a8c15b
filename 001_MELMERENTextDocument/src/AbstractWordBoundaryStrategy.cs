using System;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// This class represents a framework to construct document boundary strategies.
  /// </summary>
  public abstract class AbstractWordBoundaryStrategy :
    IWordBoundaryStrategy
  {
    /// <summary>
    /// Retrieves a valid text coordinate which is at the left boundary of a word.
    /// </summary>
    /// <param name="document">The document to search.</param>
    /// <param name="textCoords">The position to start searching for a boundary.</param>
    /// <param name="options">Option modifiers that allter the way the boundary is returned.</param>
    /// <returns>The new boundary that was retrieved.</returns>
    public TextCoordinates GetWordBoundaryOnLeft(
      Document document,
      TextCoordinates textCoords,
      WordBoundaryOptions options)
    {
      if(document == null)
        throw new ArgumentNullException("document");

      using(document.SyncLock.AcquireReader())
      using(document.Text.SyncLock.AcquireReader())
      {
        ITextLineCollection lines = document.Text.Lines;
        using(lines.SyncLock.AcquireReader())
        {
          textCoords = document.ClipCoordinates(textCoords);
          if(textCoords.Character <= 0)
          {
            // Line fall happens only when both ExcludeRelCoords and LineFall are set. In that case
            // the result is the end of the previous line, or (0,0) on the first line. Otherwise
            // the result stays at column 0.
            return (options & (WordBoundaryOptions.ExcludeRelCoords |
              WordBoundaryOptions.LineFall)) !=
              (WordBoundaryOptions.ExcludeRelCoords | WordBoundaryOptions.LineFall) ?
              new TextCoordinates(textCoords.Line, 0) :
              textCoords.Line-- > 0 ?
                new TextCoordinates(textCoords.Line, lines[textCoords.Line].Length) :
                TextCoordinates.Zero;
          }
          // LineFall is stripped here because ParseLine works within a single line and never
          // crosses lines.
          return new TextCoordinates(textCoords.Line,
            ParseLine(
              lines[textCoords.Line],
              textCoords.Character, false,
              options & ~WordBoundaryOptions.LineFall));
        }
      }
    }

    /// <summary>
    /// Retrieves a valid text coordinate which is at the right boundary of a word.
    /// </summary>
    /// <param name="document">The document to search.</param>
    /// <param name="textCoords">The position to start searching for a boundary.</param>
    /// <param name="options">Option modifiers that allter the way the boundary is returned.</param>
    /// <returns>The new boundary that was retrieved.</returns>
    public TextCoordinates GetWordBoundaryOnRight(
      Document document,
      TextCoordinates textCoords,
      WordBoundaryOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document");

      using(document.SyncLock.AcquireReader())
      using(document.Text.SyncLock.AcquireReader())
      {
        ITextLineCollection lines = document.Text.Lines;
        using(lines.SyncLock.AcquireReader())
        {
          textCoords = document.ClipCoordinates(textCoords);
          ITextLine line = lines[textCoords.Line];
          if(textCoords.Character >= line.Length)
          {
            // This is the mirror of the left case. With both flags set, the result moves to column
            // 0 of the next line. On the last line it clamps to that line's end.
            return (options & (WordBoundaryOptions.ExcludeRelCoords |
              WordBoundaryOptions.LineFall)) !=
              (WordBoundaryOptions.ExcludeRelCoords | WordBoundaryOptions.LineFall) ?
              new TextCoordinates(textCoords.Line, line.Length) :
              ++textCoords.Line < lines.Count ?
                new TextCoordinates(textCoords.Line, 0) :
                new TextCoordinates(lines.Count - 1, lines[lines.Count - 1].Length);
          }
          return new TextCoordinates(textCoords.Line,
            ParseLine(line, textCoords.Character, true,
              options & ~WordBoundaryOptions.LineFall));
        }
      }
    }

    /// <summary>
    /// This parsing routine computes parsing on a line, it is called by the
    /// public versions of the same routines after proper computations are
    /// done. (All calls are already clipped and such).
    /// </summary>
    protected abstract int ParseLine(
      ITextLine line,
      int character,
      bool forward,
      WordBoundaryOptions options);
  }
}
