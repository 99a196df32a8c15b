/*
 * Immutable enumeration value for a type's stereotype: one shared instance exists for each of the
 * three ClassStereotype cases, GetClassTypeValue hands them out, and both value setters throw the
 * read-only exception.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// ClassTypeValue ()
	/// </summary>
	public class ClassTypeValue : EnumValue, IClassTypeValue {
		private ClassStereotype val;
		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}
		public static ClassTypeValue ClassValue = new ClassTypeValue(null, ClassStereotype.Class);
		public static ClassTypeValue InterfaceValue = new ClassTypeValue(null, ClassStereotype.Interface);
		public static ClassTypeValue StructureValue = new ClassTypeValue(null, ClassStereotype.Structure);
		/// <summary>
		/// Callers receive the shared instance rather than a new one, so equal stereotypes give the
		/// same object; any stereotype other than the three throws ArgumentOutOfRangeException.
		/// </summary>
		public static ClassTypeValue GetClassTypeValue(ClassStereotype value) {
			switch (value) {
			case ClassStereotype.Class :
				return ClassValue;
			case ClassStereotype.Structure :
				return StructureValue;
			case ClassStereotype.Interface :
				return InterfaceValue;
			default :
				throw new ArgumentOutOfRangeException("value");
			}
		}
		protected ClassTypeValue(DataObject creator, ClassStereotype value) : base(creator) {
			val = value;
		}
		public ClassStereotype Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}
	}
}
