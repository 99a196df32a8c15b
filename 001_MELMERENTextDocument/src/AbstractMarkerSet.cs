using System;

using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Implementation of marker indexing and querying.
	/// </summary>
	public abstract class AbstractMarkerSet : ISynchronized
	{
		#region Abstract methods and properties
        public abstract IReaderWriterLock SyncLock { get; }
        public abstract IMarkerIndex StartIndex { get; }
        public abstract IMarkerIndex EndIndex { get; }
		#endregion

		#region Top-level markers lookup
		/// <summary>
		/// Gets the top-level marker that has the highest ZOrder.
		/// </summary>
		/// <param name="textCoords">Location at which to look up.</param>
		/// <param name="filterType">Type of markers to look up, or null for all markers.</param>
		/// <returns>Top-level marker of the specified type, or null if such doesn't exist.</returns>
		public AbstractMarker GetTopmostAt(TextCoordinates textCoords, Type filterType)
		{
			using (SyncLock.AcquireReader())
			{
				// Counts markers starting at or before textCoords, minus those ending before it.
				// The result is the number of markers that still cover the position.
				int startIndex = StartIndex.FindNearest(textCoords, false);
				int endIndex = EndIndex.FindNearest(textCoords, false);
				startIndex -= endIndex;
				AbstractMarker index, topmost = null;
				// Scans the end index from the first marker not ending before textCoords. It stops
				// once as many markers as were counted have been checked, skipping those that
				// start after the position.
				while (startIndex > 0)
				{
					index = EndIndex[endIndex];
					if (index.Start <= textCoords)
					{
						--startIndex;
						if (filterType == null || filterType.IsAssignableFrom(index.GetType()))
						{
							// On equal ZOrder the first match found is kept.
							if (topmost == null || topmost.ZOrder < index.ZOrder)
							{
								topmost = index;
							}
						}
					}
					++endIndex;
				}
				return topmost;
			}
		}
		#endregion
	}
}
