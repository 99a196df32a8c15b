using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides information about the coordinate change event of the text point.
	/// </summary>
	public class TextPointCoordinatesEventArgs : TextPointChangeEventArgs
	{
		/// <summary>
		/// Both coordinates are fixed at construction, so handlers see the change exactly as it was
		/// raised even if the point moves again later.
		/// </summary>
		private readonly TextCoordinates oldCoordinates;
		private readonly TextCoordinates newCoordinates;

		/// <summary>
		/// Initializes the <see cref="TextPointCoordinatesEventArgs"/>.
		/// </summary>
		/// <param name="textPoint">The text point to which this event relates (not null).</param>
		/// <param name="oldCoordinates">The old coordinates.</param>
		/// <param name="newCoordinates">The new coordinates.</param>
		public TextPointCoordinatesEventArgs(ITextPoint textPoint, TextCoordinates oldCoordinates, TextCoordinates newCoordinates) : base(textPoint)
		{
			// Old and new are not compared; a value with both equal is allowed.
			this.oldCoordinates = oldCoordinates;
			this.newCoordinates = newCoordinates;
		}

		/// <summary>
		/// Gets the old text point coordinates.
		/// </summary>
		public TextCoordinates OldCoordinates
		{
			get { return oldCoordinates; }
		}

		/// <summary>
		/// Gets the new text point coordinates.
		/// </summary>
		public TextCoordinates NewCoordinates
		{
			get { return newCoordinates; }
		}
	}
}
