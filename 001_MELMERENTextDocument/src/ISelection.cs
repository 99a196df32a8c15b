/*
 * Selection in a Document with settable From and To ends and read-only Start and End. It offers
 * select, select-all, deselect, an emptiness test and a Changed event.
 */
namespace MELMEREN.TextDocument {
	using System;
	using MELMEREN.SourceCode;
	
	public interface ISelection : ISynchronized
	{
		Document Document {
			get;
		}

		TextCoordinates Start {
			get;
		}

		TextCoordinates End {
			get;
		}
		
		TextCoordinates From {
			get;
			set;
		}
		
		TextCoordinates To {
			get;
			set;
		}
		
		bool IsEmpty {
			get;
		}

		void Select(TextCoordinates from, TextCoordinates to);
		
		void SelectAll();
		
		void Deselect();
		
		event EventHandler Changed;
	}
}
