/*
 * Typed list of generic type parameters, with change reporting from IChangeReportingCollection;
 * IndexOf, Insert and the read-only indexer give position-based access.
 */
namespace MELMEREN.SourceCode {
	public interface IGenericTypeParameterCollection : IChangeReportingCollection {
		void CopyTo(IGenericTypeParameter[] array, int index);
		int Add(IGenericTypeParameter value);
		bool Contains(IGenericTypeParameter value);
		int IndexOf(IGenericTypeParameter value);
		void Insert(int index, IGenericTypeParameter value);
		void Remove(IGenericTypeParameter value);
		IGenericTypeParameter this[int index] { get; }
	}
}
