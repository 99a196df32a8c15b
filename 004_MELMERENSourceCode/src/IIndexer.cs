/*
 * Describes an indexer as a member that combines a formal parameter list, type, scope, access and
 * linkage with separately settable get and set accessors, each paired with its own change event.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface IIndexer : IHasFormalParameterList, IProperTypeMember, IHasUnsafeMember,
		IHasCodeCompletionClassification, ITypeMember, INamespaceMember, ICodeObject, IHasAttributes, IChangeNotifier,
		IHasReadOnly, IHasMemorizer, IHiding, IHasMemberScope, IHasMemberAccess, IHasType, IHasLinkage, IExplicitInterfaceImplementation {
		IAccessor GetAccessor { get; set; }
		IAccessor SetAccessor { get; set; }
		event ChangeEventHandler GetAccessorChanged;
		event ChangeEventHandler SetAccessorChanged;
	}
}
