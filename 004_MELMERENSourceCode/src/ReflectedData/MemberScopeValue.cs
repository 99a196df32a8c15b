/*
 * Read-only wrapper for a MemberScope member, with two shared instances, Class and Instance,
 * picked by GetMemberScopeValue; both setters throw.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
	public class MemberScopeValue : EnumValue, IMemberScopeValue {
		private MemberScope val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Instance and Class return their shared instance; any other value throws
		/// ArgumentOutOfRangeException naming "value".
		/// </summary>
		public static MemberScopeValue GetMemberScopeValue(MemberScope value) {
			switch (value) {
				case MemberScope.Instance:
					return MemberScopeValue.InstanceValue;
				case MemberScope.Class:
					return MemberScopeValue.ClassValue;
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}

		protected MemberScopeValue(DataObject creator, MemberScope value) : base(creator) {
			val = value;
		}

		public MemberScope Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static readonly MemberScopeValue ClassValue = new MemberScopeValue(null, MemberScope.Class);
		public static readonly MemberScopeValue InstanceValue = new MemberScopeValue(null, MemberScope.Instance);
	}
}
