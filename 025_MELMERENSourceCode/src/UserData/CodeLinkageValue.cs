/*
 * Holds a CodeLinkage enum for a DataObject, and notifies listeners through OnValueChanged
 * whenever a write changes it.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class CodeLinkageValue: EnumValue, ICodeLinkageValue, IGeneralValue, IChangeNotifier, IHasReadOnly {
		internal CodeLinkage val;

		protected CodeLinkageValue(XmlLoaderInfo info): base(info) {}

		public override Type ValueType {
			get {
				return typeof(CodeLinkage);
			}
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// A null or a wrongly typed boxed argument fails this cast before the setter runs.
				Value = (CodeLinkage)value;
			}
		}

		public CodeLinkageValue(DataObject owner, CodeLinkage value) : base(owner)
		{
			this.val = value;
		}

		public CodeLinkage Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Only a real change produces an event. The args are built before val is
					// overwritten so they still carry the previous linkage.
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
