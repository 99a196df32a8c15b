/*
 * Wraps a bool for a DataObject with change notification, and renders it as text through the
 * current language's formatter. Two shared read-only instances, TrueValue and FalseValue, serve as
 * constants.
 */
using System;
using System.ComponentModel;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	[TypeConverter(typeof(BooleanValueConverter))]
	public class BooleanValue :
		GeneralValue, IBooleanValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal bool val;

		/// <summary>
		/// ConstValue passes a null owner and overrides only IsReadOnly, making it return true.
		/// </summary>
		private class ConstValue: BooleanValue
		{
			public ConstValue(bool value): base(null, value) {}

			public override bool IsReadOnly { 
				get {
					return true;
				}
			}
		}

		public static readonly BooleanValue TrueValue = new ConstValue(true);
		public static readonly BooleanValue FalseValue = new ConstValue(false);

		protected BooleanValue(XmlLoaderInfo info): base(info) {}

		public override Type ValueType {
			get {
				return typeof(bool);
			}
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Unboxing cast: a null or a boxed non-bool throws here and leaves val untouched.
				Value = (bool)value;
			}
		}

		public BooleanValue(DataObject owner, bool value) : base(owner)
		{
			this.val = value;
		}

		public bool Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Example: with val true, assigning true returns with no event. Assigning
					// false builds args (this, true, false), stores false, then calls
					// OnValueChanged.
					if(value != val) {
						ValueChangeEventArgs args = new ValueChangeEventArgs(this, val, value);
						this.val = value;
						this.OnValueChanged(args);
					}
				}
			}
		}

		public override string ToString()
		{
			// The text depends on which language is current when ToString runs, not when the value
			// was created.
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}
		
	}
}
