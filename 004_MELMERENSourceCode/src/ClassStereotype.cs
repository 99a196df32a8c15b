namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Lists the different types a class declaration can have.
	/// </summary>
	public enum ClassStereotype
	{
		/// <summary>
		/// The class sact like a class.
		/// </summary>
		Class = 1,
		/// <summary>
		/// The class acts like a structure.
		/// </summary>
		Structure = 2,
		/// <summary>
		/// The class acts like an interface.
		/// </summary>
		Interface = 4
	}
}
