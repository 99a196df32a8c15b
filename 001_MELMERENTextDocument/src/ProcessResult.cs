namespace MELMEREN.TextDocument {
	/// <summary>
	/// Success is value 0 and the default.
	/// </summary>
	public enum ProcessResult
	{
		Success,
		NoChange,
		Failure
	}
}
