/*
 * Stores an Int16 for a DataObject with change notification, and produces its text through the
 * current language's formatter.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class Int16Value: GeneralValue
	{
		internal Int16 val;

		protected Int16Value(XmlLoaderInfo info): base(info) {}

		public Int16Value(DataObject owner, Int16 value): base(owner)
		{
			this.val = value;
		}


		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Unboxing needs exactly a boxed Int16: a boxed int 5 throws InvalidCastException
				// even though 5 fits in 16 bits.
				Value = (Int16)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(Int16);
			}
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}

		public Int16 Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Example: with val 5, writing 5 does nothing, while writing 7 builds args
					// (this, 5, 7), stores 7 and notifies.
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
