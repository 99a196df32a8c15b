/*
 * Wraps a MemberAccess enum for a DataObject. Both setters share one path, which notifies
 * listeners only when the access level actually changes.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class MemberAccessValue: EnumValue,
		IMemberAccessValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal MemberAccess val;

		protected MemberAccessValue(XmlLoaderInfo info): base(info) {}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// A null argument or one of an unrelated boxed type fails this unboxing cast.
				Value = (MemberAccess)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(MemberAccess);
			}
		}

		public MemberAccessValue(DataObject owner, MemberAccess value): base(owner)
		{
			this.val = value;
		}

		public MemberAccess Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// A write of the current value is ignored. A change captures the old value in
					// the args before overwriting it.
					if(value != val) {
						ValueChangeEventArgs args = new ValueChangeEventArgs(this, val, value);
						this.val = value;
						this.OnValueChanged(args);
					}
				}
			}
		}
	}
}
