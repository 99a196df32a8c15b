/*
 * Describes a property as a typed, named member with access, scope, linkage and hiding values and
 * separately settable get and set accessors; unlike IIndexer it has no formal parameter list.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface IProperty : IProperTypeMember, IHasUnsafeMember, IHasCodeCompletionClassification,
		ITypeMember, INamespaceMember, ICodeObject, IHasAttributes, IChangeNotifier,
		IHasReadOnly, IHasMemorizer, IHiding, IHasMemberScope, IHasMemberAccess, IHasName, IHasType
		, IHasLinkage, IExplicitInterfaceImplementation {
		IAccessor GetAccessor { get; set; }
		IAccessor SetAccessor { get; set; }
		event ChangeEventHandler GetAccessorChanged;
		event ChangeEventHandler SetAccessorChanged;
	}
}
