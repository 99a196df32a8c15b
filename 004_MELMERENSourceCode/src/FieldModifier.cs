namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Describes the modifiers of a field.
	/// </summary>
	public enum FieldModifier
	{
		/// <summary>
		/// No modifier.
		/// </summary>
		None,
		/// <summary>
		/// Specifies that this field can be only assigned on initialization or constructors.
		/// </summary>
		ReadOnly,
		/// <summary>
		/// Specifies that the value of the field cannot be changed.
		/// </summary>
		Constant,
		/// <summary>
		/// Specifies that the field may be changed by other threads at any time.
		/// </summary>
		Volatile,
		/// <summary>
		/// Specifies that the member can be assigned but not read.
		/// </summary>
		WriteOnly,

		// Names other versions of the code use for the same modifiers.
		[System.ComponentModel.Browsable(false)]
		Const = Constant,
		[System.ComponentModel.Browsable(false)]
		Var = None,
		[System.ComponentModel.Browsable(false)]
		Unspecified = None,
		[System.ComponentModel.Browsable(false)]
		Public = None
	}
}
