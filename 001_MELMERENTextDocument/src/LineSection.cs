/*
 * Describes one tracked line as a span of the whole text: its start offset, its total length and
 * how much of that length is the line delimiter. The owning LineTracker supplies the lock and, for
 * sections flagged toBeCorrected, a pending offset shift, so the tracker can move many lines by
 * changing one delta instead of rewriting each offset.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.Threading;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
	public abstract class LineSection : ISynchronized
	{
		public LineSection( LineTracker lineTracker )
		{
			if ( lineTracker == null ) throw new ArgumentNullException( "lineTracker" );

			this.lineTracker = lineTracker;
		}


		public IReaderWriterLock SyncLock { get { return lineTracker.SyncLock; } }

		public int Offset
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return toBeCorrected ? offset + lineTracker.offsetCorrectionDelta : offset;
			}
		}

		public int Length
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return length;
			}
		}

		public int DelimiterLength
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return delimiterLength;
			}
		}

		public int ContentLength
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return length - delimiterLength;
			}
		}


		internal void Set( int offset, int length, int delimiterLength, bool toBeCorrected )
		{
			Set( offset, toBeCorrected );
			this.length = length;
			this.delimiterLength = delimiterLength;
		}

		internal void Set( int offset, bool toBeCorrected )
		{
			this.offset = offset;
			this.toBeCorrected = toBeCorrected;
		}

		internal void SetDelta( int delta, bool toBeCorrected )
		{
			// The delta is added to the raw stored offset, not to the corrected one from Offset,
			// and the flag is replaced by the given value.
			Set( offset + delta, toBeCorrected );
		}


		private readonly LineTracker lineTracker;
		private int offset;
		private int length;
		private int delimiterLength;
		private bool toBeCorrected;
	}
}
