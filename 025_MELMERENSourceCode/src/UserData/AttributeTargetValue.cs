/*
 * Holds an AttributeTarget enum value owned by a DataObject. Writes through Value or UntypedValue
 * both reach the same setter, which raises a change notification only when the value actually
 * differs.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class AttributeTargetValue: EnumValue,
		IAttributeTargetValue
	{
		internal AttributeTarget val;

		protected AttributeTargetValue(XmlLoaderInfo info): base(info) {}

		public AttributeTargetValue(DataObject owner, AttributeTarget value) : base(owner)
		{
			this.val = value;
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// This is an unboxing cast, so a null argument or one of an unrelated boxed type
				// throws before the setter runs.
				Value = (AttributeTarget)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(AttributeTarget);
			}
		}

		public AttributeTarget Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Assigning the current value does nothing. Any other value is captured with
					// the old one in the event args before the field is overwritten, and then
					// OnValueChanged fires.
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
