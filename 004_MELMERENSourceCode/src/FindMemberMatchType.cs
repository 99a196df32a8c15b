namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Lists ways of searching members within and namespace or type.
	/// </summary>
	public enum FindMemberMatchType
	{
		/// <summary>
		/// The name of the member have to match the specified name.
		/// </summary>
		WholeWord = 1,
		/// <summary>
		/// The name of the member have to start with the first characters
		/// of the specified name.
		/// </summary>
		StartsWith = 2,
		/// <summary>
		/// The name of the member have to finish with the last characters
		/// of the specified name.
		/// </summary>
		EndsWith = 3,
		/// <summary>
		/// The name of the member have to contain the specified name
		/// anywhere within its name.
		/// </summary>
		/// <remarks>This is the default.</remarks>
		Substring = 0,
		/// <summary>
		/// The values for matching are case sensitive.
		/// </summary>
		CaseSensitive = 1 << 12,
		/// <summary>
		/// Masks the value that represents the nearness to the specified name.
		/// </summary>
		MatchFlag = 255,
		/// <summary>
		/// Masks the value that represents all style settings.
		/// </summary>
		StyleFlag = 255 << 8,
	}
}
