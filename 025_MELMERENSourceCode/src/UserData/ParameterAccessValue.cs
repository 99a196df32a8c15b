/*
 * Holds a ParameterAccess enum for a DataObject, and announces each real change through
 * OnValueChanged.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class ParameterAccessValue: EnumValue,
		IParameterAccessValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		internal ParameterAccess val;

		protected ParameterAccessValue(XmlLoaderInfo info): base(info) {}

		public ParameterAccessValue(DataObject owner, ParameterAccess value): base(owner)
		{
			this.val = value;
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				// A null or a wrongly typed boxed argument makes this cast throw before Value is
				// touched.
				Value = (ParameterAccess)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(ParameterAccess);
			}
		}

		public ParameterAccess Value	{
			get	{
				return this.val;
			}
			set	{
				lock(this) {
					// Unchanged values raise no event. A change builds the args while val still
					// holds the old value, then stores the new value and notifies.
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
