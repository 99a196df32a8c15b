/*
 * Stores a UInt32 for a DataObject with change notification, and formats it as text through the
 * current language.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class UInt32Value: GeneralValue
	{
		internal UInt32 val;

		protected UInt32Value(XmlLoaderInfo info): base(info) {}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Only a boxed UInt32 unboxes here: a boxed int 7 throws InvalidCastException
				// despite being non-negative.
				Value = (UInt32)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(UInt32);
			}
		}

		public UInt32Value(DataObject owner, UInt32 value): base(owner)
		{
			this.val = value;
		}

		public override string ToString()
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(val);
		}

		public UInt32 Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Example: with val 7, writing 7 does nothing, while writing 8 builds args
					// (this, 7, 8), stores 8 and calls OnValueChanged.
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
