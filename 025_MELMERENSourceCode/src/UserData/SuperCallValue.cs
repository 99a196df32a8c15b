using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Holds a SuperCall and raises a change event only when a different value is assigned.
	/// </summary>
	[Serializable()]
	public class SuperCallValue: EnumValue,
		ISuperCallValue
	{
		internal SuperCall val;

		protected SuperCallValue(XmlLoaderInfo info): base(info) {}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// The object must be a boxed SuperCall or its underlying type; anything else
				// throws.
				Value = (SuperCall)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(SuperCall);
			}
		}

		public SuperCallValue(DataObject owner, SuperCall value): base(owner)
		{
			this.val = value;
		}

		public SuperCall Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Assigning the current value raises no event.
					if(value != val) {
						// The args are built before the field changes so they carry the old value.
						ValueChangeEventArgs args = new ValueChangeEventArgs(this, val, value);
						this.val = value;
						this.OnValueChanged(args);
					}
				}
			}
		}
	}
}
