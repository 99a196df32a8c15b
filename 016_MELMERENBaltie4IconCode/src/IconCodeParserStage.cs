namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// What an icon-code parse run is for; the parser builds different results per stage.
	/// </summary>
	public enum IconCodeParserStage
	{
		/// <summary>
		/// The background parse for syntax errors and code completion.
		/// </summary>
		Updater = 0,
		/// <summary>
		/// Generation of C# code.
		/// </summary>
		GenerateCode,
		/// <summary>
		/// The type of an icon range.
		/// </summary>
		TypeExpression,
		/// <summary>
		/// The area in which a declaration is visible.
		/// </summary>
		DeclarationAreaLookup,
		/// <summary>
		/// Renaming of a field.
		/// </summary>
		RenameField
	}
}
