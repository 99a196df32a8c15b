using System;

using MELMEREN.SourceCode;

using MELMEREN.Threading;


namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Represents <see cref="MarkerChangeEventHandler"/> event arguments.
  /// </summary>
  public class MarkerChangeEventArgs : EventArgs
  {
    /// <summary>
    /// Set once in the constructor; never null.
    /// </summary>
    private readonly AbstractMarker marker;
    #region [Constructors]
    /// <summary>Initializes a new instance of the <see cref="MarkerChangeEventArgs"/> class.</summary>
    /// <param name="marker">Marker object.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="marker"/> is <b>null</b> reference.
    /// </exception>
    public MarkerChangeEventArgs(AbstractMarker marker)
    {
      // Events always carry a marker, so handlers need not check it for null.
      if (marker == null)
        throw new ArgumentNullException("marker");

      this.marker = marker;
    }
    #endregion

    #region [Properties]
    /// <summary>Get the marker which caused this event. This property is read-only.</summary>
    public AbstractMarker Marker
    {
      get { return marker; }
    }
    #endregion
  }
}
