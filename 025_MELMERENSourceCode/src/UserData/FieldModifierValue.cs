/*
 * Wraps a FieldModifier enum for a DataObject. Both the untyped and typed setters end in one path
 * that notifies only on change.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class FieldModifierValue: EnumValue,
		IFieldModifierValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal FieldModifier val;

		protected FieldModifierValue(XmlLoaderInfo info): base(info) {}

		public FieldModifierValue(DataObject owner, FieldModifier value): base(owner)
		{
			this.val = value;
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// An unboxing cast, so a null or a boxed value of an unrelated type throws here.
				Value = (FieldModifier)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(FieldModifier);
			}
		}

		public FieldModifier Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Writing the same modifier is a no-op. Otherwise the old and new values are
					// put into the args before the field changes.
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
