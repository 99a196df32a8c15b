/*
 * Holds an enumeration's members in an ordered inner list. Members enter only through the typed
 * public Add. The interface's Add, Remove and Insert throw a read-only exception, so callers
 * holding the interface can read, test membership and copy, but cannot change the list. Both
 * indexers read the same slot: one is typed for the interface and one for the concrete class.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
    public class EnumerationMemberCollection : DataObjectCollection, IEnumerationMemberCollection, IChangeReportingCollection {
        public EnumerationMemberCollection(Enumeration owner)
            : base(owner) {
        }

        int IEnumerationMemberCollection.Add(IEnumerationMember value) {
            throw BuildReadOnlyException();
        }

        IEnumerationMember IEnumerationMemberCollection.this[int index] {
            get {
                return (IEnumerationMember)GetAt(index);
            }
        }

        public EnumerationMember this[int index] {
            get {
                return (EnumerationMember)GetAt(index);
            }
        }

        void IEnumerationMemberCollection.Remove(IEnumerationMember value) {
            throw BuildReadOnlyException();
        }

        void IEnumerationMemberCollection.Insert(int index, IEnumerationMember value) {
            throw BuildReadOnlyException();
        }

        bool IEnumerationMemberCollection.Contains(IEnumerationMember value) {
            return InnerList.Contains(value);
        }

        public void CopyTo(IEnumerationMember[] array, int index) {
            InnerList.CopyTo(array, index);
        }

        public int Add(EnumerationMember value) {
            return InnerList.Add(value);
        }
    }
}
