using MELMEREN.SourceCode;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Represents a state of the document controller.
	/// </summary>
    public class ControllerState
	{
		/// <summary>
		/// Returns a new <see cref="ControllerState"/> node that signalizes neither text cursor position nor a text selection.
		/// </summary>
		public static readonly ControllerState Empty = new ControllerState(TextCoordinates.Zero, TextCoordinates.Zero, TextCoordinates.Zero);

		/// <summary>
		/// Empty uses Zero for all three fields, so a real state at the document's origin with no
		/// selection compares equal to it.
		/// </summary>
		public readonly TextCoordinates TextCursor;
		public readonly TextCoordinates SelectedFrom;
		public readonly TextCoordinates SelectedTo;
		
		/// <summary>
		/// Returns a boolean value indicating whether another <see cref="ControllerState"/> points to the same point of view as this one.
		/// </summary>
		/// <param name="state1">The first state to compare.</param>
		/// <param name="state2">The second state to compare.</param>
		/// <returns>A boolean value specifying whether all read-only fields have the same value.</returns>
		public static bool Equals(ControllerState state1, ControllerState state2)
		{
			// This compares values; it is a static overload and does not change how instance
			// equality or == behave.
			if (object.ReferenceEquals(state1, state2)) return true;
			if (state1 == null || state2 == null) return false;

			return state1.TextCursor   == state2.TextCursor   &&
				   state1.SelectedFrom == state2.SelectedFrom &&
				   state1.SelectedTo   == state2.SelectedTo;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerState"/> record using the specified coordinates.
		/// </summary>
		/// <param name="textCursor">The text cursor position.</param>
		/// <param name="selectedFrom">The beginning coordinates of a text selection.</param>
		/// <param name="selectedTo">The ending coordinates of a text selection.</param>
		public ControllerState(TextCoordinates textCursor, TextCoordinates selectedFrom, TextCoordinates selectedTo)
		{
			this.TextCursor   = textCursor;
			this.SelectedFrom = selectedFrom;
			this.SelectedTo   = selectedTo;
		}
	}	
}
