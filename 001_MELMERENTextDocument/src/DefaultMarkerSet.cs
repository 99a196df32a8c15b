/*
 * Holds the markers of one marker group and keeps two lazily sorted indexes over them, one ordered
 * by start and one by end, which position lookups search by binary search. Add and Remove run
 * under the group's writer lock, activate or deactivate the marker in the group, subscribe to or
 * drop its events, and raise Added or Removed. A write to an index only appends or flags it
 * unsorted, and the next read sorts it. Marker Moved and RepaintRequest events are re-raised by
 * the set, and the group's AutoRemoveRequest removes the marker here. Subclasses narrow the
 * accepted marker types through IsValidType.
 */
using System;
using System.Collections.Generic;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Default implementation of <see cref="IMarkerSet"/> that supports any marker type.
	/// </summary>
	public class DefaultMarkerSet : AbstractMarkerSet, IMarkerSet
	{
        #region Private classes
        /// <summary>
        /// A list of markers ordered by one comparer and sorted on demand: writes append or flag it
        /// unsorted, and readers call CheckSorted first. Entries are typed object so that a bare
        /// TextCoordinates can be searched against markers with the same comparer.
        /// </summary>
        private class PrivateMarkerIndex : IMarkerIndex
        {
            #region Private fields
            private readonly DefaultMarkerSet owner;
            private readonly IComparer<object> comparer;
            private readonly List<object> storage;
            /// <summary>
            /// False after an append or a marker coordinate change; reads then sort before
            /// searching or indexing.
            /// </summary>
            private bool sorted;
            #endregion

            #region Constructor
            public PrivateMarkerIndex(DefaultMarkerSet owner, IComparer<object> comparer)
            {
                if (owner == null)
                    throw new ArgumentNullException("owner");
                if (comparer == null)
                    throw new ArgumentNullException("comparer");
                this.owner = owner;
                this.comparer = comparer;
                this.storage = new List<object>();
                sorted = true;
            }
            #endregion

            #region IMarkerIndex Members
            public IMarkerSet Owner
            {
                get
                {
                    return owner;
                }
            }

            public int Count
            {
                get
                {
                    using (owner.SyncLock.AcquireReader())
                    {
                        return storage.Count;
                    }
                }
            }

            /// <summary>
            /// Returns the first entry not before textCoords when includeExact is true, otherwise
            /// the first entry after it. Example with keys [1,3,3,3,5]: query 3 gives 1 with
            /// includeExact and 4 without. Query 4 is absent, so either way it gives the insertion
            /// point 4 from ~index. Count is returned when all keys are smaller.
            /// </summary>
            public int FindNearest(TextCoordinates textCoords, bool includeExact)
            {
                // Boxed so the comparer sees a non-marker and compares it with marker coordinates.
                object id = textCoords;
                using (owner.SyncLock.AcquireReader())
                {
                    CheckSorted();
                    int index = storage.BinarySearch(id, comparer);
                    if (index < 0)
                    {
                        return ~index;
                    }
                    if (includeExact)
                    {
                        // BinarySearch may land on any of several equal entries, so this steps
                        // back to the first one.
                        for (int i = index - 1; index > 0 && comparer.Compare(storage[i], id) == 0; index = i, i--) ;
                    }
                    else
                    {
                        // Steps past every equal entry to the first greater one, or to Count.
                        for (int c = storage.Count; index < c && comparer.Compare(storage[index], id) == 0; index++) ;
                    }
                    return index;
                }
            }

            public AbstractMarker this[int index]
            {
                get
                {
                    using (owner.SyncLock.AcquireReader())
                    {
                        // Sorts before indexing, so positions returned by FindNearest address the
                        // same entries here while no write intervenes.
                        CheckSorted();
                        return (AbstractMarker)storage[index];
                    }
                }
            }

            public void Add(AbstractMarker marker)
            {
                // Appends without sorting under the list's monitor, the same monitor CheckSorted
                // sorts under.
                lock (storage)
                {
                    storage.Add(marker);
                    sorted = false;
                }
            }

            public void Remove(AbstractMarker marker)
            {
                // When sorted, the marker is located by binary search and then by reference among
                // entries that compare equal. If that fails, the entry stays. When unsorted, it
                // falls back to a linear List.Remove.
                if (sorted)
                {
                    int index = storage.BinarySearch(marker, comparer);
                    if (index >= 0)
                    {
                        index = RefineIndex(index, marker);
                        if (index >= 0)
                        {
                            lock (storage)
                            {
                                storage.RemoveAt(index);
                            }
                            return;
                        }
                    }
                }
                else
                {
                    lock (storage)
                    {
                        storage.Remove(marker);
                    }
                }
            }

            /// <summary>
            /// Any coordinate change forces a full re-sort on the next read rather than
            /// repositioning one entry.
            /// </summary>
            public void Refresh(AbstractMarker marker)
            {
                lock (storage)
                {
                    sorted = false;
                }
            }
            #endregion

            #region Private methods
            /// <summary>
            /// Runs under the monitor because several readers holding the reader lock can call it
            /// at the same time.
            /// </summary>
            private void CheckSorted()
            {
                lock (storage)
                {
                    if (!sorted)
                    {
                        storage.Sort(comparer);
                        sorted = true;
                    }
                }
            }

            /// <summary>
            /// Scans outward from a search hit among entries that compare equal: first backwards,
            /// including the hit, then forwards, until the reference itself turns up. It returns -1
            /// if the equal run ends first.
            /// </summary>
            private int RefineIndex(int index, AbstractMarker marker)
            {
                for (int i = index; i >= 0; --i)
                {
                    AbstractMarker value = storage[i] as AbstractMarker;
                    if (value == marker)
                        return i;

                    if (comparer.Compare(value, marker) != 0)
                        break;
                }

                for (int i = index + 1, j = storage.Count; i < j; i++)
                {
                    object value = storage[i];
                    if (value == marker)
                        return i;

                    if (comparer.Compare(value, marker) != 0)
                        break;
                }

                return -1;
            }
            #endregion
        }

        /// <summary>
        /// Orders by Start ascending; for equal starts the later End comes first, then lower
        /// ZOrder. Example: (1,0)-(4,0) sorts before (1,0)-(2,0), so the enclosing marker precedes
        /// the enclosed one.
        /// </summary>
        private class MarkerStartComparer : IComparer<object>
        {
            #region Constructor
            private MarkerStartComparer()
            {
            }
            #endregion

            #region Public members
            public static readonly MarkerStartComparer Instance = new MarkerStartComparer();
            #endregion

            #region IComparer<object> Members

            /// <summary>
            /// Comparing a marker with a bare coordinate uses the marker's Start, and the result is
            /// negated when the coordinate is on the left. Two non-markers throw ArgumentException.
            /// </summary>
            public int Compare(object x, object y)
            {
                AbstractMarker markerX = x as AbstractMarker;
                AbstractMarker markerY = y as AbstractMarker;
                int ret;
                if (markerX != null)
                {
                    if (markerY != null)
                    {
                        ret = markerX.Start.CompareTo(markerY.Start);
                        if (ret == 0)
                        {
                            ret = markerY.End.CompareTo(markerX.End);
                            if (ret == 0)
                            {
                                ret = markerX.ZOrder - markerY.ZOrder;
                            }
                        }
                        return ret;
                    }
                    else
                        return markerX.Start.CompareTo(y);
                }
                else if (markerY != null)
                {
                    return -markerY.Start.CompareTo(x);
                }
                throw new ArgumentException();
            }
            #endregion
        }

        /// <summary>
        /// Orders by End ascending; for equal ends the later Start, the inner marker, comes first,
        /// then lower ZOrder. Against a bare coordinate, End is compared.
        /// </summary>
        private class MarkerEndComparer : IComparer<object>
        {
            #region Constructor
            private MarkerEndComparer()
            {
            }
            #endregion

            #region Public members
            public static readonly MarkerEndComparer Instance = new MarkerEndComparer();
            #endregion

            #region IComparer<object> Members

            public int Compare(object x, object y)
            {
                AbstractMarker markerX = x as AbstractMarker;
                AbstractMarker markerY = y as AbstractMarker;
                int ret;
                if (markerX != null)
                {
                    if (markerY != null)
                    {
                        ret = markerX.End.CompareTo(markerY.End);
                        if (ret == 0)
                        {
                            ret = markerY.Start.CompareTo(markerX.Start);
                            if (ret == 0)
                            {
                                ret = markerX.ZOrder - markerY.ZOrder;
                            }
                        }
                        return ret;
                    }
                    else
                        return markerX.End.CompareTo(y);
                }
                else if (markerY != null)
                {
                    return -markerY.End.CompareTo(x);
                }
                throw new ArgumentException();
            }
            #endregion
        }
        #endregion

		#region Privates and constructors
		/// <summary>
		/// Also the source of SyncLock and Group; Add rejects markers whose Group is not this
		/// object.
		/// </summary>
		private readonly IMarkerGroupActivator groupActivator;
		/// <summary>
		/// Insertion-order list backing Count, the indexer and removal; both indexes hold the same
		/// markers in sorted order.
		/// </summary>
		private readonly List<AbstractMarker> markers;

		/// <summary>
		/// Stored so the same delegate instances are added to and removed from each marker.
		/// </summary>
		private readonly MarkerMoveEventHandler marker_CoordinatesChanged_Handler;
		private readonly MarkerMoveEventHandler marker_Moved_Handler;
		private readonly MarkerChangeEventHandler marker_RepaintRequest_Handler;

		private readonly PrivateMarkerIndex startIndex;
		private readonly PrivateMarkerIndex endIndex;

        public DefaultMarkerSet(IMarkerGroupActivator groupActivator)
		{
			if (groupActivator == null)
				throw new ArgumentNullException("groupActivator");
			this.groupActivator = groupActivator;
			markers = new List<AbstractMarker>();
			startIndex = new PrivateMarkerIndex(this, MarkerStartComparer.Instance);
			endIndex = new PrivateMarkerIndex(this, MarkerEndComparer.Instance);

			marker_CoordinatesChanged_Handler = new MarkerMoveEventHandler(marker_CoordinatesChanged);
			marker_Moved_Handler = new MarkerMoveEventHandler(marker_Moved);
			marker_RepaintRequest_Handler = new MarkerChangeEventHandler(marker_RepaintRequest);
			// This subscription lasts for the set's lifetime; the handler removes only markers
			// that this set holds.
			this.groupActivator.AutoRemoveRequest += new MarkerChangeEventHandler(groupActivator_AutoRemoveRequest);
		}
		#endregion

		#region Abstract overrides
        public override IReaderWriterLock SyncLock
        {
			get
			{
				// The set uses the group activator's lock, so set writes and index reads are
				// ordered by the group's reader/writer lock.
				return groupActivator.SyncLock;
			}
        }

		public override IMarkerIndex StartIndex
		{
			get
			{
				return startIndex;
			}
		}

		public override IMarkerIndex EndIndex
		{
			get
			{
				return endIndex;
			}
		}

		public IMarkerGroup Group
		{
			get
			{
				return groupActivator;
			}
		}

		public int Count
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					return markers.Count;
				}
			}
		}

		public AbstractMarker this[int index]
		{
			get
			{
				using (SyncLock.AcquireReader())
				{
					// The index follows insertion order, not either sorted index.
					return markers[index];
				}
			}
		}
		#endregion

		#region Implemented public methods
		public void Clear()
		{
			using (SyncLock.AcquireWriter())
			{
				// Always removes the first entry; RemoveImpl shrinks the list, so the loop ends
				// when it is empty and raises Removed once per marker.
				while (markers.Count > 0)
				{
					RemoveImpl(markers[0], 0);
				}
			}
		}

		public void Add(AbstractMarker marker)
		{
			// Checks run before the lock is taken: null throws ArgumentNullException, and a
			// rejected type or a marker from another group throws ArgumentException. Adding a
			// marker already present does nothing.
			if (marker == null)
				throw new ArgumentNullException("marker");

			if (!IsValidType(marker))
				throw new ArgumentException("Marker type is not acceptable.", "marker");

			if (marker.Group != groupActivator)
				throw new ArgumentException("Marker belongs to another marker group.", "marker");

			using (SyncLock.AcquireWriter())
			{
				AddImpl(marker);
			}
		}

		public void Remove(AbstractMarker marker)
		{
			if (marker == null)
				throw new ArgumentNullException("marker");

			using (SyncLock.AcquireWriter())
			{
				// A marker not in this set is ignored.
				int i = markers.IndexOf(marker);
				if (i >= 0)
				{
					RemoveImpl(marker, i);
				}
			}
		}

		public void Remove(Type filterType)
		{
			using (SyncLock.AcquireWriter())
			{
				// Walks from the end so removing at i never shifts entries not yet visited; a null
				// filter removes every marker.
				int i = markers.Count;
				while (i-- > 0)
				{
					AbstractMarker marker = markers[i];
					if (filterType == null || filterType.IsAssignableFrom(marker.GetType()))
					{
						RemoveImpl(marker, i);
					}
				}
			}
		}
		#endregion

		#region Virtual methods and properties
		/// <summary>
		/// A hook for subclasses to restrict accepted markers; the base accepts every marker.
		/// </summary>
		protected virtual bool IsValidType(AbstractMarker marker)
		{
			return true;
		}
		#endregion

		#region Private implementation
		private void AddImpl(AbstractMarker marker)
		{
			if (!markers.Contains(marker))
			{
				// Activation comes first. The marker then enters the list and both indexes before
				// its events are hooked, and Added is raised last, still under the writer lock, so
				// handlers find the marker in the set.
				groupActivator.Activate(marker);

				markers.Add(marker);
				startIndex.Add(marker);
				endIndex.Add(marker);
				marker.CoordinatesChanged += marker_CoordinatesChanged_Handler;
				marker.Moved += marker_Moved_Handler;
				marker.RepaintRequest += marker_RepaintRequest_Handler;

				FireAdded(marker);
			}
		}

		private void RemoveImpl(AbstractMarker marker, int markerIndex)
		{
			// markerIndex must be the marker's current position in markers; each caller passes the
			// position it has just found or is iterating. Removed fires after the marker has left
			// the list and both indexes.
			groupActivator.Deactivate(marker);

			marker.CoordinatesChanged -= marker_CoordinatesChanged_Handler;
			marker.Moved -= marker_Moved_Handler;
			marker.RepaintRequest -= marker_RepaintRequest_Handler;
			markers.RemoveAt(index: markerIndex);
			startIndex.Remove(marker);
			endIndex.Remove(marker);
			FireRemoved(marker);
		}
		#endregion

        #region Events
        private MarkerChangeEventHandler added;
		public event MarkerChangeEventHandler Added
		{
			// Synchronized accessors lock on this set instance while combining delegates.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				added += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				added -= value;
			}
		}

		private void FireAdded(AbstractMarker marker)
		{
			// Copying to a local means a concurrent unsubscribe cannot null the field between the
			// check and the call.
			MarkerChangeEventHandler handlers = added;
			if (handlers != null)
				handlers(this, new MarkerChangeEventArgs(marker));
		}

        private MarkerChangeEventHandler removed;
		public event MarkerChangeEventHandler Removed
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				removed += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				removed -= value;
			}
		}

		private void FireRemoved(AbstractMarker marker)
		{
            MarkerChangeEventHandler handlers = removed;
			if (handlers != null)
				handlers(this, new MarkerChangeEventArgs(marker));
		}

        private MarkerMoveEventHandler moved;
		public event MarkerMoveEventHandler Moved
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				moved += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				moved -= value;
			}
		}

		private void FireMoved(MarkerMoveEventArgs e)
		{
            MarkerMoveEventHandler handlers = moved;
			if (handlers != null)
				handlers(this, e);
		}

        private MarkerChangeEventHandler repaintRequest;
		public event MarkerChangeEventHandler RepaintRequest
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				repaintRequest += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				repaintRequest -= value;
			}
		}

		private void FireRepaintRequest(MarkerChangeEventArgs e)
		{
            MarkerChangeEventHandler handlers = repaintRequest;
			if (handlers != null)
				handlers(this, e);
		}
        #endregion

        #region Event Handlers
        private void marker_CoordinatesChanged(object sender, MarkerMoveEventArgs e)
		{
			// Only marks both indexes unsorted; the next index read re-sorts, so the marker is
			// then found by its new coordinates.
			startIndex.Refresh((AbstractMarker)sender);
			endIndex.Refresh((AbstractMarker)sender);
		}

		private void marker_Moved(object sender, MarkerMoveEventArgs e)
		{
			// Re-raised with the same arguments, with this set as sender.
			FireMoved(e);
		}

		private void marker_RepaintRequest(object sender, MarkerChangeEventArgs e)
		{
			FireRepaintRequest(e);
		}

		private void groupActivator_AutoRemoveRequest(object sender, MarkerChangeEventArgs e)
		{
			// Goes through the public Remove, which takes the writer lock; markers this set does
			// not hold are skipped because IndexOf misses them.
			Remove(e.Marker);
		}
		#endregion
	}
}
