/*
 * Wraps an OperatorSymbol enum for a DataObject. Writes through either setter reach one path,
 * which raises OnValueChanged only on an actual change.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class OperatorSymbolValue: EnumValue,
		IOperatorSymbolValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal OperatorSymbol val;

		protected OperatorSymbolValue(XmlLoaderInfo info): base(info) {}

		public OperatorSymbolValue(DataObject owner, OperatorSymbol value) : base(owner)
		{
			this.val = value;
		}

		public override Type ValueType {
			get {
				return typeof(OperatorSymbol);
			}
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// This unboxing cast throws on null or on an unrelated boxed type.
				Value = (OperatorSymbol)value;
			}
		}

		public OperatorSymbol Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Assigning the same symbol is a no-op. A different symbol is logged in the
					// args with the old one before being stored.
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
