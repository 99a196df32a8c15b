/*
 * Tracks which markers of one document are active and moves them when the document text is
 * replaced. Active markers live in a reference-counted array: Activate adds a marker or raises its
 * count, and Deactivate lowers the count and drops the entry at zero. Only those add and drop
 * transitions call the marker's OnActivated or OnDeactivated. Replace visits every active marker
 * while holding the document's writer lock and that marker's own writer lock. It then either moves
 * the marker with TextCoordinates.Patch or raises AutoRemoveRequest so listeners can remove it.
 * The group has no lock of its own: SyncLock is the document's lock.
 */
using System;
using System.Runtime.CompilerServices;
using MELMEREN.Parser;
using System.Diagnostics;

using MELMEREN.Threading;
using MELMEREN.SourceCode;


namespace MELMEREN.TextDocument
{
  /// <summary>
  /// Default marker group that tracks active markers of a document and keeps them in place on text replacement.
  /// </summary>
  public class DefaultMarkerGroup : IMarkerGroupController, IMarkerGroupActivator
  {
    #region [ActiveMarkerItem Private Nested Struct Definition]
    /// <summary>
    /// Pairs a marker with the number of times it has been activated and not yet deactivated.
    /// </summary>
    private struct ActiveMarkerItem
    {
      #region [Public Members]
      public uint Count;
      public readonly AbstractMarker Marker;
      #endregion

      #region [Constructors / Destructors]
      public ActiveMarkerItem(AbstractMarker marker, uint count)
      {
        this.Marker = marker;
        this.Count = count;
      }
      #endregion
    } 
    #endregion

    #region [Object Variables]
    private readonly Document document;
    #endregion

    #region [State Variables]
    /// <summary>
    /// Step used both to grow and to shrink the array; e.g. adding a new marker when 3 are used
    /// gives a new array of 11 slots.
    /// </summary>
    private const int ActiveMarkerItemFactor = 8;
    private ActiveMarkerItem[] activeMarkers;
    /// <summary>
    /// Number of used slots in activeMarkers; slots past it hold nothing meaningful.
    /// </summary>
    private int activeMarkerCount;
    #endregion

    #region [Events]
    /// <summary>
    /// Occurs when a marker should be removed as a result of a text replacement.
    /// </summary>
    public event MarkerChangeEventHandler AutoRemoveRequest;
    #endregion

    #region [Constructors]
    /// <summary>
    /// Initializes a new instance of the <see cref="DefaultMarkerGroup"/> class.
    /// </summary>
    /// <param name="document">Parent document.</param>
    public DefaultMarkerGroup(Document document)
    {
      if (document == null)
        throw new ArgumentNullException("document");

      this.document = document;
    }
    #endregion

    #region [ISynchronized Members]
    /// <summary>Gets the synchronization object. This property is read-only.</summary>
    public IReaderWriterLock SyncLock
    {
      get
      {
        return this.document.SyncLock;
      }
    }
    #endregion

    #region [IMarkerGroup Members]
    /// <summary>Gets host document. This property is read-only.</summary>
    public Document Document
    {
      get { return this.document; }
    }
    #endregion

    #region [IMarkerGroupActivator Members]
    /// <summary>Activates the specified marker.</summary>
    /// <param name="marker">Marker to activate.</param>
    public void Activate(AbstractMarker marker)
    {
      if (marker == null)
        throw new ArgumentNullException("marker");

      if (marker.Group != this)
        throw new ArgumentException("Marker does not belong to this marker group.", "marker");

      using (this.SyncLock.AcquireWriter())
      {
        // True only for a marker that was not active yet, so a second Activate just raises its
        // count and does not repeat OnActivated.
        if (ActiveMarkerAdd(marker))
        {
          marker.OnActivated();
        }
      }
    }

    /// <summary>Deactivates the specified marker.</summary>
    /// <param name="marker">Marker to deactivate.</param>
    public void Deactivate(AbstractMarker marker)
    {
      if (marker == null)
        throw new ArgumentNullException("marker");

      using (this.SyncLock.AcquireWriter())
      {
        // A marker that is not active is ignored; one activated twice needs two Deactivate calls
        // before OnDeactivated runs.
        int index = ActiveMarkerIndexOf(marker);
        if (index >= 0)
        {
          if (ActiveMarkerRemoveAt(index))
          {
            marker.OnDeactivated();
          }
        }
      }
    }

