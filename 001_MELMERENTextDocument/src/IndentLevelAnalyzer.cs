using System;
using MELMEREN.Threading;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Walks through the lines of a document, meanwhile analysing its indent levels.
	/// </summary>
	public abstract class IndentLevelAnalyzer
	{
		private readonly ITextLineCollection lines;
		private readonly int                 documentTabStop;
		private readonly IndentLevelBlankLinesHandling
		                                     blankLinesHandling;
		/// <summary>
		/// Start of the last line that had text, updated only on non-blank lines; used as the level
		/// end when trailing blank lines are excluded.
		/// </summary>
		private TextCoordinates              lastNonblankEndCoords;
		/// <summary>
		/// Indentation of that last non-blank line; never negative because blank lines do not
		/// update it.
		/// </summary>
		private int                          lastNonblankLineIndentation;
		private TextCoordinates              lastEndCoords;
		/// <summary>
		/// The line about to be processed next, with Character holding its length; the walk always
		/// looks one line ahead to decide whether a level ends.
		/// </summary>
		private TextCoordinates              lookaheadEndCoords;
		/// <summary>
		/// Indentation of the lookahead line, or -1 when it holds only whitespace, so blank lines
		/// never close a level.
		/// </summary>
		private int                          lookaheadLineIndentation;

		#region Construction


	    /// <summary>
	    /// Initialize a new instance of the <see cref="IndentLevelAnalyzer"/> class using the specified text line collection, document tab stop size and blank lines handling.
	    /// </summary>
	    /// <param name="lines">The text line collection that contains the lines to walk through.</param>
	    /// <param name="documentTabStop">The tab stop size used for indent level analysis.</param>
	    /// <param name="blankLinesHandling">Specifies how blank lines that have trailing indentation are handled during the walk-through.</param>
	    /// <exception cref="System.ArgumentNullException"><paramref name="lines"/> is null.</exception>
		public IndentLevelAnalyzer(ITextLineCollection lines, int documentTabStop, IndentLevelBlankLinesHandling blankLinesHandling)
		{
			if (lines == null) throw new ArgumentNullException("lines");

			this.lines			= lines;
			this.documentTabStop= documentTabStop;
			this.blankLinesHandling=blankLinesHandling;
			
			this.lastNonblankEndCoords	= TextCoordinates.Zero;
			this.lastNonblankLineIndentation=0;
			this.lookaheadEndCoords		= TextCoordinates.Zero;
			this.lookaheadLineIndentation		= 0;
		}

		#endregion

		#region Public methods

	    /// <summary>
	    /// Walks through the lines in the text line collection and triggers the level enter and leave methods in the derived class.
	    /// </summary>
	    /// <remarks>This method will walk through at most all of the lines that are in the line collection at the time of being called.</remarks>
		public void Walk()
		{
			OnWalkInitialize(0);

			try
			{
				// An empty collection gives no callbacks other than initialize and finalize.
				if (LoadCurrent(0))
				{
					do
					{						
					}
					while (this.WalkLevel(lookaheadLineIndentation, 0, lookaheadEndCoords));
				}
			}
			finally
			{
				OnWalkFinalize();
			}
		}

	    /// <summary>
	    /// Walks through the lines in the text line collection, starting at the line with the specified index, and triggers level enter and leave methods in the derived class.
	    /// </summary>
	    /// <param name="lineIndex">The index of the line to start the walk at.</param>
	    /// <remarks>This method will walk through at most all of the lines that are in the line collection at the time of being called.</remarks>
		public void Walk(int lineIndex)
		{
			// A start index past the end does nothing, not even OnWalkInitialize.
			if (lineIndex < lines.Count)
			{
				OnWalkInitialize(lineIndex);

				try
				{
					if (LoadCurrent(lineIndex))
					{
						// Only the first block at the start line is walked, not the rest of the
						// document.
						this.WalkLevel(this.lookaheadLineIndentation, 0, this.lastNonblankEndCoords);
					}
				}
				finally
				{
					OnWalkFinalize();
				}
			}
		}

		protected IReaderWriterLock DocumentSyncLock
		{
			get	{ return this.lines.SyncLock; }
		}

	    /// <summary>
	    /// When overriden in a derived class, gets called on walk initialization.
	    /// </summary>
	    /// <param name="lineIndex">The line index given in the call of one of the <see cref="Walk"/> methods.</param>
	    /// <remarks>This method will be called before the line collection will be checked for having lines at all and the thread's lock on the <see cref="DocumentSyncLock"/> will thus not have been acquired yet.</remarks>
		protected virtual void OnWalkInitialize(int lineIndex)
		{			
		}
		
		/// <summary>
		/// When overriden in a derived class, gets called after the line walking has finished (or the operation aborted).
		/// </summary>		
		protected virtual void OnWalkFinalize()
		{			
		}

	    /// <summary>
	    /// When overridden in a derived class, gets called when the walk algorithm enters a new indent level.
	    /// </summary>
	    /// <param name="level">The level that will be entered.</param>
	    /// <param name="start">Start coordinates of the text level that will be entered.</param>
	    /// <param name="enterData">When overridden in a derived class, can return any object that will be passed to <see cref="OnLevelLeave"/> when this level is left.</param>
	    /// <returns>A boolean value set to true when this indent level shall keep being walked through. Set to false when it shall be skipped (and left directly).</returns>

		protected virtual bool OnLevelEnter(int level, TextCoordinates start, out object enterData)
		{
			enterData = null;
			return true;
		}

	    /// <summary>
	    /// When overridden in a derived class, gets called when the walk algorithm leaves an indent level.
	    /// </summary>
	    /// <param name="level">The level being left.</param>
	    /// <param name="start">Start coordinates of the level being left.</param>
	    /// <param name="end">End coordinates of the level being left.</param>
	    /// <param name="enterData">Whatever data was returned by the call to <see cref="OnLevelEnter"/> when this level was entered.</param>
		protected virtual void OnLevelLeave(int level, TextCoordinates start, TextCoordinates end, object enterData)
		{			
		}

	    /// <summary>
	    /// When overridden in a derived class, gets called when the walk algorithm encounters a blank line.
	    /// </summary>
		protected virtual void OnBlankLine(int level, TextCoordinates start)
		{			
		}
		
		
		/// <summary>
		/// When overriden in a derived class, gets called while the document is being walked through.
		/// </summary>
		protected virtual void OnWorking()
		{			
		}

		private bool WalkLevel(int indentation, int level, TextCoordinates startCoords)
		{
			// Called once per line or block so a derived class can report progress or stop the
			// work.
			OnWorking();

			// A negative indentation marks a blank line, which opens no level of its own.
			if (indentation >= 0)
			{
				object enterData;

				if (this.OnLevelEnter(level, startCoords, out enterData))
				{
					bool stillGoing;
					int	 sublevel = level + 1;

					// Walk through every following line that contains just blanks or is assigned a higher indent level.
					stillGoing = this.NextCurrent();
					// Blank lines (-1) and deeper-indented lines belong to this level; a line at
					// the same or lower indentation ends it. For example, with indentation 4 a
					// line at 8 nests and a line at 4 closes the level.
					while (stillGoing && (lookaheadLineIndentation < 0 || lookaheadLineIndentation > indentation))
					{
						// Recursion depth follows nesting depth, so very deeply indented text
						// gives an equally deep call stack.
						stillGoing = this.WalkLevel(this.lookaheadLineIndentation, sublevel, this.lookaheadEndCoords);
					}

					switch (blankLinesHandling)
					{
						case IndentLevelBlankLinesHandling.IncludeTrailing:
							OnLevelLeave(level, startCoords,  lastEndCoords, enterData);
							break;

						case IndentLevelBlankLinesHandling.IncludeTrailingIfNonblankLevel:
							// The level's trailing blank lines are counted only when the level has
							// a non-blank line after its start line; a level that holds only its
							// start line ends at that line.
							if (startCoords.Line < lastNonblankEndCoords.Line)
							{
								OnLevelLeave(level, startCoords, lastEndCoords, enterData);							
							}
							else
							{
								OnLevelLeave(level, startCoords, lastNonblankEndCoords, enterData);
							}
							break;

						case IndentLevelBlankLinesHandling.ExcludeTrailing:
							OnLevelLeave(level, startCoords, lastNonblankEndCoords, enterData);
							break;

						default:
							// An enum value outside the three handled ones gets here.
							throw new InvalidOperationException();
					}

					return stillGoing;
				}
				else
				{
					// Very unflexible at this time: Skip all lines that are assigned a higher indent level.
					do
					{
						if (!this.NextCurrent())
						{
							return false;
						}
					}
					while (lookaheadLineIndentation < 0 || lookaheadLineIndentation > indentation);

					return true;
				}
			}
			else
			{
				// Blank line
				this.OnBlankLine(level, startCoords);
				// Blank lines are reported at the level of the block that contains them.
				return this.NextCurrent();
			}
		}

		private bool LoadCurrent(int currentLineIndex)
		{
			if (this.LoadLookahead(currentLineIndex))
			{
				// The first line is taken as last, last non-blank and lookahead at once, even if
				// it is blank.
				this.lastEndCoords            = lookaheadEndCoords;
				this.lastNonblankEndCoords    = lookaheadEndCoords;
				this.lastNonblankLineIndentation=lookaheadLineIndentation;
				return true;
			}

			return false;
		}

		private bool NextCurrent()
		{
			// Advancing makes the current lookahead the last line seen before the next one is
			// loaded.
			this.lastEndCoords= lookaheadEndCoords;

			if (lookaheadLineIndentation >= 0)
			{
				this.lastNonblankEndCoords    = lookaheadEndCoords;
				this.lastNonblankLineIndentation=lookaheadLineIndentation;
			}

			// Lines are read one at a time under a fresh reader lock, so the line count can change
			// between reads.
			return this.LoadLookahead(lookaheadEndCoords.Line + 1);
		}

		private bool LoadLookahead(int lookaheadLineIndex)
		{
			using (IDisposable readerLock = DocumentSyncLock.AcquireReader())
			{
				// Once the lookahead has gone past the end it stays there, and every later call
				// returns false.
				if (lookaheadEndCoords.Line < lines.Count)
				{
					// The line index is set even when it is out of range, which keeps the check
					// above failing on later calls.
					lookaheadEndCoords.Line = lookaheadLineIndex;

					if (lookaheadEndCoords.Line < lines.Count)
					{
						lookaheadLineIndentation = GetIndentation(this.lines[lookaheadEndCoords.Line], out lookaheadEndCoords.Character);
						return true;
					}
				}
			}

			return false;
		}

		private int GetIndentation(ITextLine line, out int lineLength)
		{
			int firstNonwhitespaceIndex;
			int lineIndentation = IndentationUtilities.CalcIndentation(line, this.documentTabStop, out firstNonwhitespaceIndex, out lineLength);

			// A line that is empty or only whitespace returns -1, the blank-line marker the walk
			// relies on.
			return (firstNonwhitespaceIndex >= lineLength) ? -1 : lineIndentation;
		}

		#endregion
	}
}
