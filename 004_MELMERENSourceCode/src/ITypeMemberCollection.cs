/*
 * Typed list of type members with add, remove, lookup and indexed read, plus change reporting.
 */
namespace MELMEREN.SourceCode {
	public interface ITypeMemberCollection : IChangeReportingCollection {
		int Add(ITypeMember value);
		void Remove(ITypeMember value);
		bool Contains(ITypeMember value);
		void CopyTo(ITypeMember[] array, int index);
		ITypeMember this[int index] { get; }
	}
}
