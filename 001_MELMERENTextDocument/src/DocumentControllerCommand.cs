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
	}
}
