using System;
using System.Collections.Generic;

using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// An implementation of the <b>IHighlightedWordCollection</b> interface.
	/// </summary>
	public class DefaultHighlightedWordCollection : IHighlightedWordCollection, ISynchronized
	{
		/// <summary>
		/// The lock is shared with other objects, so every member takes it for each access instead
		/// of using a private one.
		/// </summary>
		public DefaultHighlightedWordCollection( IReaderWriterLock syncLock )
		{
			if ( syncLock == null ) throw new ArgumentNullException( "syncLock" );

			this.syncLock = syncLock;
		}


		/// <summary>
		/// The synchronization object. Note that this is not read-only.
		/// </summary>
		public IReaderWriterLock SyncLock
		{
			get { return syncLock; }
			// Swapping the lock while another thread holds the old one leaves the two sides
			// guarding the list with different locks.
			set
			{
				if ( value == null ) throw new ArgumentNullException( "value" );

				syncLock = value;
			}
		}

		/// <summary>
		/// The number of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return words.Count;
			}
		}

		/// <summary>
		/// Gets or replaces the element at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index of the element to get or replace.
		/// <exception cref="ArgumentOutOfRangeException"> is thrown, if <b>index</b> is 
		/// outside the range 0 through <see cref="Count"/> - 1.</exception>
		/// </param>
		public IHighlightedWord this[ int index ]
		{
			get
			{
				using ( SyncLock.AcquireReader() )
					return words[ index ];
			}
			set
			{
				if ( value == null ) throw new ArgumentNullException( "value" );

				using ( SyncLock.AcquireWriter() )
					words[ index ] = value;
			}
		}

		/// <summary>
		/// Adds a highlighted word to the end of the collection.
		/// </summary>
		/// <param name="word">The highlighted word to add.
		/// <exception cref="ArgumentNullException"> is thrown, if <b>word</b> is <b>null</b>.</exception>
		/// </param>
		public void Add( IHighlightedWord word )
		{
			if ( word == null ) throw new ArgumentNullException( "word" );

			using ( SyncLock.AcquireWriter() )
				words.Add( word );
		}

		/// <summary>
		/// Removes all elements of the collection from <b>fromWordIndex</b> to the end of the
		/// collection.
		/// </summary>
		/// <param name="fromWordIndex">The zero-based index of the first element to remove.
		/// <exception cref="ArgumentOutOfRangeException"> is thrown, if <b>fromWordIndex</b> 
		/// is less than zero.</exception>
		/// </param>
		public void RemoveTail( int fromWordIndex )
		{
			// An index at or past Count is accepted and removes nothing, so callers can trim
			// without checking the length first.
			if ( fromWordIndex < 0 ) throw new ArgumentOutOfRangeException( "fromWordIndex" );

			using ( SyncLock.AcquireWriter() )
				if ( fromWordIndex < words.Count )
					words.RemoveRange( fromWordIndex, words.Count - fromWordIndex );
		}


		private IReaderWriterLock syncLock;
		/// <summary>
		/// The list itself is never replaced; only its contents change under the writer lock.
		/// </summary>
		private readonly List<IHighlightedWord> words = new List<IHighlightedWord>();
	}
}
