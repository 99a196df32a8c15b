namespace MELMEREN.SourceCode {
	/// <summary>
	/// Kinds of scope used when formatting the opening and closing of a scope. Max comes after the
	/// last real kind.
	/// </summary>
	public enum ScopeType {
		Unknown = 0,
		Namespace,
		Class,
		Structure,
		Enumeration,
		TypeConstructor,
		Interface,
		MethodProcedure,
		MethodFunction,
		Constructor,
		Destructor,
		Indexer,
		Property,
		Event,
		Delegate,
		Try,
		Catch,
		Finally,
		Operator,
		Set,
		Get,
		Checked,
		Unchecked,
		Switch,
		Block,
		Max,

		// Names other versions of the code use for the same scopes.
		None = Unknown,
		ProcedureDeclaration = MethodProcedure,
		FunctionDeclaration = MethodFunction
	}
}
