/*
 * Lockable, observable collection of AbstractMarker objects belonging to a group. Markers can be
 * added, removed one at a time or by type, or cleared. They can be reached through a start index
 * or an end index, and queried for the topmost marker of a type at a point. Events report
 * additions, removals, moves and repaint requests.
 */
namespace MELMEREN.TextDocument {
	using System;
	using MELMEREN.SourceCode;
	
	public interface IMarkerSet : ISynchronized
	{
		IMarkerGroup Group {
			get;
		}
		
		int Count {
			get;
		}
		
		AbstractMarker this[int index] {
			get;
		}
		
		void Clear();
		
		void Add(AbstractMarker marker);
		
		void Remove(AbstractMarker marker);
		
		void Remove(Type filterType);
		
		IMarkerIndex StartIndex {
			get;
		}
		
		IMarkerIndex EndIndex {
			get;
		}

		AbstractMarker GetTopmostAt(TextCoordinates textCoords, Type filterType);

		event MarkerChangeEventHandler Added;
		
		event MarkerChangeEventHandler Removed;
		
		event MarkerMoveEventHandler Moved;
		
		event MarkerChangeEventHandler RepaintRequest;
	}
}
