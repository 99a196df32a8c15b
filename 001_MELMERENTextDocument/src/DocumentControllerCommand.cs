namespace MELMEREN.TextDocument {
	/// <summary>
	/// None = 0 is the default. The rest count up from 1 in declaration order, so reordering
	/// changes their values.
	/// </summary>
	public enum DocumentControllerCommand {
		None = 0,
		
		IncreaseIndent = 1,
		DecreaseIndent,
		IncreaseIndentTabs,
		DecreaseIndentTabs,
		Comment,
		Uncomment,
		FoldSelection,
		Unfold,
		FoldLevel,
		UnfoldLevel,
		FoldAtDeepestLevel,
		UnfoldAtDeepestLevel,
		FoldRecursively,
		UnfoldRecursively,
		UnfoldTextCursor,
		UnfoldTextCursorEvenTouch,
		
		/// <summary>
		/// Selects the whole line of the text cursor, its line delimiter included.
		/// </summary>
		SelectLine,
		
		/// <summary>Older name of <see cref="FoldLevel"/>.</summary>
		Fold = FoldLevel,
		/// <summary>Older name of <see cref="FoldLevel"/>; in top-level mode it folds the whole document.</summary>
		FoldAllTopLevel = FoldLevel,
		/// <summary>Older name of <see cref="UnfoldLevel"/>; in top-level mode it unfolds the whole document.</summary>
		UnfoldAllTopLevel = UnfoldLevel,
	}
}
