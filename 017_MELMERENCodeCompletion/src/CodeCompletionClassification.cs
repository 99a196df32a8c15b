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
		BaseValue,

		MethodGroup,

		// The "...Data" names of the class browser's version.
		NamespaceData = Namespace,
		ClassData = Class,
		StructData = Struct,
		InterfaceData = Interface,
		EnumData = Enum,
		DelegateData = Delegate,
		GenericParameterData = TypeParameter,
		TypedefData = UsingAlias,
		ExternAliasData = ExternAlias,
		ConstructorData = Constructor,
		TypeInitializerData = TypeInitializer,
		DestructorData = Destructor,
		VariableData = Field,
		EventData = Event,
		MethodData = Method,
		PropertyData = Property,
		IndexerData = Indexer,
		OperatorData = SymbolOperator,
		ConversionData = CastOperator,
		VariantData = EnumMember,
		ParameterData = Parameter,
		LocalVariableData = LocalVariable,

		// Names other versions of the code use for the same kinds.
		None = CompilationUnit,
		Structure = Struct,
		Enumeration = Enum,
		EnumerationMember = EnumMember,
		EnumMemberField = EnumMember,
		EnumConstant = EnumMember,
		TypeConstructor = TypeInitializer,
		PropertyStatic = Property,
		ExplicitOperator = CastOperator,
		GenericTypeParameter = TypeParameter,
		TypeParameterInstance = TypeParameter,
		ImportedNamespace = UsingNamespace,
		ImportedNamespaceAlias = UsingAlias,
		ImportedTypeAlias = UsingAlias,
		Alias = UsingAlias,
		Variable = LocalVariable,
		DeclarationLocalVariableReference = LocalVariable,
		RootNamespace = CompilationUnit,
		InstanceConstructor = Constructor,
		Operator = SymbolOperator,
		// The parameter tip's layout of a constructor: its declaring type's name and parameters.
		OperatorSpecificTypesCombination = Constructor,
		ConversionOperator = CastOperator,
		DelegateDeclaration = Delegate,
		// The root of a compilation unit or assembly, the namespace without a name.
		UnnamedRootNamespace = CompilationUnit,
		Other = CompilationUnit
	}
}
