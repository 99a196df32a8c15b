/*
 * Describes a method as a type member with formal parameters, code, generic type parameters and an
 * extern flag, plus the access, scope, linkage, type and hiding values it shares with other
 * members.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface IMethod : IHasFormalParameterList, IProperTypeMember, IHasUnsafeMember, IHasCodeCompletionClassification,
		ITypeMember, INamespaceMember, ICodeObject, IHasAttributes, IChangeNotifier,
		IHasReadOnly, IHasMemorizer, IHiding, IHasMemberScope, IHasCode, IHasMemberAccess, IHasName,
		IHasType, IHasLinkage, IExplicitInterfaceImplementation {
		IGenericTypeParameterCollection TypeParameters { get; }
		IBooleanValue IsExtern { get; }
	}
}
