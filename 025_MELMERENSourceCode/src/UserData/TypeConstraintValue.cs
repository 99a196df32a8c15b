using System;
using MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Holds a TypeConstraint and raises a change event only when a different value is assigned.
	/// </summary>
	[Serializable()]
	public class TypeConstraintValue: EnumValue,
		ITypeConstraintValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal TypeConstraint val;

		protected TypeConstraintValue(XmlLoaderInfo info): base(info) {}

		public override Type ValueType {
			get {
				return typeof(TypeConstraint);
			}
		}

		public override Object UntypedValue {
			get {
				return Value;
			}
			set {
				// The object must be a boxed TypeConstraint or its underlying type; anything else
				// throws.
				this.Value = (TypeConstraint)value;
			}
		}

		public TypeConstraintValue(DataObject owner,
			TypeConstraint       value):
			base(owner)
			{
				this.val = value;
			}

		public TypeConstraint Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Assigning the current value raises no event.
					if(value != val) {
						// The args are built before the field changes so they carry the old value.
						ValueChangeEventArgs args = new ValueChangeEventArgs(this, val, value);
						this.val = value;
						this.OnValueChanged(args);
					}
				}
			}
		}
	}
}
