using System;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// A helper structure for scanning marker trees simultaneously,
	/// i.e. <see cref="IMarkerSet.StartIndex"/> and <see cref="IMarkerSet.EndIndex"/>.
	/// </summary>
	/// <remarks>Synchronization is NOT used.</remarks>
	public struct MarkerSetScanner
	{
		private IMarkerSet markerSet;
		private int startIndex;
		private int endIndex;

		/// <summary>
		/// Creates a new <see cref="MarkerSetScanner"/> instance.
		/// </summary>
		/// <param name="markerSet">The marker set this scanner will manage.</param>
		/// <param name="startIndex">The input/output start index which will be stored in the structure
		/// and passed by reference later on so the caller can get back the updated value.</param>
		/// <param name="endIndex">The input/output end index which will be stored in the structure
		/// and passed by reference later on so the caller can get back the updated value.</param>
		/// <remarks>
		/// <para>
		/// As a input parameter, the coordinates myst be inside the scope of the text <paramref name="markerSet"/>
		/// belongs to.
		/// </para>
		/// <para>
		/// As a output parameter, the value returned by the structure is the nearest marker from the
		/// input value.
		/// </para>
		/// </remarks>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="markerSet"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="endIndex"/> is greather then <paramref name="startIndex"/>.
		/// </exception>
		public MarkerSetScanner(IMarkerSet markerSet, int startIndex, int endIndex)
		{
			if (markerSet == null)
				throw new ArgumentNullException("markerSet");
				
			// More end markers than start markers cannot have been passed, so the end index never
			// exceeds the start index.
			if (startIndex < endIndex)
				throw new ArgumentException("End index must be equal or less than start index.", "endIndex");
			
			this.markerSet = markerSet;
			this.startIndex = startIndex;
			this.endIndex = endIndex;
		}
		
		/// <summary>
		/// Gets the marker set managed by current object.
		/// </summary>
		public IMarkerSet MarkerSet
		{
			get {return markerSet;}
		}
		
		/// <summary>
		/// Gets the current start index in the output form, i.e. the next marker to be read
		/// from <see cref="IMarkerSet.StartIndex"/> of <see cref="MarkerSet"/>.
		/// </summary>
		public int StartIndex
		{
			get {return startIndex;}
		}
		
		/// <summary>
		/// Gets the current end index in the output form, i.e. the next marker to be read
		/// from <see cref="IMarkerSet.EndIndex"/> of <see cref="MarkerSet"/>.
		/// </summary>
		public int EndIndex
		{
			get {return endIndex;}
		}
		
		/// <summary>
		/// Gets the number of opened markers between current <see cref="StartIndex"/>
		/// and <see cref="EndIndex"/>.
		/// </summary>
		public int OpenMarkers
		{
			// With 5 start markers and 3 end markers passed, 2 markers are open.
			get {return startIndex - endIndex;}
		}
		
		/// <summary>
		/// Gets a value indicating wheter it is possible to move forward.
		/// </summary>
		/// <seealso cref="MoveForward(out bool)"/>
		public bool CanMoveForward
		{
			// True while either index list still has unread entries.
			get {return startIndex < markerSet.StartIndex.Count
					  || endIndex < markerSet.EndIndex.Count;}
		}

		/// <summary>
		/// Gets the next marker of inside current refrence scope.
		/// </summary>
		/// <param name="newMarkerOpen">Output flag specifying wheter the marker found
		/// opened a new scope or it was the case of end marker found meaning end of
		/// the scope opened before.</param>
		/// <returns>The next <see cref="AbstractMarker"/> which would be found by inserting
		/// a new character on the position of <see cref="StartIndex"/> and <see cref="EndIndex"/>.
		/// If there are no markers, <c>Null</c> is returned and the parameter is set to <c>False</c>.
		/// </returns>
		/// <seealso cref="MoveForward()"/>
		/// <seealso cref="CanMoveForward"/>
		public AbstractMarker MoveForward(out bool newMarkerOpen)
		{
			if (startIndex < markerSet.StartIndex.Count)
			{
				AbstractMarker startMarker = markerSet.StartIndex[startIndex];
				
				if (endIndex < markerSet.EndIndex.Count)
				{
					AbstractMarker endMarker = markerSet.EndIndex[endIndex];
					
					TextCoordinates coords = endMarker.End;
					int comparison = coords.CompareTo(startMarker.Start);
					
					// goes some incoming end marker first?
					if (comparison < 0 || (comparison == 0 && endMarker.Start < coords))
					{
						++endIndex;
						newMarkerOpen = false;
						return endMarker;
					}
				}
				
				// With no earlier end marker, the start marker is consumed and a scope is opened.
				++startIndex;
				newMarkerOpen = true;
				return startMarker;
			}
			else if (endIndex < markerSet.EndIndex.Count)
			{
				AbstractMarker endMarker = markerSet.EndIndex[endIndex];
				++endIndex;
				newMarkerOpen = false;
				return endMarker;
			}			
			
			newMarkerOpen = false;
			return null;
		}
		
		/// <summary>
		/// Gets the next marker of inside current refrence scope.
		/// </summary>
		/// <returns>The next <see cref="AbstractMarker"/> which would be found by inserting
		/// a new character on the position of <see cref="StartIndex"/> and <see cref="EndIndex"/>.
		/// If there are no markers, <c>Null</c> is returned.
		/// </returns>
		/// <remarks>Internally, this method uses <see cref="MoveForward(out bool)"/>.</remarks>
		/// <seealso cref="MoveForward(out bool)"/>
		/// <seealso cref="CanMoveForward"/>
		public AbstractMarker MoveForward()
		{
			bool newMarkerOpen;
			return MoveForward(out newMarkerOpen);
		}

		/// <summary>
		/// Gets a value indicating wheter it is possible to move backward.
		/// </summary>
		/// <seealso cref="MoveBackward(out bool)"/>
		public bool CanMoveBackward
		{
			get {return startIndex > 0 || endIndex > 0;}
		}

		/// <summary>
		/// Gets a marker before the current scope.
		/// </summary>
		/// <param name="newMarkerOpen">Output flag specifying wheter the marker found
		/// opened a new scope or it was the case of end marker found meaning end of
		/// the scope opened before.</param>
		/// <returns>The next <see cref="AbstractMarker"/> which would be found by inserting
		/// a new character on the position of <see cref="StartIndex"/> and <see cref="EndIndex"/>.
		/// If there are no markers, <c>Null</c> is returned and the parameter is set to <c>False</c>.
		/// </returns>
		/// <seealso cref="MoveBackward()"/>
		/// <seealso cref="CanMoveBackward"/>
		public AbstractMarker MoveBackward(out bool newMarkerOpen)
		{
			if (startIndex > 0)
			{
				// These locals shadow the fields, so only the branch actually taken moves its
				// index.
				int startIndex = this.startIndex - 1;
				AbstractMarker startMarker = markerSet.StartIndex[startIndex];
				
				if (endIndex > 0)
				{
					int endIndex = this.endIndex - 1;
					AbstractMarker endMarker = markerSet.EndIndex[endIndex];
					
					TextCoordinates coords = endMarker.End;
					int comparison = coords.CompareTo(startMarker.Start);
					
					// goes some incoming end marker first?
					if (comparison > 0 || (comparison == 0 && endMarker.Start >= coords))
					{
						this.endIndex = endIndex;
						newMarkerOpen = true;
						return endMarker;
					}
				}
				
				// Stepping back over a start marker closes its scope, so newMarkerOpen is false.
				this.startIndex = startIndex;
				newMarkerOpen = false;
				return startMarker;
			}
			else if (endIndex > 0)
			{
				int endIndex = this.endIndex - 1;
				AbstractMarker endMarker = markerSet.EndIndex[endIndex];
				this.endIndex = endIndex;
				newMarkerOpen = true;
				return endMarker;
			}			
			
			newMarkerOpen = false;
			return null;
		}

		/// <summary>
		/// Gets a marker before the current scope.
		/// </summary>
		/// <returns>The next <see cref="AbstractMarker"/> which would be found by inserting
		/// a new character on the position of <see cref="StartIndex"/> and <see cref="EndIndex"/>.
		/// If there are no markers, <c>Null</c> is returned.
		/// </returns>
		/// <remarks>Internally, this method uses <see cref="MoveBackward(out bool)"/>.</remarks>
		/// <seealso cref="MoveBackward(out bool)"/>
		/// <seealso cref="CanMoveBackward"/>
		public AbstractMarker MoveBackward()
		{
			bool newMarkerOpen;
			return MoveBackward(out newMarkerOpen);
		}
	}
}
