/*
 * Typed list of namespace imports, as exposed by INamespace.Imports and passed to
 * IGenerator.GenerateImports, with change reporting from IChangeReportingCollection.
 */
namespace MELMEREN.SourceCode {
	public interface IImportedNamespaceCollection : IChangeReportingCollection {
		void CopyTo(IImportedNamespace[] array, int index);
		int Add(IImportedNamespace value);
		bool Contains(IImportedNamespace value);
		int IndexOf(IImportedNamespace value);
		void Insert(int index, IImportedNamespace value);
		void Remove(IImportedNamespace value);
		IImportedNamespace this[int index] { get; }
	}
}
