namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// How find and replace compares icon commands.
	/// </summary>
	[System.Flags]
	public enum IconCommandMatchOptions
	{
		None = 0,
		/// <summary>
		/// Only the command type is compared, not its data.
		/// </summary>
		MatchIconTypeOnly = 1,
		/// <summary>
		/// Texts are compared case-sensitively.
		/// </summary>
		MatchCase = 2,
		/// <summary>
		/// Names (of variables, methods) are compared.
		/// </summary>
		Name = 4,
		/// <summary>
		/// Layout icons (end of line, indent) take part in the comparison.
		/// </summary>
		Layout = 8
	}
}
