namespace MELMEREN.TextDocument.Editor {
	/// <summary>
	/// Step is value 0 and the default scroll unit.
	/// </summary>
	public enum TextEditorScrollUnit
	{
		Step,
		Page,
		Boundary,
		
		/// <summary>
		/// Older name of <see cref="Step"/>.
		/// </summary>
		Unit = Step
	}
}
