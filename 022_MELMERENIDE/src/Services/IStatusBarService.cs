using System;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface describes the status bar service that takes care
	/// of giving status of the progress to the user and also allows multiple
	/// states to be set with each state identifier.
	/// The IStatusBarService will keep track of all the texts that are
	/// sent to it, so that when a given state is cleared, the previous
	/// state will be set.
	/// </summary>
	public interface IStatusBarService : IXService
	{
		/// <summary>
		/// This method sets the current line, column.
		/// </summary>
		void SetLineColumnCharacter( int line, int column, int character );
		
		/// <summary>
		/// This method sets the current line, column.
		/// </summary>
		void SetLineColumn( int line, int column );

		/// <summary>
		/// This function gives the progress of the program to the user.
		/// </summary>
		void Progress( bool inProgress, string label, int amountCompleted, int total );

		/// <summary>
		/// This property queries or sets the current text of the status bar.
		/// Set the Text property will cause a new state to be added.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// This method clears the currently set text.
		/// </summary>
		void Clear( );
	}
}
