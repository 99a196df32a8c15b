/*
 * Stores a UInt64 for a DataObject with change notification, and renders it through the current
 * language's formatter.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class UInt64Value: GeneralValue
	{
		internal UInt64 val;

		protected UInt64Value(XmlLoaderInfo info): base(info) {}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Unboxing requires a boxed UInt64: a boxed uint or int, such as 9, throws
				// InvalidCastException here.
				Value = (UInt64)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(UInt64);
			}
		}

		public UInt64Value(DataObject owner, UInt64 value): base(owner)
		{
			this.val = value;
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(val);
		}

		public UInt64 Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Example: with val 9, writing 9 raises nothing, while writing 10 records
					// (this, 9, 10), stores 10 and notifies.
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
