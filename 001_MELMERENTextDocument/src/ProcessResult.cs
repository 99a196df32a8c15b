namespace MELMEREN.TextDocument {
	/// <summary>
	/// Success is value 0 and the default.
	/// </summary>
	public enum ProcessResult
	{
		Success,
		NoChange,
		Failure,
		
		/// <summary>
		/// The operation is not available in the current state, e.g. the controller is read-only.
		/// </summary>
		Disabled,
		
		/// <summary>
		/// Older name of <see cref="NoChange"/>.
		/// </summary>
		NoAction = NoChange
	}
}
