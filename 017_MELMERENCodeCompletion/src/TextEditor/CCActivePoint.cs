namespace MELMEREN.CodeCompletion.TextEditor
{
	/// <summary>
	/// The syntactic spot at the caret that decides which completion list to show.
	/// </summary>
	public enum CCActivePoint
	{
		/// <summary>
		/// None is value zero: nothing to offer.
		/// </summary>
		None,
		SimpleNameNamespace,
		SimpleNameNamespaceUsingDirectiveMode,
		MemberAccessNamespace,
		SimpleNameType,
		SimpleNameTypeUsingDirectiveMode,
		MemberAccessType,
		SimpleNameGeneral,
		MemberAccessGeneral,
		MemberAccessInstance,
		MemberAccessPointer,
		ParameterListMethod,
		ParameterListIndexer,
		ParameterListConstructor,
		ParameterListGenerics,

		// Names other versions of the code use for the same points.
		SimpleNameNamespaceUsingDirective = SimpleNameNamespaceUsingDirectiveMode,
		SimpleNameTypeUsingDirective = SimpleNameTypeUsingDirectiveMode,
		ObjectCreation = SimpleNameType,
		StaticMemberAccess = MemberAccessType,
		SimpleName = SimpleNameGeneral,
		MemberAccess = MemberAccessGeneral,
		PointerIndirectionAccess = MemberAccessPointer,
		ObjectCreationParameters = ParameterListConstructor,
		IndexerParameters = ParameterListIndexer,
		MethodParameters = ParameterListMethod,
		ExplicitGenericTypeArguments = ParameterListGenerics,

		// Points other versions of the code tell apart; the C# connection does not raise them.
		ObjectCreationWithGenerics,
		SimpleNameWithGenerics,
		MemberAccessPublicOnly,
		PointerIndirectionAccessPublicOnly,
		SizeOfExpression
	}
}
