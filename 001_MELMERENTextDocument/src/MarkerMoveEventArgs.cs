using System;

using MELMEREN.SourceCode;

using MELMEREN.Threading;


namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Represents <see cref="MarkerMoveEventHandler"/> event arguments.
  /// </summary>
  public class MarkerMoveEventArgs : MarkerChangeEventArgs
  {
    /// <summary>
    /// Coordinates before and after the move, stored as passed; the constructor does not check
    /// their order.
    /// </summary>
    private readonly TextCoordinates oldStart, oldEnd, newStart, newEnd;

    /// <summary>Initializes a new instance of the <see cref="MarkerMoveEventArgs"/> class.</summary>
    /// <param name="marker">Marker object.</param>
    /// <param name="oldStart">Old marker start.</param>
    /// <param name="oldEnd">Old marker end.</param>
    /// <param name="newStart">New marker start.</param>
    /// <param name="newEnd">New marker end.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="marker"/> is <b>null</b> reference.
    /// </exception>
    public MarkerMoveEventArgs(AbstractMarker marker,
      TextCoordinates oldStart, TextCoordinates oldEnd, TextCoordinates newStart, TextCoordinates newEnd)
      : base(marker)
    {
      // Values are stored unchanged; only the marker is checked, in the base constructor.
      this.oldStart = oldStart;
      this.oldEnd = oldEnd;
      this.newStart = newStart;
      this.newEnd = newEnd;
    }

    /// <summary>Gets old marker start position. This property is read-only.</summary>
    public MELMEREN.SourceCode.TextCoordinates OldStart
    {
      get { return oldStart; }
    }

    /// <summary>Gets old marker end position. This property is read-only.</summary>
    public MELMEREN.SourceCode.TextCoordinates OldEnd
    {
      get { return oldEnd; }
    }

    /// <summary>Gets new marker start position. This property is read-only.</summary>
    public MELMEREN.SourceCode.TextCoordinates NewStart
    {
      get { return newStart; }
    }

    /// <summary>Gets new marker end position. This property is read-only.</summary>
    public MELMEREN.SourceCode.TextCoordinates NewEnd
    {
      get { return newEnd; }
    }
  }
}
