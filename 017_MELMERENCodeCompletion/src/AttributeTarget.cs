namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Unspecified comes first, so a default-initialised value means no explicit target.
	/// </summary>
	public enum AttributeTarget
	{
		Unspecified,
		
		Event,
		Field,
		Method,
		Param,
		Property,
		Return,
		Type,
		TypeVar,
		Module,
		Assembly,
		/// <summary>
		/// The Optional pseudo-attribute target of a parameter, as the project file writes it.
		/// </summary>
		Optional,

		// Names other versions of the code use for the same targets.
		None = Unspecified,
		Default = Unspecified,
		Unknown = Unspecified,
		EMPTY = Unspecified,
		All = Unspecified,
		ReferencedElement = Unspecified,
		LocalVariable = Unspecified,
		Parameter = Param,
		ReturnValue = Return,
		TypeParameter = TypeVar,
		TypeVariable = TypeVar
	}
}
