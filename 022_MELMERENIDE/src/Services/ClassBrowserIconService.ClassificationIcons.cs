using System;

using MELMEREN.CodeCompletion;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// The icon of an object known only by its classification.
	/// </summary>
	internal partial class ClassBrowserIconService
	{
		/// <summary>
		/// A code completion object gets its full icon, with access and static offsets. Any other
		/// object carries no modifiers, so it gets the public, instance icon of its
		/// classification, and the error icon when the classification has none.
		/// </summary>
		public int GetIcon(IHasCodeCompletionClassification obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			ICodeCompletionObject ccObject = obj as ICodeCompletionObject;
			if (ccObject != null)
			{
				return GetIcon(ccObject);
			}

			switch (obj.Classification)
			{
				case CodeCompletionClassification.Namespace:
				case CodeCompletionClassification.UsingNamespace:
				case CodeCompletionClassification.ExternAlias: return NamespaceIndex;
				case CodeCompletionClassification.UsingAlias: return AliasIndex;
				case CodeCompletionClassification.Class: return ClassIndex;
				case CodeCompletionClassification.Struct: return StructIndex;
				case CodeCompletionClassification.Interface: return InterfaceIndex;
				case CodeCompletionClassification.Delegate: return DelegateIndex;
				case CodeCompletionClassification.Enum: return EnumIndex;
				case CodeCompletionClassification.Field: return FieldIndex;
				case CodeCompletionClassification.EnumMember: return EnumMemberIndex;
				case CodeCompletionClassification.Method: return MethodIndex;
				case CodeCompletionClassification.Property: return PropertyGetSetIndex;
				case CodeCompletionClassification.Event: return EventIndex;
				case CodeCompletionClassification.Indexer: return IndexerIndex;
				case CodeCompletionClassification.TypeParameter: return GenericParameterIndex;
				case CodeCompletionClassification.Parameter: return ParameterInIndex;
				case CodeCompletionClassification.LocalVariable: return LocalVariableIndex;
				case CodeCompletionClassification.SymbolOperator: return SymbolOperatorIndex;
				case CodeCompletionClassification.CastOperator: return CastOperatorIndex;
				case CodeCompletionClassification.Constructor: return ConstructorIndex;
				case CodeCompletionClassification.TypeInitializer: return ConstructorIndex + StaticOffset;
				case CodeCompletionClassification.Destructor: return DestructorIndex;
			}
			return ErrorIndex;
		}
	}
}
