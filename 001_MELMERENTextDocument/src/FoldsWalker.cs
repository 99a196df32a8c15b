using System;
using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Helps to iterate through top-level FoldMarker (folded text regions).
	/// </summary>
	public struct FoldsWalker
	{
        #region Data Fields
		private MarkerSetScanner scanner;
        #endregion

        /// <summary>
		/// Initializes the instance to start walking through folds in beginning of the document.
		/// </summary>
        public FoldsWalker(IMarkerSet markerSet)
		{
            if (markerSet == null) throw new ArgumentNullException("markerSet");

			this.scanner = new MarkerSetScanner (markerSet, 0, 0);
		}

		/// <summary>
		/// Initializes the instance to start walking through folds in the specified document position.
		/// </summary>
        /// <param name="markerSet">The marker set to walk</param>
		/// <param name="textCoords">Text coordinates of the location to start from.</param>
        public FoldsWalker(IMarkerSet markerSet, TextCoordinates textCoords)
		{
            if (markerSet == null) throw new ArgumentNullException("markerSet");

			this.scanner = new MarkerSetScanner (markerSet,
				markerSet.StartIndex.FindNearest(textCoords, true),
				markerSet.EndIndex.FindNearest(textCoords, true));

			// Steps past markers that enclose the start position, so the walk begins at a
			// top-level boundary.
			while (this.scanner.OpenMarkers > 0)
				this.scanner.MoveForward();
		}

		/// <summary>
		/// Moves forward.
		/// </summary>
		/// <param name="foldedStart">Outputs the start of the fold.</param>
		/// <param name="foldedEnd">Outputs the end of the fold.</param>
		/// <returns>Next folding marker.</returns>
        public AbstractMarker Next(out TextCoordinates foldedStart, out TextCoordinates foldedEnd)
		{
		    AbstractMarker ret = this.scanner.MoveForward();
			if (ret != null)
			{
				foldedStart = ret.Start;
				foldedEnd = ret.End;
				while (this.scanner.OpenMarkers > 0)
				{
					AbstractMarker marker;
					bool zeroSpan;
					// Skips zero-span steps, so only markers that actually extend the region are
					// considered for the end.
					while ((marker = this.scanner.MoveForward(out zeroSpan)) != null && zeroSpan)
						;
					TextCoordinates nextEnd = marker.End;
					if (nextEnd > foldedEnd)
						foldedEnd = nextEnd;
				}

				return ret;
			}

			foldedStart = foldedEnd = TextCoordinates.Zero;
			return null;
		}

		/// <summary>
		/// Moves backward.
		/// </summary>
		/// <param name="foldedStart">Outputs the start of the fold.</param>
		/// <param name="foldedEnd">Outputs the end of the fold.</param>
		/// <returns>Previous folding marker.</returns>
        public AbstractMarker Previous(out TextCoordinates foldedStart, out TextCoordinates foldedEnd)
		{
			AbstractMarker ret = this.scanner.MoveBackward();
			if (ret != null)
			{
				foldedStart = ret.Start;
				foldedEnd = ret.End;
				while (this.scanner.OpenMarkers > 0)
				{
					AbstractMarker marker;
					bool zeroSpan;
					while ((marker = this.scanner.MoveBackward(out zeroSpan)) != null && zeroSpan)
						;
					TextCoordinates nextStart = marker.Start;
					if (nextStart < foldedStart)
						foldedStart = nextStart;
				}

				return ret;
			}

			// No more folds. Both outputs are set to Zero because out parameters must be assigned.
			foldedStart = foldedEnd = TextCoordinates.Zero;
			return null;
		}
	}
}
