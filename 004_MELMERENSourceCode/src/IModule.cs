/*
 * Describes a named module of an assembly, with its fully qualified name and scope name.
 */
namespace MELMEREN.SourceCode {
	public interface IModule : IHasName, ICodeObject, IHasAttributes, IChangeNotifier,
		IHasReadOnly, IHasMemorizer {
		IStringValue FullyQualifiedName { get; }
		IStringValue ScopeName { get; }
		IAssembly Assembly { get; }
	}
}
