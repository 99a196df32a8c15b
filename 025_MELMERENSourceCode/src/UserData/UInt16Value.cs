/*
 * Stores a UInt16 for a DataObject with change notification, and formats it through the current
 * language's formatter.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class UInt16Value: GeneralValue
	{
		internal UInt16 val;

		protected UInt16Value(XmlLoaderInfo info): base(info) {}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Unboxing needs a boxed UInt16 exactly: a boxed int 300 throws
				// InvalidCastException rather than converting.
				Value = (UInt16)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(UInt16);
			}
		}

		public UInt16Value(DataObject owner, UInt16 value): base(owner)
		{
			this.val = value;
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(val);
		}

		public UInt16 Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Example: with val 300, writing 300 is ignored, while writing 301 creates
					// args (this, 300, 301), stores 301 and notifies.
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
