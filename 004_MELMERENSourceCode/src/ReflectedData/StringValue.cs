/*
 * Read-only string wrapper; unlike the enum wrappers it has a public constructor, so each call
 * makes a new instance, and a shared Empty instance of a private type stands for the empty string.
 */
using System.ComponentModel;

namespace MELMEREN.SourceCode.ReflectedData {
	[TypeConverter(typeof(StringValueConverter))]
	public class StringValue : GeneralValue, IStringValue {
		private string val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// A null wrapper converts to a null string instead of throwing.
		/// </summary>
		public static implicit operator string(StringValue value) {
			if (value == null) {
				return null;
			}
			return value.val;
		}

		public StringValue(DataObject creator, string value) : base(creator) {
			val = value;
		}

		/// <summary>
		/// Returns the raw string, which is null when constructed with null.
		/// </summary>
		public override string ToString() {
			return val;
		}

		public string Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Typed as IStringValue, so the implicit string conversion above does not apply to it.
		/// </summary>
		public static readonly IStringValue Empty = new StringValueEmpty();

		private class StringValueEmpty : GeneralValue, IStringValue {
			public override object UntypedValue {
				get {
					return string.Empty;
				}
				set {
					throw BuildReadOnlyException();
				}
			}

			public StringValueEmpty() : base(null) {
			}

			public string Value {
				get {
					return string.Empty;
				}
				set {
					BuildReadOnlyException();
				}
			}
		}
	}
}
