using System;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// We must send back old text caret coordinates and update them.  This class takes care of that.
  /// </summary>
  public class TextCaretCoordinatesEventArgs :
    EventArgs
  {
    private readonly ITextCaret textCaret;
    private readonly TextCoordinates oldCoordinates;
    private readonly TextCoordinates newCoordinates;

    /// <summary>
    /// Constructs a new <c>TextCaretCoordinatesEventArgs</c> as required.
    /// </summary>
    public TextCaretCoordinatesEventArgs(
      ITextCaret textCaret,
      TextCoordinates oldCoordinates,
      TextCoordinates newCoordinates)
    {
      // The old and new coordinates are structs and are stored as given; only the caret reference
      // is checked.
      if(textCaret == null)
        throw new ArgumentNullException("textCaret");

      this.textCaret = textCaret;
      this.oldCoordinates = oldCoordinates;
      // When raised by DefaultTextCaret, the same instance is passed to both the Changing and
      // Changed handlers.
      this.newCoordinates = newCoordinates;
    }

    /// <summary>
    /// Retrieves the new text caret which fired this event.
    /// </summary>
    public ITextCaret TextCaret
    {
      get { return textCaret; }
    }

    /// <summary>
    /// Retrieves the old position of the text caret.
    /// </summary>
    public TextCoordinates OldCoordinates
    {
      get { return oldCoordinates; }
    }

    /// <summary>
    /// Retrieves the new text caret coordinates.
    /// </summary>
    public TextCoordinates NewCoordinates
    {
      get { return newCoordinates; }
    }
  }
}
