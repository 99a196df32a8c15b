/*
 * Read-only wrapper for a FieldModifier member, with three shared instances created with a null
 * creator and picked by GetFieldModifierValue; both setters throw.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
	public class FieldModifierValue : EnumValue, IFieldModifierValue {
		private FieldModifier val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// None, Constant and ReadOnly each map to their shared instance; any other value throws
		/// ArgumentOutOfRangeException naming "value".
		/// </summary>
		public static FieldModifierValue GetFieldModifierValue(FieldModifier value) {
			switch (value) {
				case FieldModifier.None:
					return NoneValue;
				case FieldModifier.Constant:
					return ConstantValue;
				case FieldModifier.ReadOnly:
					return ReadOnlyValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		protected FieldModifierValue(DataObject creator, FieldModifier value) : base(creator) {
			val = value;
		}

		public FieldModifier Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static FieldModifierValue NoneValue = new FieldModifierValue(null, FieldModifier.None);
		public static FieldModifierValue ReadOnlyValue = new FieldModifierValue(null, FieldModifier.ReadOnly);
		public static FieldModifierValue ConstantValue = new FieldModifierValue(null, FieldModifier.Constant);
	}
}
