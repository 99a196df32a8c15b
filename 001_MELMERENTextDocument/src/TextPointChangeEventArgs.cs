using System;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides information about the text point.
	/// </summary>
	public class TextPointChangeEventArgs : EventArgs
	{
		private readonly ITextPoint textPoint;

		/// <summary>
		/// Initializes the <see cref="TextPointChangeEventArgs"/>.
		/// </summary>
		/// <param name="textPoint">The text point to which this event relates (not null).</param>
		public TextPointChangeEventArgs(ITextPoint textPoint)
		{
			// Null is rejected so that TextPoint can be relied upon as non-null by every handler.
			if (textPoint == null)
				throw new ArgumentNullException("textPoint");

			this.textPoint = textPoint;
		}

		/// <summary>
		/// Gets the text point to which this event relates (not null).
		/// </summary>
		public ITextPoint TextPoint
		{
			get { return textPoint; }
		}
	}
}
