namespace MELMEREN.TextDocument {
	/// <summary>
	/// SingleLevel is value 0 and therefore the default mode.
	/// </summary>
	public enum FoldingMode {
		SingleLevel,
		DeepestLevels,
		Recursively,
		
		/// <summary>
		/// Older name of <see cref="SingleLevel"/> (no deeper levels).
		/// </summary>
		None = SingleLevel
	}
}
