namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Describes the inheritance of a class or interface structure.
	/// </summary>
	public enum ClassInheritance
	{
		/// <summary>
		/// The class or interface structure does not receive additional information about its inheritance.
		/// </summary>
		Normal,
		/// <summary>
		/// The class or interface structure is marked as abstract.
		/// </summary>
		Abstract,
		/// <summary>
		/// The class or interface structure is marked as sealed (i.e. it can only have no more children).
		/// </summary>
		Sealed,
		/// <summary>
		/// The class is marked as static.
		/// </summary>
		Static,

		// Name other versions of the code use for a class without modifier.
		[System.ComponentModel.Browsable(false)]
		None = Normal
	}
}
