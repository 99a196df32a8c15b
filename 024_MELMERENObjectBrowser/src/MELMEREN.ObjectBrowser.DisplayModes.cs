namespace MELMEREN.ObjectBrowser {
	/// <summary>
	/// None is the default value, zero.
	/// </summary>
	public enum DisplayModes {
		None, Overview, Members, Overloads, SdkReference,
		/// <summary>The older name of <see cref="Members"/>, used for namespaces opened from the search results.</summary>
		Explore = Members,
		/// <summary>The older name of <see cref="Overview"/>, used for the other search results.</summary>
		Document = Overview
	}
}
