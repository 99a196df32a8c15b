/*
 * Wraps a ClassStereotype enum for a DataObject. Both UntypedValue and Value write through one
 * setter, which fires OnValueChanged only on an actual change.
 */
using System;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class ClassTypeValue: EnumValue,
		IClassTypeValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal ClassStereotype val;
	
		protected ClassTypeValue(XmlLoaderInfo info): base(info) {}


		public ClassTypeValue(DataObject owner, ClassStereotype value) : base(owner)
		{
			this.val = value;
		}

		public override Type ValueType {
			get {
				return typeof(ClassStereotype);
			}
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// Unboxing cast: null or an object of an unrelated boxed type throws before Value
				// is reached.
				Value = (ClassStereotype)value;
			}
		}

		public ClassStereotype Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// A write equal to the current stereotype is ignored. A different one records
					// old and new in the args first, then stores and notifies.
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
