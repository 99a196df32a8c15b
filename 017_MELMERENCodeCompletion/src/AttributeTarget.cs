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
		Assembly
	}
}
