/*
 * Describes a declared type, giving its full name, its module and its assembly, and a way to
 * create a persistent type reference to it.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface ITypeDeclaration : IHasCodeCompletionClassification, ITypeMember, INamespaceMember,
		ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer, IHiding, IHasName, IHasMemberAccess {
		ITypeReference CreatePersistantReference();
		string FullName { get; }
		IModule Module { get; }
		IAssembly Assembly { get; }
	}
}
