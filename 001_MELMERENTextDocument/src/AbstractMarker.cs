using System;
using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides a default implementation for the <see cref="IMarker"/> interface. Derive this class for implementing a custom marker.
	/// </summary>
	public abstract class AbstractMarker:
		ITextPoint, ISynchronized, IMarkerEffect
	{
		private readonly IMarkerGroup			group;
		private TextCoordinates					start,
												end;
		private int								zOrder;

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractMarker"/> class using the specified <see cref="IMarkerGroup"/> instance.
		/// </summary>
		/// <param name="group">The parent <see cref="IMarkerGroup"/> instance.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is a null reference.</exception>
		public AbstractMarker(IMarkerGroup group):
			this(group, TextCoordinates.Zero, TextCoordinates.Zero, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AbstractMarker"/> class using the specified <see cref="IMarkerGroup"/> instance and the start and end coordinates.
		/// </summary>
		/// <param name="group">The parent marker group.</param>
		/// <param name="start">The start coordinates annotated by this instance.</param>
		/// <param name="end">The end coordinates annotated by this instance.</param>
		/// <param name="zOrder">The Z-order priority of this instance.</param>
		/// <exception cref="ArgumentNullException"><paramref name="group"/> is a null reference.</exception>
		public AbstractMarker(IMarkerGroup group, TextCoordinates start, TextCoordinates end, int zOrder)
		{
			if (group == null)
			{
				throw new ArgumentNullException("group");
			}

			this.group = group;
			this.start = start;
			this.end   = end;
			this.zOrder= zOrder;
		}

		

		#endregion

		#region ISynchronized Members

		/// <summary>
		/// Gets the <see cref="IReaderWriterLock"/> instance associated with this <see cref="AbstractMarker"/> instance.
		/// </summary>
		public IReaderWriterLock SyncLock
		{
			// Markers share their group's lock, so one marker's writer lock blocks readers of the
			// whole group.
			get { return this.group.SyncLock; }
		}

		#endregion

		#region IMarker Members

		/// <summary>
		/// Gets the marker group associated with this marker.
		/// </summary>
		public IMarkerGroup Group
		{
			get { return group; }
		}

		/// <summary>
		/// Gets a value that specifies how sensitive this marker reacts on keyboard events.
		/// </summary>
		public virtual MarkerSensitivity Sensitive
		{
			get { return MarkerSensitivity.None; }
		}

		/// <summary>
		/// Gets a value that defines whether this marker "eats" zero-width text insertions/deletions at its borders or not.
		/// </summary>
		public virtual bool Elastic
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value that specifies whether the check for encompassment of a coordinate pair should include the start and end position of this marker or exclude it.
		/// </summary>
		public virtual bool Outer
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the start coordinates of this marker.
		/// </summary>
		public TextCoordinates Start
		{
			get
			{
				TextCoordinates	curValue;

				// TextCoordinates is copied under the reader lock so Line and Character are read
				// as a consistent pair.
				using (this.SyncLock.AcquireReader())
				{
					curValue = this.start;
				}
				
				return curValue;
			}
			set
			{
				using (this.SyncLock.AcquireWriter())
				{
					// The writer lock is taken here and again inside Move, so the lock must allow
					// a thread to re-enter it.
					this.Move(value, this.end);					
				}
			}
		}

		/// <summary>
		/// Gets or sets the end coordinates of this marker.
		/// </summary>
		public TextCoordinates End
		{
			get
			{
				TextCoordinates	curValue;

				using (this.SyncLock.AcquireReader())
				{
					curValue = this.end;
				}
				
				return curValue;
			}
			set
			{
				using (this.SyncLock.AcquireWriter())
				{
					this.Move(this.start, value);					
				}
			}
		}

		/// <summary>
		/// Gets a Z-order value that defines which of two markers takes priority.
		/// </summary>
		public int ZOrder
		{
			get { return this.zOrder; }
		}

		/// <summary>
		/// Moves this marker to another position.
		/// </summary>
		/// <param name="start">The new start coordinates.</param>
		/// <param name="end">The new end coordinates.</param>
		public void Move(TextCoordinates start, TextCoordinates end)
		{
			this.Move(start, end, false);
		}

		/// <summary>
		/// Moves this marker to another position, optionally without triggering the Moved event.
		/// </summary>
		/// <param name="start">The new start coordinates.</param>
		/// <param name="end">The new end coordinates.</param>
		/// <param name="silent">True to suppress the Moved event.</param>
		public void Move(TextCoordinates start, TextCoordinates end, bool silent)
		{
			// Only the end's Character is checked, because start <= end already keeps end.Line at
			// or above start.Line, which cannot be negative.
			if (start.Line < 0 || start.Character < 0) throw new ArgumentOutOfRangeException("start");
			// Zero-width markers (start equal to end) are allowed; a reversed range is rejected.
			if (end.Character < 0 || start > end) throw new ArgumentOutOfRangeException("end");

			MarkerMoveEventArgs	e = null;

			using (this.SyncLock.AcquireWriter())
			{
				// Setting the same coordinates again raises no events at all.
				if (this.start != start || this.end   != end)
				{
					e = new MarkerMoveEventArgs(this, this.start, this.end, start, end);
					
					// Handlers run while the writer lock is held, so they must not wait on another
					// thread that needs this group's lock.
					this.FireCoordinatesChanging(e);

					this.start = start;
					this.end   = end;

					this.FireCoordinatesChanged(e);

					// Silent moves still raise CoordinatesChanging and CoordinatesChanged; only
					// Moved is suppressed.
					if (!silent) 
					{
						this.FireMoved(e);
					}
				}
			}
		}


		/// <summary>
		/// Occurs when the document coordinates of this marker are about to change.
		/// </summary>
		/// <remarks>The coordinates are guranteed not to be invalid. Call the Cancel method of <see cref="MarkerMoveEventArgs"/> to cancel the operation.</remarks>
		public event MarkerMoveEventHandler CoordinatesChanging;
		/// <summary>
		/// Occurs when this marker has been changed.
		/// </summary>
		public event MarkerMoveEventHandler CoordinatesChanged;
		/// <summary>
		/// Occurs after this marker has been moved.
		/// </summary>
		public event MarkerMoveEventHandler Moved;		
		///<summary>
		/// Occurs after the text line collection has been changed and repaint requested for this marker.
		///</summary>
		public event MarkerChangeEventHandler RepaintRequest;

		/// <summary>
		/// Invokes the RepaintRequest event.
		/// </summary>
		/// <remarks>Call this method in order to tell the text line collection that this marker needs to be repainted (t.i. there have been some changes but this marker has not been explicitly moved).</remarks>
		protected void InvokeRepaintRequest()
		{
			this.FireRepaintRequest(new MarkerChangeEventArgs(this));
		}

		#endregion

		#region IMarkerEffect Members

	    /// <summary>
	    /// When overridden in a derived class, gets called when this marker becomes active, t.i. when the caret bumps into it.
	    /// </summary>
	    /// <remarks>The thread will at this point have acquired a lock on the marker, its group and the text line collection to which they belong.</remarks>
	    protected internal virtual void OnActivated()
		{}
		
		/// <summary>
		/// When overridden in a derived class, gets called when this marker becomes inactive, t.i. when the caret bumps out of it.
		/// </summary>
		/// <remarks>The thread will at this point have acquired a lock on the marker, its group and the text line collection to which they belong.</remarks>
		protected internal virtual void OnDeactivated()
		{
		}

		#endregion

		private void FireCoordinatesChanging(MarkerMoveEventArgs e)
		{
			if (this.CoordinatesChanging != null)
			{
				this.CoordinatesChanging(this, e);
			}

			// The marker's own event is raised first, then the ITextPoint copy of it.
			this.FireITextPointCoordinatesChanging(e);
		}

		private void FireCoordinatesChanged(MarkerMoveEventArgs e)
		{
			if (this.CoordinatesChanged != null)
			{
				this.CoordinatesChanged(this, e);
			}

			this.FireITextPointCoordinatesChanged(e);
		}

		private void FireMoved(MarkerMoveEventArgs e)
		{
			if (this.Moved != null)
			{
				this.Moved(this, e);
			}
		}

		private void FireRepaintRequest(MarkerChangeEventArgs e)
		{
			if (this.RepaintRequest != null)
			{
				this.RepaintRequest(this, e);
			}

			this.FireITextPointInformationChanged(e);
		}

		#region ITextPoint Members		

		TextCoordinates ITextPoint.Coordinates
		{
			// As an ITextPoint a marker is the point at its start; a change to End alone still
			// fires the point events, with old and new start equal.
			get { return this.Start; }
		}		

		event TextPointCoordinatesEventHandler ITextPoint.CoordinatesChanging
		{
			add { this.iTextPoint_CoordinatesChanging += value; }
			remove { this.iTextPoint_CoordinatesChanging -= value; }
		}

		event TextPointCoordinatesEventHandler ITextPoint.CoordinatesChanged
		{
			add { this.iTextPoint_CoordinatesChanged += value; }
			remove { this.iTextPoint_CoordinatesChanged -= value; }
		}

		event TextPointChangeEventHandler ITextPoint.InformationChanged
		{
			add { this.iTextPoint_InformationChanged += value; }
			remove { this.iTextPoint_InformationChanged -= value; }
		}

		private TextPointCoordinatesEventHandler	iTextPoint_CoordinatesChanging,
													iTextPoint_CoordinatesChanged;
		private TextPointChangeEventHandler			iTextPoint_InformationChanged;

		private void FireITextPointCoordinatesChanging(MarkerMoveEventArgs e)
		{
			if (this.iTextPoint_CoordinatesChanging != null)
			{
				// Only the start coordinates are passed on, matching the single point this
				// interface exposes.
				this.iTextPoint_CoordinatesChanging(this, new TextPointCoordinatesEventArgs(e.Marker, e.OldStart, e.NewStart));
			}
		}

		private void FireITextPointCoordinatesChanged(MarkerMoveEventArgs e)
		{
			if (this.iTextPoint_CoordinatesChanged != null)
			{
				this.iTextPoint_CoordinatesChanged(this, new TextPointCoordinatesEventArgs(e.Marker, e.OldStart, e.NewStart));
			}
		}

		private void FireITextPointInformationChanged(MarkerChangeEventArgs e)
		{
			if (this.iTextPoint_InformationChanged != null)
			{
				this.iTextPoint_InformationChanged(this, new TextPointChangeEventArgs(e.Marker));
			}
		}

		#endregion
    }	
}
