/*
 * Read-only wrapper for a ParameterAccess member, with three shared instances, In, Out and Ref,
 * created with a null creator and picked by GetParameterAccessValue; both setters throw.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
	public class ParameterAccessValue : EnumValue, IParameterAccessValue {
		private ParameterAccess val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// In, Out and Ref each return their shared instance, so equal members give the same
		/// object; any other value throws ArgumentOutOfRangeException naming "value".
		/// </summary>
		public static ParameterAccessValue GetParameterAccessValue(ParameterAccess value) {
			switch (value) {
				case ParameterAccess.In:
					return ParameterAccessValue.InValue;
				case ParameterAccess.Out:
					return ParameterAccessValue.OutValue;
				case ParameterAccess.Ref:
					return ParameterAccessValue.RefValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		protected ParameterAccessValue(DataObject creator, ParameterAccess value) : base(creator) {
			val = value;
		}

		public ParameterAccess Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static ParameterAccessValue InValue = new ParameterAccessValue(null, ParameterAccess.In);
		public static ParameterAccessValue OutValue = new ParameterAccessValue(null, ParameterAccess.Out);
		public static ParameterAccessValue RefValue = new ParameterAccessValue(null, ParameterAccess.Ref);
	}
}
