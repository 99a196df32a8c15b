namespace MELMEREN.TextDocument {
	/// <summary>
	/// None is the zero default. GetFoldingMotion returns it when no motion applies.
	/// </summary>
	public enum FoldingMotionResult {
		None,
		Folded,
		Unfolded,
		
		/// <summary>
		/// Older name of <see cref="Folded"/>.
		/// </summary>
		Fold = Folded,
		
		/// <summary>
		/// Older name of <see cref="Unfolded"/>.
		/// </summary>
		Unfold = Unfolded
	}
}
