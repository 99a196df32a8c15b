/*
 * A namespace that holds member declarations and its own namespace imports, with attributes and
 * change notification.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface INamespace : IHasCodeCompletionClassification, INamespaceMember,
		ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer {
		INamespaceMemberCollection Members { get; }
		IImportedNamespaceCollection Imports { get; }
	}
}
