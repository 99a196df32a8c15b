/*
 * Read-only wrapper for a ClassInheritance member, exposed through IClassInheritanceValue, with
 * four shared instances created with a null creator and picked by GetInheritanceModifierValue;
 * both setters throw.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
	public class InheritanceModifierValue : EnumValue, IClassInheritanceValue {
		private ClassInheritance val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Abstract, Normal, Sealed and Static each return their shared instance, so equal members
		/// give the same object; any other value throws ArgumentOutOfRangeException naming "value".
		/// </summary>
		public static InheritanceModifierValue GetInheritanceModifierValue(ClassInheritance value) {
			switch (value) {
				case ClassInheritance.Abstract:
					return AbstractValue;
				case ClassInheritance.Normal:
					return NormalValue;
				case ClassInheritance.Sealed:
					return SealedValue;
				case ClassInheritance.Static:
					return StaticValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		protected InheritanceModifierValue(DataObject creator, ClassInheritance value) : base(creator) {
			val = value;
		}

		public ClassInheritance Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static InheritanceModifierValue AbstractValue = new InheritanceModifierValue(null, ClassInheritance.Abstract);
		public static InheritanceModifierValue NormalValue = new InheritanceModifierValue(null, ClassInheritance.Normal);
		public static InheritanceModifierValue SealedValue = new InheritanceModifierValue(null, ClassInheritance.Sealed);
		public static InheritanceModifierValue StaticValue = new InheritanceModifierValue(null, ClassInheritance.Static);
	}
}
