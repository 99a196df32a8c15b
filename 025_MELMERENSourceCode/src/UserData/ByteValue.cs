/*
 * Stores a byte for a DataObject with change notification, and formats it as text through
 * whichever language is current.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class ByteValue: GeneralValue
	{
		internal Byte val;

		protected ByteValue(XmlLoaderInfo info): base(info) {}

		public ByteValue(DataObject owner, Byte value) : base(owner)
		{
			this.val = value;
          }

		public override string ToString() 
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(val);
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// The unboxing needs exactly a boxed byte: a boxed int 3 throws
				// InvalidCastException instead of converting.
				Value = (byte)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(byte);
			}
		}

		public Byte Value {
			get {
				return val;
			}
			set {
				lock(this) {
					// An unchanged value raises nothing. Otherwise the old value goes into the
					// args before the assignment, so listeners receive both old and new.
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
