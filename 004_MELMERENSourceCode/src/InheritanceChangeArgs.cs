/*
 * Change-event arguments carrying an IClass, with ChangedObject casting the stored base object
 * back to IClass.
 */
using System;

namespace MELMEREN.SourceCode {
	[Serializable]
	public class InheritanceChangeArgs : ChangeEventArgs {
        [CLSCompliant(false)]
        public InheritanceChangeArgs(IClass changedObject) : base(changedObject) {}

        [CLSCompliant(false)]
        public new IClass ChangedObject {
			get { return (IClass) base.ChangedObject; }
		}
	}
}
