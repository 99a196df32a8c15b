/*
 * Exposes a read-only bool that reports whether a given CodeValue currently holds ExternCode.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable()]
	public class ExternBooleanValue :
		GeneralValue, IBooleanValue, IGeneralValue, IChangeNotifier, IHasReadOnly
	{
		private CodeValue codeValue;

		public ExternBooleanValue(DataObject owner, CodeValue codeValue):	base(owner)
		{
			this.codeValue = codeValue;
		}

		public override object UntypedValue {
			get {
				return Value;
			}
			set {
				Value = (bool)value;
			}
		}

		public override Type ValueType {
			get {
				return typeof(bool);
			}
		}

		public bool Value	{
			get	{
				// The result is computed on every read: false if there is no CodeValue or its code
				// is null or of another kind.
				return ( (codeValue != null) &&
					(codeValue.Value is ExternCode));
			}
			// Assignments are discarded, and IsReadOnly reports true.
			set	{}
		}

		public override bool IsReadOnly { 
			get {
				return true;
			}
		}
	}
}
