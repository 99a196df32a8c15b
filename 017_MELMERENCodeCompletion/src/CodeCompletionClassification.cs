namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Declaration order sets the numeric values; inserting members shifts later values.
	/// </summary>
	public enum CodeCompletionClassification
	{
		CompilationUnit,
		Namespace,
		Class,
		Struct,
		Interface,
		Delegate,
		Enum,
		
		UsingNamespace,
		UsingAlias,
		ExternAlias,
		
		Field,
		EnumMember,
		Method,
		Property,
		Event,
		Indexer,
		
		TypeParameter,
		Block,
		Parameter,
		LocalVariable,
		
		SymbolOperator,
		CastOperator,
		
		Constructor,
		Destructor,
		TypeInitializer,
		
		Value,
		ThisValue,
		BaseValue
	}
}
