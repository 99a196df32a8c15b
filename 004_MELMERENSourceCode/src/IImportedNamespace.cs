/*
 * A namespace import, made of the namespace name and an alias name, both as string values.
 */
namespace MELMEREN.SourceCode {
	public interface IImportedNamespace {
		IStringValue NamespaceName { get; }
		IStringValue AliasName { get; }
	}
}
