/*
 * Read-only boolean wrapper: two shared instances serve all callers, both setters throw, and
 * ToString renders the value through the current language's formatter.
 */
using System.ComponentModel;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.ReflectedData {
	[TypeConverter(typeof(BooleanValueConverter))]
	public class BooleanValue : GeneralValue, IBooleanValue {
		private bool val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Returns one of the two shared instances, so equal booleans always give the same object.
		/// </summary>
		public static BooleanValue GetBooleanValue(bool value) {
			if (value) {
				return TrueValue;
			} else {
				return FalseValue;
			}
		}

		public override string ToString() {
			// Formatting uses whichever language is current at call time, not at creation.
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(this.val);
		}

		protected BooleanValue(DataObject creator, bool value) : base(creator) {
			val = value;
		}

		public bool Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static readonly BooleanValue TrueValue = new BooleanValue(null, true);
		public static readonly BooleanValue FalseValue = new BooleanValue(null, false);
	}
}
