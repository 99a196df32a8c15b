using System;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Computes indentation columns from the leading whitespace of a line.
  /// </summary>
  public class DefaultIndentationStrategy :
    IIndentationStrategy
  {
    /// <summary>
    /// The default IndentationStrategy implementation.
    /// </summary>
    public static readonly DefaultIndentationStrategy Instance =
      new DefaultIndentationStrategy();

    /// <summary>
    /// Retrieves the indentation column within the document at the
    /// coordinates provided.
    /// </summary>
    public int GetIndentationColumn(
      Document document,
      int documentTabStop,
      TextCoordinates textCoords)
    {
      if(document == null)
        throw new ArgumentNullException("document");

      using (document.SyncLock.AcquireReader())
      using(document.Text.SyncLock.AcquireReader())
      {
        ITextLineCollection lines = document.Text.Lines;
        using(lines.SyncLock.AcquireReader())
        {
          textCoords = document.ClipLine(textCoords);
          // Virtual space is the part of the caret column past the line end; it is removed from
          // textCoords here and returned separately.
          int virtualSpace = document.FilterVirtualSpace(ref textCoords);
          
          ITextLine line = document.Text.Lines[textCoords.Line];
          int offset = 0, indentation = 0;
          // Only leading whitespace up to the caret counts, so a caret inside the indentation
          // yields a partial column.
          int endOffset = Math.Min(line.Length, textCoords.Character);
          char c;
          while(offset < endOffset && char.IsWhiteSpace(c = line[offset]))
          {
            //==========Calculate tab usage.

            if(c == '\t')
            {
              // A tab advances to the next multiple of the tab stop. For example, with a tab stop
              // of 4 at column 2, it advances to 4. A tab stop of 0 would throw
              // DivideByZeroException.
              indentation += (documentTabStop - (indentation % documentTabStop));
            }
            else
            {
              indentation++;
            }

            offset++;
          }

          // Virtual space is added only when every character before the caret is whitespace. A
          // caret after text returns just the leading indentation.
          return offset >= endOffset ? indentation + virtualSpace : indentation;
        }
      }
    }
  }
}
