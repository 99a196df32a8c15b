/*
 * Typed list of assembly references, as held by IRootNamespace.References, with Insert for adding
 * at a position and with change reporting.
 */
namespace MELMEREN.SourceCode {
	/// <summary>
	/// collection of references
	/// </summary>
	public interface IReferenceCollection : IChangeReportingCollection {
		int Add(IReference value);
		void Remove(IReference value);
		void Insert(int index, IReference value);
		bool Contains(IReference value);
		void CopyTo(IReference[] array, int index);
		IReference this[int index] { get; }
	}
}
