namespace MELMEREN.ObjectBrowser {
	/// <summary>
	/// None is the default value, zero.
	/// </summary>
	public enum DisplayModes {
		None, Overview, Members, Overloads, SdkReference
	}
}
