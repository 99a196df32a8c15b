using System;
using System.Security.Permissions;

using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Default implementation of a text document.
	/// </summary>
	public class Document : ISynchronized
	{
		public Document()
			: this( new ReaderWriterLock() )
		{
		}

		public Document( IReaderWriterLock syncLock )
			: this( new MultilineText( syncLock ) )
		{
		}

		public Document( IUndoRedoBufferCreator undoRedoBufferCreator )
			: this( new ReaderWriterLock(), undoRedoBufferCreator )
		{
		}

		public Document( IReaderWriterLock syncLock, IUndoRedoBufferCreator undoRedoBufferCreator )
			: this( new MultilineText( syncLock ), undoRedoBufferCreator )
		{
		}

		public Document( IText text ) : this( text, AbstractUndoRedoBufferCreator.Default ) {}

		public Document( IText text, IUndoRedoBufferCreator undoRedoBufferCreator )
		{
			if ( text == null ) throw new ArgumentNullException( "text" );
			if ( undoRedoBufferCreator == null ) throw new ArgumentNullException( "undoRedoBufferCreator" );

			this.text = text;
			// The marker group must exist before the marker set and folding manager, which both
			// take it.
			DefaultMarkerGroup markerGroup = new DefaultMarkerGroup( this );
			this.markerGroup = markerGroup;
			this.effects = new DefaultMarkerSet( markerGroup );
			this.foldingManager = new DefaultFoldingManager( markerGroup );
			this.commentStrategy = CSharpCommentStrategy.Instance;
			// The handler is attached before the undo buffer is made, so the controller never sees
			// a text whose edits skip markers.
			this.text.Changed += text_Changed;
			this.undoRedoBuffer = undoRedoBufferCreator.CreateController( this );
		}

		void text_Changed( object sender, TextReplaceEventArgs e )
		{
			// Folding takes a stamp before markers move and gets it back afterwards; this order
			// must be kept, since the folding manager works from marker positions.
			object stampFolding = foldingManager.Replacing( e.Start, e.End, e.NewEnd );
			markerGroup.Replace( e.Start, e.End, e.NewEnd );
			foldingManager.Replaced( e.Start, e.End, e.NewEnd, stampFolding );
		}


		/// <summary>
		/// The synchronization object shared by the document and all its controllers.
		/// </summary>
		public IReaderWriterLock SyncLock { get { return text.SyncLock; } }


		/// <summary>
		/// The default number of characters a TAB character represents in a specific context.
		/// </summary>
		public static readonly int DefaultTabStop = 2;


		public IUndoRedoBufferController UndoRedoBufferController { get { return undoRedoBuffer; } }

		public int TabStop
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return tabStop;
			}
			set
			{
				// The event is raised while the writer lock is held; handlers run under it.
				using ( SyncLock.AcquireWriter() )
				{
					if ( tabStop != value )
					{
						tabStop = value;
						FireTabStopChanged();
					}
				}
			}
		}
		private int tabStop = DefaultTabStop;

		public IText Text { get { return text; } }

		public IMarkerGroup MarkerGroup { get { return markerGroup; } }

		public ICommentStrategy CommentStrategy { get { return commentStrategy; } }

		public IMarkerSet Effects { get { return effects; } }

		public IFoldingManager FoldingManager { get { return foldingManager; } }

		/// <summary>
		/// The folding manager also translates coordinates, because folded regions change where
		/// visible lines fall.
		/// </summary>
		public IDocumentCoordinatesTranslator CoordinatesTranslator { get { return foldingManager; } }


		/// <exception cref="ArgumentNullException"> is thrown, if <b>contents</b> is <b>null</b>. </exception>
		public void Load( string contents )
		{
			Load( contents, false );
		}

		/// <exception cref="ArgumentNullException"> is thrown, if <b>contentsReader</b> is <b>null</b>. </exception>
		public void Load( System.IO.TextReader contentsReader )
		{
			Load( contentsReader, false );
		}

		/// <exception cref="ArgumentNullException"> is thrown, if <b>contents</b> is <b>null</b>. </exception>
		public void Load( string contents, bool recordUndoRedoChange )
		{
			Load( contents, undoRedoBuffer, recordUndoRedoChange );
		}

		/// <exception cref="ArgumentNullException"> is thrown, if <b>contentsReader</b> is <b>null</b>. </exception>
		public void Load( System.IO.TextReader contentsReader, bool recordUndoRedoChange )
		{
			if ( contentsReader == null ) throw new ArgumentNullException( "contentsReader" );
			
			Load( contentsReader.ReadToEnd(), recordUndoRedoChange );
		}

		/// <exception cref="ArgumentNullException"> is thrown, if <b>useUndoRedoBuffer</b> 
		/// or <b>contents</b> is <b>null</b>.</exception>
		public void Load( string contents, IUndoRedoBufferController useUndoRedoBuffer )
		{
			if ( useUndoRedoBuffer == null ) throw new ArgumentNullException( "useUndoRedoBuffer" );
			
			Load( contents, useUndoRedoBuffer, true );
		}

		/// <exception cref="ArgumentNullException"> is thrown, if <b>useUndoRedoBuffer</b> 
		/// or <b>contentsReader</b> is <b>null</b>.</exception>
		public void Load( System.IO.TextReader contentsReader, IUndoRedoBufferController useUndoRedoBuffer )
		{
			if ( contentsReader == null ) throw new ArgumentNullException( "contentsReader" );
			if ( useUndoRedoBuffer == null ) throw new ArgumentNullException( "useUndoRedoBuffer" );
			
			Load( contentsReader.ReadToEnd(), useUndoRedoBuffer, true );
		}

		/// <exception cref="ArgumentNullException"> is thrown, if <b>contentsWriter</b> is <b>null</b>. </exception>
		public void Save( System.IO.TextWriter contentsWriter )
		{
			if ( contentsWriter == null ) throw new ArgumentNullException( "contentsWriter" );

			contentsWriter.Write( Text.Contents );
		}

		/// <returns>The number of virtual spaces placed, after line clipping has been applied.
		/// </returns>
		public int FilterVirtualSpace( ref TextCoordinates textCoords )
		{
			int lineLength;
			return FilterVirtualSpace( ref textCoords, out lineLength );
		}

		/// <returns>The number of virtual spaces placed, after line clipping has been applied.
		/// </returns>
		public int FilterVirtualSpace( ref TextCoordinates textCoords, out int lineLength )
		{
			int virtualSpaces;

			using ( SyncLock.AcquireReader() )
			{
				ITextLineCollection lines = text.Lines;

				// A line past the end counts its whole character index as virtual space and is
				// left on the same line; only the character is moved.
				if ( textCoords.Line < lines.Count )
				{
					ITextLine line = lines[ textCoords.Line ];
					lineLength = line.Length;
					if ( textCoords.Character <= line.Length ) virtualSpaces = 0;
					else
					{
						// For example character 10 on a 6-character line gives 4 virtual spaces
						// and moves the character to 6.
						virtualSpaces = textCoords.Character - line.Length;
						textCoords.Character = line.Length;
					}
				}
				else
				{
					virtualSpaces = textCoords.Character;
					textCoords.Character = lineLength = 0;
				}

			}

			return virtualSpaces;
		}

		/// <summary>
		/// Clips the character (TextCoordinates.Character) on a line-basis.
		/// </summary>
		public TextCoordinates ClipCharacter( TextCoordinates textCoords )
		{
			if ( textCoords.Character < 0 ) textCoords.Character = 0;
			else
			{
				using ( SyncLock.AcquireReader() )
				{
					ITextLineCollection lines = text.Lines;
					if ( textCoords.Line >= lines.Count ) textCoords.Character = 0;
					else
					{
						int lineLength = lines[ textCoords.Line ].Length;
						if ( textCoords.Character > lineLength )
							textCoords.Character = lineLength;
					}
				}
			}

			return textCoords;
		}

		/// <summary>
		/// Clips the line (TextCoordinates.Line) in the document.
		/// </summary>
		public TextCoordinates ClipLine( TextCoordinates textCoords )
		{
			using ( SyncLock.AcquireReader() )
			{
				ITextLineCollection lines = text.Lines;
				if ( textCoords.Line >= lines.Count )
				{
					textCoords.Line = lines.Count - 1;
					// With an empty document Count is 0, the line becomes -1 and the check below
					// returns Zero.
					textCoords.Character = textCoords.Line >= 0 ?
						lines[ textCoords.Line ].Length :
						0;
				}
			}

			// Negative lines are checked outside the lock because only the given coordinates are
			// read here.
			if ( textCoords.Line < 0 ) return TextCoordinates.Zero;
			return textCoords;
		}

		/// <summary>
		/// Clip the coordinates at the end of the document and clips the row at
		/// 0, 0 for the start of the document.
		/// </summary>
		/// <param name="textCoords">Coordinates to clip.</param>
		/// <returns>Clipped coordinates.</returns>
		public TextCoordinates ClipCoordinates( TextCoordinates textCoords )
		{
			// The outer reader lock keeps both clip steps on the same text snapshot.
			using ( SyncLock.AcquireReader() )
				return ClipCharacter( ClipLine( textCoords ) );
		}

		public TextCoordinates StartCoordinates { get { return TextCoordinates.Zero; } }

		public TextCoordinates EndCoordinates
		{
			get
			{
				using ( SyncLock.AcquireReader() )
				{
					ITextLineCollection lines = text.Lines;
					int caret = lines.Count;
					if ( caret > 0 )
					{
						caret--;
						return new TextCoordinates( caret, lines[ caret ].Length );
					}
					else return TextCoordinates.Zero;
				}
			}
		}

		public bool IsCoordinatesValid( TextCoordinates textCoords )
		{
			using ( SyncLock.AcquireReader() )
			{
				ITextLineCollection lines = text.Lines;

				if ( textCoords.Line >= lines.Count )
					return textCoords == TextCoordinates.Zero;
				if ( textCoords.Line < 0 || textCoords.Character < 0 )
					return false;

				return textCoords.Character <= lines[ textCoords.Line ].Length;
			}
		}

		/// <summary>
		/// Checks if line and character is outside the document. If yes,
		/// it is clipped at the nearest point.
		/// </summary>
		/// <param name="textCoords">The line and chactter index to check.</param>
		/// <returns>The clipped line and character index.</returns>
		public TextCoordinates ValidateCoordinates( TextCoordinates textCoords )
		{
			using ( SyncLock.AcquireReader() )
			{
				ITextLineCollection lines = text.Lines;

				if ( textCoords.Line >= lines.Count )
				{
					textCoords.Line = lines.Count - 1;
					if ( textCoords.Line < 0 ) return TextCoordinates.Zero;
					textCoords.Character = lines[ textCoords.Line ].Length;
					return textCoords;
				}
				if ( textCoords.Line < 0 ) return TextCoordinates.Zero;
				if ( textCoords.Character < 0 ) textCoords.Character = 0;
				else
				{
					int lineLength = lines[ textCoords.Line ].Length;
					if ( textCoords.Character > lineLength )
						textCoords.Character = lineLength;
				}
			}
			return textCoords;
		}

		/// <exception cref="System.InvalidOperationException"> is thrown, if the maximum number of calls to this method is exceeded.</exception>
		public void BeginMassiveChanges()
		{
			using ( SyncLock.AcquireWriter() )
			{
				// The counter is unsigned, so this stops it wrapping to zero and looking inactive.
				if ( massiveChangesCounter >= uint.MaxValue )
					throw new InvalidOperationException();

				++massiveChangesCounter;
				FireMassiveChangesNotification( new MassiveChangesEventArgs( MassiveChangesEvent.Begin ) );
			}
		}

		/// <exception cref="System.InvalidOperationException"> is thrown, if there has not been made a previous call to <see cref="BeginMassiveChanges"/>.</exception>
		public void EndMassiveChanges()
		{
			using ( SyncLock.AcquireWriter() )
			{
				// The check is at or below zero because the counter is unsigned and never
				// negative.
				if ( massiveChangesCounter <= 0 )
					throw new InvalidOperationException();

				--massiveChangesCounter;
				FireMassiveChangesNotification( new MassiveChangesEventArgs( MassiveChangesEvent.End ) );
			}
		}

		public bool MassiveChangesActive
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return massiveChangesCounter != 0;
			}
		}

		private void Load( string contents, IUndoRedoBufferController useUndoRedoBuffer, bool recordUndoRedoChange )
		{
			if ( contents == null ) throw new ArgumentNullException( "contents" );

			// Locks are taken text first, then effects, then the undo buffer; other writers must
			// keep this order to avoid deadlock.
			using ( SyncLock.AcquireWriter() )
				using ( effects.SyncLock.AcquireWriter() )
					using ( useUndoRedoBuffer != null ? useUndoRedoBuffer.SyncLock.AcquireWriter() : null )
					{
						// The whole load is wrapped as one massive change, and finally ends it
						// even if a replace throws.
						BeginMassiveChanges();
						try
						{
							// Effects are cleared first; their positions refer to text that is
							// about to be replaced.
							effects.Clear();
							if ( useUndoRedoBuffer == null )
								text.Contents = contents;

							else if ( recordUndoRedoChange )
							{
								// The old end and text are read before the replace, since
								// afterwards they describe the new contents.
								TextCoordinates start = StartCoordinates;
								TextCoordinates end = EndCoordinates;
								string replacedText = text.Contents;
								text.Contents = contents;
								// The caret is placed at the start both before and after, so undo
								// and redo leave it at the document start.
								TextCoordinates newEnd = StartCoordinates;

								useUndoRedoBuffer.Replacement(
									start, end, replacedText, EndCoordinates, contents,
									new ControllerState( start, start, start ),
									new ControllerState( newEnd, newEnd, newEnd ) );
							}
							else
							{
								text.Contents = contents;
								// Without recording, history refers to replaced text and is
								// dropped.
								useUndoRedoBuffer.Clear();
							}
							// Loaded is raised only when no step threw, and still inside the
							// massive-change bracket.
							FireLoaded( EventArgs.Empty );
						}
						finally
						{
							EndMassiveChanges();
						}
					}
		}

		private uint massiveChangesCounter = 0;

		/// <summary>
		/// Occurs after the document has been loaded successfully.
		/// </summary>
		public event EventHandler Loaded;

		private void FireLoaded( EventArgs e )
		{
			EventHandler handler = Loaded;
			if ( handler != null ) handler( this, e );
		}

		/// <summary>
		/// Occurs after the TabStop property has been changed.
		/// </summary>
		public event EventHandler TabStopChanged;

		private void FireTabStopChanged()
		{
			EventHandler handler = TabStopChanged;
			if ( handler != null ) handler( this, EventArgs.Empty );
		}

		/// <summary>
		/// Occurs after <see cref="BeginMassiveChanges"/> or <see cref="EndMassiveChanges"/> has been invoked.
		/// </summary>
		public event MassiveChangesEventHandler MassiveChangesNotification;

		private void FireMassiveChangesNotification( MassiveChangesEventArgs e )
		{
			MassiveChangesEventHandler handler = MassiveChangesNotification;
			if ( handler != null ) handler( this, e );
		}

		private readonly IText text;
		private readonly IMarkerGroupController markerGroup;
		private readonly ICommentStrategy commentStrategy;
		private readonly IMarkerSet effects;
		private readonly DefaultFoldingManager foldingManager;
		private readonly IUndoRedoBufferController undoRedoBuffer;
	}
}