    /// <summary>Forwards the notification of text replacement in parent document.</summary>
    /// <param name="start">Replace range start.</param>
    /// <param name="end">Replace range end.</param>
    /// <param name="newEnd">End of replacement range.</param>
    public void Replace(TextCoordinates start, TextCoordinates end, TextCoordinates newEnd)
    {
      if (start < TextCoordinates.Zero)
        throw new ArgumentOutOfRangeException("start");

      if (end < start)
        throw new ArgumentOutOfRangeException("end");

      if (newEnd < start)
        throw new ArgumentOutOfRangeException("newEnd");

      using (SyncLock.AcquireWriter())
      {
        // Counting down keeps the entries still to be visited in place if the current entry is
        // removed, because removal only shifts the entries above it.
        for (int index = this.activeMarkerCount; --index >= 0; )
        {
          AbstractMarker marker = this.activeMarkers[index].Marker;
          using (marker.SyncLock.AcquireWriter())
          {
            TextCoordinates markerStart = marker.Start, markerEnd = marker.End;
            // A positive d0 means the edit starts after the marker ends, so the marker is left
            // untouched.
            int d0 = TextCoordinates.Compare(start, markerEnd);
            if (d0 <= 0)
            {
              // A negative d1 means the edit ends before the marker starts; both ends are then
              // shifted by the final Patch call.
              int d1 = TextCoordinates.Compare(end, markerStart);
              if (d1 >= 0)
              {
                int d2 = TextCoordinates.Compare(start, markerStart);
                MarkerSensitivity sensitive = marker.Sensitive;
                bool outer = marker.Outer;

                // The edit starts before the marker start (or at it, for a marker that is not
                // outer) and reaches it, so the marker start is covered.
                if ((outer ? d2 < 0 : d2 <= 0) && d1 >= 0)
                {
                  // The marker survives only if the edit just touches its start and Start is not
                  // sensitive, or the edit ends inside an elastic marker; otherwise removal is
                  // requested.
                  if (!((sensitive & MarkerSensitivity.Start) == 0 && d1 == 0
                    || end < markerEnd && marker.Elastic))
                  {
                    FireAutoRemoveRequest(new MarkerChangeEventArgs(marker));
                  }
                  else
                  {
                    TextCoordinates markerNewEnd = TextCoordinates.Patch(markerEnd, start, end, newEnd);
                    // The start moves to the end of the inserted text, but never past the patched
                    // marker end.
                    marker.Move(newEnd <= markerNewEnd ? newEnd : markerNewEnd, markerNewEnd, true);
                  }

                  continue;
                }

                // The edit begins at or after the marker start and before its end, so only the end
                // is patched, with outer passed to Patch.
                if (d0 < 0 && d2 >= 0)
                {
                  marker.Move(marker.Start, TextCoordinates.Patch(markerEnd, start, end, newEnd, outer), true);
                  continue;
                }

                // The edit starts no later than the marker end (strictly before it if End is not
                // sensitive) and runs to or past that end.
                if (((sensitive & MarkerSensitivity.End) != 0 ? d0 <= 0 : d0 < 0) && markerEnd <= end)
                {
                  if ((sensitive & MarkerSensitivity.End) != 0 || !marker.Elastic)
                  {
                    FireAutoRemoveRequest(new MarkerChangeEventArgs(marker));
                  }
                  else
                  {
                    // An elastic marker whose End is not sensitive is cut back so that it ends
                    // where the edit starts.
                    marker.Move(marker.Start, start, true);
                  }

                  continue;
                }
              }

              // No case above matched, so both ends are patched with the same replacement range.
              marker.Move(TextCoordinates.Patch(markerStart, start, end, newEnd),
                TextCoordinates.Patch(markerEnd, start, end, newEnd), true);
            }
          }
        }
      }
    }
    #endregion

    #region [Events Firing]
    private void FireAutoRemoveRequest(MarkerChangeEventArgs e)
    {
      MarkerChangeEventHandler ah = this.AutoRemoveRequest;
      if (ah != null)
      {
        ah(this, e);
      }
    }
    #endregion

    #region [Active Markers Collection Helpers]
    private int ActiveMarkerIndexOf(AbstractMarker marker)
    {
      Debug.Assert(marker != null);
      for (int index = 0; index < this.activeMarkerCount; index++)
      {
        if (this.activeMarkers[index].Marker == marker)
          return index;
      }

      return -1;
    }

    private bool ActiveMarkerAdd(AbstractMarker marker)
    {
      int index = ActiveMarkerIndexOf(marker);
      if (index < 0)
      {
        if (this.activeMarkerCount < int.MaxValue)
        {
          if (this.activeMarkers == null)
          {
            this.activeMarkers = new ActiveMarkerItem[ActiveMarkerItemFactor];
          }
          else
          {
            // Each newly added marker allocates a fresh array of count + ActiveMarkerItemFactor
            // slots and copies the used ones into it.
            ActiveMarkerItem[] items = new ActiveMarkerItem[this.activeMarkerCount + ActiveMarkerItemFactor];
            Array.Copy(this.activeMarkers, items, this.activeMarkerCount);
            this.activeMarkers = items;
          }

          this.activeMarkers[this.activeMarkerCount] = new ActiveMarkerItem(marker, 1);
          this.activeMarkerCount++;
          return true;
        }

        throw new InvalidOperationException("Too many markers in the group or marker is present in too many sets.");
      }

      // A repeat activation only raises the count; reaching uint.MaxValue throws instead of
      // wrapping.
      if (this.activeMarkers[index].Count < uint.MaxValue)
      {
        this.activeMarkers[index].Count++;
      }
      else
      {
        throw new InvalidOperationException("Too many markers in the group or marker is present in too many sets.");
      }

      return false;
    }

    private bool ActiveMarkerRemoveAt(int index)
    {
      // The entry leaves the array only when its count reaches zero, and the later entries shift
      // down one slot.
      if (--this.activeMarkers[index].Count == 0)
      {
        Array.Copy(this.activeMarkers, index + 1, this.activeMarkers, index, this.activeMarkerCount - index - 1);
        this.activeMarkerCount--;

        // Once 8 or more slots are free, the array shrinks to exactly the used count; e.g. length
        // 11 with 2 used becomes length 2.
        if (this.activeMarkers.Length - this.activeMarkerCount >= ActiveMarkerItemFactor)
        {
          ActiveMarkerItem[] items = new ActiveMarkerItem[this.activeMarkerCount];
          Array.Copy(this.activeMarkers, items, this.activeMarkerCount);
          this.activeMarkers = items;
        }

        return true;
      }

      return false;
    } 
    #endregion
  }
}
