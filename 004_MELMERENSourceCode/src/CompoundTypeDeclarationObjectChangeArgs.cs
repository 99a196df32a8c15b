/*
 * Abstract change-event argument base that accepts only an IClass and whose ChangedObject casts
 * the stored base object back to IClass.
 */
using System;

namespace MELMEREN.SourceCode {
    [Serializable]
    public abstract class CompoundTypeDeclarationObjectChangeArgs : ChangeEventArgs {
        [CLSCompliant(false)]
        public CompoundTypeDeclarationObjectChangeArgs(IClass changedObject) : base(changedObject) { }

        [CLSCompliant(false)]
        public new IClass ChangedObject {
			get { return (IClass) base.ChangedObject; }
		}
	}
}
