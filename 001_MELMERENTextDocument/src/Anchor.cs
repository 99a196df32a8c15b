using System;
using System.Runtime.CompilerServices;
using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
  /// <summary>Represents a text point that follows the text changes of its document.</summary>
  public class Anchor : ITextPoint, ISynchronized
  {
    private readonly IReaderWriterLock syncLock;

    private Document document;
    private TextCoordinates coordinates;
    private AnchorFocus focus;

    /// <summary>
    /// One handler instance is kept so it can be removed from the old document's Changed event.
    /// </summary>
    private readonly TextReplaceEventHandler text_Changed_Handler;

    #region [Construction]
    /// <summary>
    /// Initializes a new instance of the <see cref="Anchor"/> class.
    /// </summary>
    public Anchor()
      : this(TextCoordinates.Zero, AnchorFocus.Beginning)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Anchor"/> class.
    /// </summary>
    /// <param name="coordinates">Initial anchor coordinates.</param>
    public Anchor(TextCoordinates coordinates)
      : this(coordinates, AnchorFocus.Beginning)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Anchor"/> class.
    /// </summary>
    /// <param name="focus">Initial anchor focus.</param>
    public Anchor(AnchorFocus focus)
      : this(TextCoordinates.Zero, focus)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Anchor"/> class.
    /// </summary>
    /// <param name="coordinates">Initial anchor coordinates.</param>
    /// <param name="focus">Initial anchor focus.</param>
    public Anchor(TextCoordinates coordinates, AnchorFocus focus)
    {
      this.syncLock = new ReaderWriterLock();
      this.coordinates = coordinates;
      this.focus = focus;

      // Created once so subscribing and unsubscribing use the same delegate.
      this.text_Changed_Handler = new TextReplaceEventHandler(text_Changed);
    }
    #endregion

    /// <summary>Gets the synchronization lock object. This property is read-only.</summary>
    public IReaderWriterLock SyncLock { get { return this.syncLock; } }

    #region [ITextPoint Members]
    #region [Properties]
    /// <summary>Gets or sets the document where this anchor belongs to.</summary>
    public Document Document
    {
      get
      {
        Document document;

        using (this.SyncLock.AcquireReader())
        {
          document = this.document;
        }

        return document;
      }

      set
      {
        using (this.SyncLock.AcquireWriter())
        {
          // The handler moves from old to new document so the anchor follows only one document at
          // a time.
          if (value != this.document)
          {
            if (this.document != null)
            {
              this.document.Text.Changed -= this.text_Changed_Handler;
            }

            this.document = value;
            if (this.document != null)
            {
              this.document.Text.Changed += this.text_Changed_Handler;
            }
          }
        }
      }
    }

    /// <summary>Gets or sets the text coordinates of the anchor within its document.</summary>
    public TextCoordinates Coordinates
    {
      get
      {
        TextCoordinates coords;

        using (this.SyncLock.AcquireReader())
        {
          coords = this.coordinates;
        }

        return coords;
      }
      set
      {
        using (this.SyncLock.AcquireWriter())
        {
          if (value != this.coordinates)
          {
            // Both events get the same arguments, holding the old and new coordinates.
            var e = new TextPointCoordinatesEventArgs(this, this.coordinates, value);

            // Changing fires before the field is updated, Changed after it.
            FireCoordinatesChanging(e);
            this.coordinates = value;
            FireCoordinatesChanged(e);
          }
        }
      }
    }

    /// <summary>Gets or sets the anchor focus.</summary>
    public AnchorFocus Focus
    {
      get
      {
        AnchorFocus focus;

        using (this.SyncLock.AcquireReader())
        {
          focus = this.focus;
        }

        return focus;
      }
      set
      {
        using (this.SyncLock.AcquireWriter())
        {
          if (value != this.focus)
          {
            this.focus = value;
            FireFocusChanged(EventArgs.Empty);
          }
        }
      }
    }
    #endregion

    #region [Events]
    /// <summary>Occurs before a text point coordinates changes.</summary>
    public event TextPointCoordinatesEventHandler CoordinatesChanging;
    /// <summary>Occurs after a text point coordinates changes.</summary>
    public event TextPointCoordinatesEventHandler CoordinatesChanged;
    /// <summary>Occurs after a text point information (other than coordinates) changes.</summary>
    public event TextPointChangeEventHandler InformationChanged;
    #endregion

    #region [Methods]
    /// <summary>Raises the <see cref="InformationChanged"/> event.</summary>
    /// <param name="e">Event arguments.</param>
    protected void InvokeInformationChanged(TextPointChangeEventArgs e)
    {
      FireInformationChanged(e);
    }

    /// <summary>Called when the InformationChanged event occurs.</summary>
    /// <param name="e">Event arguments.</param>
    protected virtual void OnInformationChanged(TextPointChangeEventArgs e)
    {
    }
    #endregion
    #endregion

    #region [Fire Events]
    private void FireCoordinatesChanging(TextPointCoordinatesEventArgs e)
    {
      TextPointCoordinatesEventHandler handler = this.CoordinatesChanging;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    private void FireCoordinatesChanged(TextPointCoordinatesEventArgs e)
    {
      TextPointCoordinatesEventHandler handler = this.CoordinatesChanged;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    private void FireInformationChanged(TextPointChangeEventArgs e)
    {
      // The virtual hook runs before external handlers.
      OnInformationChanged(e);

      TextPointChangeEventHandler handler = this.InformationChanged;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    private void FireFocusChanged(EventArgs e)
    {
    }
    #endregion

    #region [Text Changed]
    private void text_Changed(object sender, TextReplaceEventArgs e)
    {
      using (this.SyncLock.AcquireWriter())
      {
        // With End focus, an insertion at the anchor's position places it after the inserted text.
        TextCoordinates newCoordinates = TextCoordinates.Patch(
          this.coordinates, e.Start, e.End, e.NewEnd, this.focus == AnchorFocus.End);

        // Events fire only when the edit actually moves the anchor.
        if (newCoordinates != this.coordinates)
        {
          var eventArgs = new TextPointCoordinatesEventArgs(this, coordinates, newCoordinates);

          FireCoordinatesChanging(eventArgs);
          this.coordinates = newCoordinates;
          FireCoordinatesChanged(eventArgs);
        }
      }
    }
    #endregion
  }
}
