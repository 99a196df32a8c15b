/*
 * Change-event arguments that accept only an IDelegate, with ChangedObject casting the stored base
 * object back to IDelegate.
 */
using System;

namespace MELMEREN.SourceCode {
    [Serializable]
    public class DelegateReturnTypeChangeArgs : ChangeEventArgs {
        [CLSCompliant(false)]
        public DelegateReturnTypeChangeArgs(IDelegate changedObject) : base(changedObject) { }

        [CLSCompliant(false)]
        public new IDelegate ChangedObject {
			get { return (IDelegate) base.ChangedObject; }
		}
	}
}
