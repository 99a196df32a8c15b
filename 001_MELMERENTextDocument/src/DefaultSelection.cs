using System;
using System.Drawing;

using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	///     An default implementation of <see cref="ISelection" />.<br />
	///     Thread safety officially guaranteed.
	/// </summary>
	public class DefaultSelection : ISelection
	{
		/// <summary>
		///     The text colors of a selection.
		/// </summary>
		public static readonly TextColorConfiguration SelectionConfiguration = new TextColorConfiguration(SystemColors.HighlightText, SystemColors.Highlight);

		#region Definition of custom object

		/// <summary>
		/// Marker that paints the selection in system highlight colors; it starts empty at the
		/// origin and is moved by Select.
		/// </summary>
		private class SelectionMarker : ColorOverridingMarker
		{
			/// <summary>
			/// The z-order 32000 is passed so the selection is layered by the marker group relative
			/// to other markers, which default to 0.
			/// </summary>
			public SelectionMarker(IMarkerGroup group)
				: base(group, TextCoordinates.Zero, TextCoordinates.Zero, 32000, SelectionConfiguration)
			{
			}

			/// <summary>
			/// Reported as outer so the marker group treats the selection differently from ordinary
			/// markers at its boundaries.
			/// </summary>
			public override bool Outer { get { return true; } }
		}

		#endregion

		#region Constructors

		/// <summary>
		///		Initializes a new instance.
		/// </summary>
		/// <param name="syncLock">The thread synchronization lock to use internally.</param>
		/// <exception cref="ArgumentNullException">
		///		The argument <paramref name="syncLock" /> is <b>null</b>.
		/// </exception>
		public DefaultSelection(IReaderWriterLock syncLock)
		{
			// Every property and method takes this lock, so a missing lock would fail only later
			// on first use.
			if (syncLock == null) throw new ArgumentNullException("syncLock");
			this.syncLock = syncLock;

			// The delegates are built once and kept so the same instances can be unsubscribed when
			// the document changes.
			marker_CoordinatesChanging_Handler = new MarkerMoveEventHandler(marker_CoordinatesChanging);
			marker_CoordinatesChanged_Handler = new MarkerMoveEventHandler(marker_CoordinatesChanged);
		}

		#endregion

		#region Class data
		private readonly IReaderWriterLock syncLock;
		private bool virtualSpaceEnabled;

		private Document document;
		private SelectionMarker marker;

		/// <summary>
		/// True when the caller's anchor lies after the other end; the marker always stores Start
		/// &lt;= End, so From and To swap their reads.
		/// </summary>
		private bool twisted;
		#endregion

		#region Public properties

		/// <summary>
		///     Gets or sets whether the selection can be created outside the text range.
		/// </summary>
		public bool VirtualSpaceEnabled
		{
			get
			{
				using (SyncLock.AcquireReader()) return virtualSpaceEnabled;
			}
			set
			{
				// The writer lock is held across the flag change and the reselect so no reader
				// sees the new flag with old clipping.
				using (SyncLock.AcquireWriter())//required to perform select
				{
					if (virtualSpaceEnabled != value)
					{
						virtualSpaceEnabled = value;
						if (document != null)
							Select(From, To);//reapply current selection
					}
				}
			}
		}

		/// <summary>
		///		Gets, or sets the <see cref="Document">document</see> to be associated with this instance.
		/// </summary>
		/// <value>
		///		Any associated <see cref="Document">document</see>.
		/// </value>
		public Document Document
		{
			get
			{
				using (SyncLock.AcquireReader()) return document;
			}
			set
			{
				using (SyncLock.AcquireWriter()) _setDocument(value);
			}
		}

		/// <summary>
		///		Gets the <see cref="Threading.IReaderWriterLock" />, used to synchronize thread access on the current instance.
		/// </summary>
		/// <value>
		///		The read/write thread synchronization lock being used internally.
		/// </value>
		public IReaderWriterLock SyncLock { get {return syncLock;} }

		/// <summary>
		///		Gets the logical text coordinates of the first marked character.
		/// </summary>
		/// <value>
		///		The numbers of line and character of the first marked character.
		/// </value>
		public TextCoordinates Start
		{
			get
			{
				using (SyncLock.AcquireReader())
					return marker != null ? marker.Start : TextCoordinates.Zero;
			}
		}

		/// <summary>
		///		Gets the logical text coordinates of the last marked character.
		/// </summary>
		/// <value>
		///		The numbers of line and character of the last marked character.
		/// </value>
		public TextCoordinates End
		{
			get
			{
				using (SyncLock.AcquireReader())
					return marker != null ? marker.End : TextCoordinates.Zero;
			}
		}

		/// <summary>
		///		Gets or sets the logical text coordinates of the anchor of this instance.
		/// </summary>
		/// <value>
		///		The numbers of line and character of the starting or ending character.
		///		If the value is <c>default(TextCoordinates)</c>, this instance is meaningless.
		/// </value>
		/// <remarks>
		///		The property <see cref="From" /> regards the anchor as the starting character,
		///		while the property <see cref="To" /> regards the otherwise as the ending character.
		///		If the anchor is shifted to the ending character by <see cref="Select" />
		///		or <see cref="SelectAll" />, <see cref="From" /> and <see cref="To" />
		///		will be exchanged incidently.
		/// </remarks>
		public TextCoordinates From
		{
			get
			{
				using (SyncLock.AcquireReader())
					return marker != null ? twisted ? marker.End : marker.Start : TextCoordinates.Zero;
			}
			set
			{
				// Keeps the current To and re-runs the full clipping and ordering in Select.
				using (SyncLock.AcquireWriter()) Select(value, To);
			}
		}

		/// <summary>
		///		Gets or sets the logical text coordinates of the ending character of this instance.
		/// </summary>
		/// <value>
		///		The numbers of line and character of the ending or starting character.
		///		If the value is <c>default(TextCoordinates)</c>, this instance is meaningless.
		/// </value>
		/// <remarks>
		///		The property <see cref="From" /> regards the anchor as the starting character,
		///		while the property <see cref="To" /> regards the otherwise as the ending character.
		///		If the anchor is shifted to the ending character by <see cref="Select" />
		///		or <see cref="SelectAll" />, <see cref="From" /> and <see cref="To" />
		///		will be exchanged incidently.
		/// </remarks>
		public TextCoordinates To
		{
			get
			{
				using (SyncLock.AcquireReader())
					return marker != null ? twisted ? marker.Start : marker.End : TextCoordinates.Zero;
			}
			set
			{
				// Keeps the current From; if the new To lies before it, twisted flips and From
				// reads the marker's End.
				using (SyncLock.AcquireWriter()) Select(From, value);
			}
		}

		/// <summary>
		///		Gets whether nothing is selected.
		/// </summary>
		public bool IsEmpty { get { using (SyncLock.AcquireReader()) return marker != null ? marker.Start == marker.End : true; } }

		#endregion

		#region Public members

		/// <summary>
		///		Makes the current selection using the anchor and the ending character.
		/// </summary>
		/// <param name="from">
		///		The logical coordinates corresponding to either the anchor, or the ending character.
		///		The operator <see cref="Select" /> shifts to the starting character if needed.
		/// </param>
		/// <param name="to">
		///		The logical coordinates corresponding to either the ending, or the starting character.
		///		The operator <see cref="Select" /> shifts to the starting character if needed.
		///		If the application should be aware of the virtual space,
		///		it must specify <see cref="VirtualSpaceEnabled" /> as <c>true</c>.
		/// </param>
		/// <exception cref="InvalidOperationException">
		///		No <see cref="Document">document</see> is associated with this instance.
		/// </exception>
		public void Select(TextCoordinates from, TextCoordinates to)
		{
			using (SyncLock.AcquireWriter())
			{
				if (document == null) throw new InvalidOperationException();
				// The document lock is taken after the selection lock; other paths taking them in
				// reverse order could deadlock.
				using (document.SyncLock.AcquireWriter())
				{
					#region Transit several parameters

					// Lines are always clipped to the document; characters are clipped only
					// without virtual space, where only negatives become 0.
					from = document.ClipLine(from);
					if (!virtualSpaceEnabled)
						from = document.ClipCharacter(from);
					else if (from.Character < 0)
						from.Character = 0;

					to = document.ClipLine(to);
					if (!virtualSpaceEnabled)
						to = document.ClipCharacter(to);
					else if (to.Character < 0)
						to.Character = 0;

					#endregion Transited well

					// The marker needs Start <= End, so a backward range is stored swapped and the
					// direction kept in twisted.
					twisted = from > to;
					if (twisted)
						marker.Move(to, from);
					else
						marker.Move(from, to);

					// An empty selection is removed from the effects so it paints nothing; a
					// non-empty one is added again after each move.
					if (marker.Start != marker.End)
						document.Effects.Add(marker);
					else
						document.Effects.Remove(marker);
				}
			}
		}

		/// <summary>
		///		Selects whole of the text managed by the <see cref="Document">document</see> associated.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		///		No <see cref="Document">document</see> is associated with this instance.
		/// </exception>
		public void SelectAll()
		{
			using (SyncLock.AcquireWriter())
			{
				if (document == null) throw new InvalidOperationException();
				using (document.SyncLock.AcquireWriter())
				{
					var lines = document.Text.Lines;
					// Assumes at least one line; a text with zero lines would make lastLine -1 and
					// the indexer fail.
					int lastLine = lines.Count - 1;
					// Selects from the origin to the end of the last line, e.g. 3 lines with the
					// last 7 long gives (0,0)-(2,7).
					Select(TextCoordinates.Zero,
						new TextCoordinates(lastLine, lines[lastLine].Length));
				}
			}
		}

		/// <summary>
		///     Removes the current selection.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		///		No <see cref="Document">document</see> is associated with this instance.
		/// </exception>
		public void Deselect()
		{
			using (SyncLock.AcquireWriter())
			{
				if (document == null) throw new InvalidOperationException();
				using (document.SyncLock.AcquireWriter())
				using (marker.SyncLock.AcquireWriter())
				{
					// Removed from the effects before collapsing, so the move never needs to
					// repaint a visible selection.
					document.Effects.Remove(marker);

					TextCoordinates coords = marker.Start;
					// Collapses at Start, so the caret position after deselecting is the earlier
					// end whatever twisted was.
					marker.Move(coords, coords);
				}
			}
		}

		/// <summary>
		///     Occurs when the current selection became changed.
		/// </summary>
		public event EventHandler Changed;

		#endregion

		#region Private utilities

		/// <summary>
		/// Snapshot of the field so the null check and the return see the same document.
		/// </summary>
		private Document _getDocument()
		{
			var doc = document;
			if (doc == null) throw new InvalidOperationException();
			return doc;
		}

		/// <summary>
		/// Called under the writer lock; a fresh marker is made per document because it is bound to
		/// that document's marker group.
		/// </summary>
		private void _setDocument(Document value)
		{
			if (!ReferenceEquals(document, value))
			{
				if (document != null)
				{
					// Handlers are unhooked and the marker dropped so the old document no longer
					// raises Changed on this selection.
					marker.CoordinatesChanging -= marker_CoordinatesChanging_Handler;
					marker.CoordinatesChanged -= marker_CoordinatesChanged_Handler;
					document.Effects.Remove(marker);
					marker = null;
				}
				document = value;
				if (document != null)
				{
					marker = new SelectionMarker(document.MarkerGroup);
					marker.CoordinatesChanging += marker_CoordinatesChanging_Handler;
					marker.CoordinatesChanged += marker_CoordinatesChanged_Handler;
				}
			}
		}

		/// <summary>
		/// Runs from the marker's own move and takes the locks itself, so document and marker are
		/// read under the selection lock first.
		/// </summary>
		private void marker_CoordinatesChanging(object sender, MarkerMoveEventArgs e)
		{
			Document doc;
			AbstractMarker mk;
			using (SyncLock.AcquireReader())
			{
				doc = _getDocument();
				mk = marker;
			}

			using (doc.SyncLock.AcquireWriter())
			using (mk.SyncLock.AcquireWriter())
			{
				// Exclude the marker from the tree in advance to suppress effect clash when necessary

				if (mk.Start == mk.End)
				{
					// An empty marker is taken out of the effects before it moves so it never
					// overlaps other effects while being resized.
					doc.Effects.Remove(mk);
					return;
				}
			}
		}

		#endregion Private utilities

		#region Private event handlers

		private readonly MarkerMoveEventHandler marker_CoordinatesChanging_Handler;
		private readonly MarkerMoveEventHandler marker_CoordinatesChanged_Handler;

		/// <summary>
		/// Copied to a local so a handler unsubscribed on another thread cannot null the event
		/// between the check and the call.
		/// </summary>
		private void marker_CoordinatesChanged(object sender, MarkerMoveEventArgs e)
		{
			var myChanged = Changed;
			if (myChanged != null)
				myChanged(this, EventArgs.Empty);
		}
		#endregion
	}
}
