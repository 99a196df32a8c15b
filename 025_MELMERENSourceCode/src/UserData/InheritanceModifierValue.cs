/*
 * Holds a ClassInheritance enum for a DataObject and implements IClassInheritanceValue. Every
 * write runs through Value's setter, which calls OnValueChanged only when the value differs.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class InheritanceModifierValue: EnumValue,
		IClassInheritanceValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal ClassInheritance val;

		protected InheritanceModifierValue(XmlLoaderInfo info): base(info) {}

		public InheritanceModifierValue(DataObject owner, ClassInheritance value): base(owner)
		{
			this.val = value;
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// A null or an unrelated boxed type throws on this cast, before any state changes.
				Value = (ClassInheritance)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(ClassInheritance);
			}
		}

		public ClassInheritance Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// An equal value raises nothing. A new one is recorded alongside the old one
					// in the args, then stored, then announced.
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
