namespace MELMEREN.TextDocument {
	using MELMEREN.SourceCode;

	/// <summary>
	/// Indexes are relative to the line start, not the whole text.
	/// </summary>
	public interface ITextLine : ISynchronized
	{
		/// <summary>
		/// The text this line belongs to.
		/// </summary>
		IText Text {
			get;
		}
		
		string Contents {
			get;
			set;
		}

		int Length {
			get;
		}
		
		char this[int index] {
			get;
			set;
		}
		
		string Substring(int atIndex);
		
		string Substring(int atIndex, int length);

		void CopyTo(char[] buffer, int index, int atIndex, int length);
		
		void Replace(int atIndex, int length, string withText);
		
		/// <summary>
		/// newEnd reports where the replacement ends in text coordinates.
		/// </summary>
		void Replace(int atIndex, int length, string withText, out TextCoordinates newEnd);
	}
}
