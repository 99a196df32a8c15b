using System.Runtime.CompilerServices;

using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Default implementation of <see cref="ITextCaretController"/>.
  /// </summary>
  public class DefaultTextCaret :
    ITextCaretController
  {
    private TextCoordinates coordinates;

    private TextCaretCoordinatesEventHandler coordinatesChangingHandlers;
    private TextCaretCoordinatesEventHandler coordinatesChangedHandlers;

    /// <summary>
    /// Gets or sets the coordinates of the text caret directly.  Verification
    /// is not performed to enforce valid coordinates.
    /// </summary>
    public TextCoordinates Coordinates
    {
      get
      {
        return coordinates;
      }
      set
      {
        // Assigning the same coordinates raises no events.
        if(coordinates != value)
        {
          TextCaretCoordinatesEventArgs args =
            new TextCaretCoordinatesEventArgs(this, coordinates, value);
          FireCoordinatesChanging(args);
          coordinates = value;
          FireCoordinatesChanged(args);
        }
      }
    }

    ///
    /// This event alerts classes implementing the doc-view architecture using this caret
    /// pattern that they need to repaint the current caret position.
    /// 
    public event TextCaretCoordinatesEventHandler CoordinatesChanging
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { coordinatesChangingHandlers += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { coordinatesChangingHandlers -= value; }
    }

    ///
    /// This event alerts classes implementing the doc-view architecture using this caret
    ///  pattern that they need to repaint the current caret position.
    /// 
    public event TextCaretCoordinatesEventHandler CoordinatesChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { coordinatesChangedHandlers += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { coordinatesChangedHandlers -= value; }
    }

    /// <summary>
    /// Replaces text in the coordinates provided in the document handling
    /// portions of regions selected.
    /// </summary>
    public void Replace(
      TextCoordinates start,
      TextCoordinates end,
      TextCoordinates newEnd)
    {
      // A caret before the edit start is unaffected. A caret exactly at start moves to newEnd, so
      // it follows text inserted at its position.
      if(coordinates >= start)
      {
        // Patch shifts a caret at or after start according to how the range start..end became
        // start..newEnd.
        Coordinates = coordinates == start ? newEnd :
          TextCoordinates.Patch(coordinates, start, end, newEnd);
      }
    }

    #region Event Handlers

    ///
    /// This function posts the event to the handler or handlers.
    /// 
    private void FireCoordinatesChanging(TextCaretCoordinatesEventArgs e)
    {
      TextCaretCoordinatesEventHandler handler;
      if((handler = coordinatesChangingHandlers) != null)
        handler(this, e);
    }

    ///
    /// This function posts the event to the handler or handlers.
    /// 
    private void FireCoordinatesChanged(TextCaretCoordinatesEventArgs e)
    {
      TextCaretCoordinatesEventHandler handler;
      if((handler = coordinatesChangedHandlers) != null)
        handler(this, e);
    }

    #endregion
  }
}
