/*
 * Typed list of namespace members with add, remove, lookup and indexed read; unlike the other
 * collections here it has no Insert or IndexOf.
 */
namespace MELMEREN.SourceCode {
	public interface INamespaceMemberCollection : IChangeReportingCollection {
		int Add(INamespaceMember value);
		void Remove(INamespaceMember value);
		bool Contains(INamespaceMember value);
		void CopyTo(INamespaceMember[] array, int index);
		INamespaceMember this[int index] { get; }
	}
}
