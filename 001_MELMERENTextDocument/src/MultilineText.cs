/*
 * Keeps a whole text in one buffer controller, GapTextBuffer by default, while a LineTracker
 * records where each line starts. Callers address text as line and character coordinates; these
 * are turned into buffer offsets through the tracked line offsets before the buffer is read or
 * edited. In the other direction, the buffer's Changing and Changed events carry offsets, which
 * are translated back to coordinates and re-raised: Changing before an edit, then PriorityChanged
 * followed by Changed after it. The tracker is given the buffer's lock, so the text, buffer and
 * lines share one reader/writer lock.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Multiline implementation of the IText interface. The text is held in a text buffer
	/// and each line is tracked by the line tracker.
	/// </summary>
	public class MultilineText : IText, ITextLineCollection, ISynchronized, ILineSectionFactory
	{
		public MultilineText() : this( new ReaderWriterLock() ) {}

		public MultilineText( ILineDelimiterService lineDelimiterService ) : this( new ReaderWriterLock(), lineDelimiterService ) {}

		public MultilineText( IReaderWriterLock syncLock )
			: this( new GapTextBuffer( syncLock ), EnvironmentLineDelimiterService.Instance)
		{
		}

		public MultilineText( IReaderWriterLock syncLock, ILineDelimiterService lineDelimiterService )
			: this( new GapTextBuffer( syncLock ), lineDelimiterService )
		{
		}

		public MultilineText( ITextBufferController textBuffer, ILineDelimiterService lineDelimiterService )
		{
			if (textBuffer == null)
				throw new ArgumentNullException( "textBuffer" );
			if ( lineDelimiterService == null )
				throw new ArgumentNullException( "lineDelimiterService" );

			this.textBuffer = textBuffer;
			this.lineDelimiterService = lineDelimiterService;
			// textBuffer must be assigned first because SyncLock reads the buffer's lock. Passing
			// this as the factory makes the tracker build its lines through Create at the end of
			// this class.
			lineTracker = new LineTracker( SyncLock, this, lineDelimiterService );

			// These handlers keep the line tracker and the coordinate events in step with every
			// change made to the buffer.
			this.textBuffer.Changing += textBuffer_Changing;
			this.textBuffer.Changed += textBuffer_Changed;
		}


		public IReaderWriterLock SyncLock => textBuffer.SyncLock;


		public string Contents
		{
			get
			{
				return textBuffer.Text;
			}
			set
			{
				textBuffer.Text = value;
			}
		}

		public int Length => textBuffer.Length;

		public ITextLineCollection Lines => this;

		/// <summary>
		/// This returns the service given to the constructor, the one the line tracker uses.
		/// </summary>
		public ILineDelimiterService LineDelimiterFinder => lineDelimiterService;

		/// <exception cref="ArgumentOutOfRangeException">is thrown, if the coordinates are outside the document.</exception>
		public string Substring( TextCoordinates start, TextCoordinates end )
		{
			using ( SyncLock.AcquireReader() )
			{
				LineSection line;

				// Short-circuiting assigns line only once the line index is known to be valid. The
				// character may be at most ContentLength, so a position can sit at the end of a
				// line's content but not inside its delimiter.
				if ( start.Line < 0 || start.Character < 0 || start.Line >= lineTracker.Count || start.Character > ( line = lineTracker[ start.Line ] ).ContentLength )
					throw new ArgumentOutOfRangeException( "start" );
				int s = line.Offset + start.Character;

				if ( end.Character < 0 || end < start || end.Line >= lineTracker.Count || end.Character > ( line = lineTracker[ end.Line ] ).ContentLength )
					throw new ArgumentOutOfRangeException( "end" );
				int e = line.Offset + end.Character;

				return textBuffer.Substring( s, e - s );
			}
		}

		/// <exception cref="ArgumentOutOfRangeException">is thrown, if the coordinates are outside the document.</exception>
		public int SubstringLength( TextCoordinates start, TextCoordinates end )
		{
			using ( SyncLock.AcquireReader() )
			{
				LineSection line;

				if ( start.Line < 0 || start.Character < 0 || start.Line >= lineTracker.Count || start.Character > ( line = lineTracker[ start.Line ] ).ContentLength )

					throw new ArgumentOutOfRangeException( "start" );
				int s = line.Offset + start.Character;

				if ( end.Character < 0 || end < start || end.Line >= lineTracker.Count || end.Character > ( line = lineTracker[ end.Line ] ).ContentLength )
					throw new ArgumentOutOfRangeException( "end" );
				int e = line.Offset + end.Character;

				// Validates exactly as Substring does, but returns only the distance between the
				// two offsets without reading the buffer.
				return e - s;
			}
		}

		/// <exception cref="ArgumentOutOfRangeException">is thrown, if the coordinates are outside the document.</exception>
		public void Replace( TextCoordinates start, TextCoordinates end, string withText )
		{
			// Keeping the writer lock across validation and the buffer edit stops line offsets
			// from shifting between the two steps.
			using ( SyncLock.AcquireWriter() )
			{
				LineSection line;

				if ( start.Line < 0 || start.Character < 0 || start.Line >= lineTracker.Count || start.Character > ( line = lineTracker[ start.Line ] ).ContentLength )
					throw new ArgumentOutOfRangeException( "start" );
				int s = line.Offset + start.Character;

				if ( end.Character < 0 || end < start || end.Line >= lineTracker.Count || end.Character > ( line = lineTracker[ end.Line ] ).ContentLength )
					throw new ArgumentOutOfRangeException( "end" );
				int e = line.Offset + end.Character;

				// The line tracker is not updated here; that happens in textBuffer_Changed when
				// the buffer reports the change.
				textBuffer.Replace( s, e - s, withText );
			}
		}

		/// <exception cref="ArgumentOutOfRangeException">is thrown, if the coordinates are outside the document.</exception>
		public void Replace( TextCoordinates start, TextCoordinates end, string withText, out TextCoordinates newEnd )
		{
			using ( SyncLock.AcquireWriter() )
			{
				// newEndCoords is written by textBuffer_Changed during the nested Replace. Holding
				// this lock until it is read stops another replace from overwriting the value
				// first.
				lock ( newEndCoordsLock )
				{
					Replace( start, end, withText );
					newEnd = newEndCoords;
				}
			}
		}

		/// <summary>
		/// Shared between this overload of Replace and textBuffer_Changed to pass the end of the
		/// newly inserted text.
		/// </summary>
		internal object newEndCoordsLock = new object();
		internal TextCoordinates newEndCoords = TextCoordinates.Zero;

		/// <summary>
		/// Occurs before a replace operation.
		/// </summary>
		public event TextChangingEventHandler Changing;

		/// <summary>
		/// Occurs after a replace operation, before the Changed event.
		/// </summary>
		public event TextReplaceEventHandler PriorityChanged;

		/// <summary>
		/// Occurs after a replace operation, after the PriorityChanged event.
		/// </summary>
		public event TextReplaceEventHandler Changed;

		public ITextBufferController TextBuffer => textBuffer;

		private void FireChanged( TextCoordinates start, TextCoordinates end, TextCoordinates newEnd )
		{
			TextReplaceEventArgs e = new TextReplaceEventArgs( start, end, newEnd );
			// Both event lists receive the same arguments object, and PriorityChanged handlers
			// always run first.
			TextReplaceEventHandler handler = PriorityChanged;
			if ( handler != null ) handler( this, e );
			handler = Changed;
			if ( handler != null ) handler( this, e );
		}


		private readonly ITextBufferController textBuffer;
		private readonly LineTracker lineTracker;
		private readonly ILineDelimiterService lineDelimiterService;


		private void textBuffer_Changing( object sender, TextBufferChangeEventArgs e )
		{
			TextChangingEventHandler handler = Changing;
			// Offsets are translated only when someone is listening. The tracker still reflects
			// the text before the edit, so the old range maps correctly.
			if ( handler != null )
			{
				TextCoordinates start, end;
				int lineNum, pos;

				using ( lineTracker.SyncLock.AcquireReader() )
				{
					lineTracker.TranslateOffset( e.AtOffset, out lineNum, out pos );
					start = new TextCoordinates( lineNum, pos );

					lineTracker.TranslateOffset( e.AtOffset + e.Length, out lineNum, out pos );
					end = new TextCoordinates( lineNum, pos );
				}

				handler( this, new TextChangingEventArgs( start, end, e.ReplacedWith ) );
			}
		}

		private void textBuffer_Changed( object sender, TextBufferChangeEventArgs e )
		{
			TextCoordinates start, end, newEnd;
			int lineNum, pos;

			// A writer lock is needed because the tracker is modified below.
			using ( lineTracker.SyncLock.AcquireWriter() )
			{
				// Start and end are translated before the tracker is updated, since the old end
				// offset may map to a different line afterwards.
				lineTracker.TranslateOffset( e.AtOffset, out lineNum, out pos );
				start = new TextCoordinates( lineNum, pos );

				lineTracker.TranslateOffset( e.AtOffset + e.Length, out lineNum, out pos );
				end = new TextCoordinates( lineNum, pos );

				lineTracker.Replace( e.AtOffset, e.Length, e.ReplacedWith );

				// The new end comes from the updated tracker. For example, replacing 3 characters
				// at offset 5 with a 5-character text puts the new end at offset 10.
				lineTracker.TranslateOffset( e.AtOffset + e.ReplacedWith.Length, out lineNum, out pos );
				newEnd = new TextCoordinates( lineNum, pos );

				lock ( newEndCoordsLock )
					newEndCoords = newEnd;
			}

			// The events are raised after the tracker's lock acquisition has been released.
			FireChanged( start, end, newEnd );
		}


		int ITextLineCollection.Count => lineTracker.Count;

		/// <summary>
		/// The cast relies on the tracker having built its sections through Create below.
		/// </summary>
		ITextLine ITextLineCollection.this[ int index ] => (MultilineTextLine) lineTracker[ index ];

		LineSection ILineSectionFactory.Create( LineTracker lineTracker )
		{
			return new MultilineTextLine( lineTracker, this );
		}
	}
}
