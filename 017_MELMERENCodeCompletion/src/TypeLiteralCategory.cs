namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Error is value zero, so an unset category reads as Error.
	/// </summary>
	public enum TypeLiteralCategory
	{
		Error,
		Builtin,
		Name,
		Array,
		Pointer,
		Nullable,

		// Names other versions of the code use for the same categories.
		Basic = Builtin,
		TypeName = Name,
		PlainDeclType = Name,
		Type = Name,
		// A type text that did not parse is kept as written.
		Mapped = Error,
		None = Error
	}
}
