using System;
using MELMEREN.SourceCode;

namespace MELMEREN.CodeCompletion
{
	#region TextRegion Class
	/// <summary>
	/// A range of code completion text from <see cref="Start"/> to <see cref="End"/>.
	/// </summary>
	public abstract class TextRegion
	{
		/// <summary>
		/// The empty region at the absolute start of text.
		/// </summary>
		public static readonly TextRegion Empty = new FixedTextRegion(new FixedTextLocation(TextCoordinates.Zero));

		public abstract TextLocation Start
		{
			get;
		}

		public abstract TextLocation End
		{
			get;
		}
	}
	#endregion
}
