/*
 * Read-only wrapper for a MemberAccess member, with five shared instances created with a null
 * creator and picked by GetMemberAccessValue; UntypedValue gives the boxed member, and both
 * setters throw.
 */
namespace MELMEREN.SourceCode.ReflectedData {
	public class MemberAccessValue : EnumValue, IMemberAccessValue {
		private MemberAccess val;

		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		protected MemberAccessValue(DataObject creator, MemberAccess value) : base(creator) {
			val = value;
		}

		/// <summary>
		/// Each of the five listed levels maps to its shared instance; any other value throws
		/// NotImplementedException carrying the value's text.
		/// </summary>
		public static MemberAccessValue GetMemberAccessValue(MemberAccess value) {
			switch (value) {
				case MemberAccess.Private:
					return MemberAccessValue.PrivateValue;
				case MemberAccess.Internal:
					return MemberAccessValue.InternalValue;
				case MemberAccess.Protected:
					return MemberAccessValue.ProtectedValue;
				case MemberAccess.ProtectedInternal:
					return MemberAccessValue.ProtectedInternalValue;
				case MemberAccess.Public:
					return MemberAccessValue.PublicValue;
				default:
					throw new System.NotImplementedException(value.ToString());
			}
		}

		public MemberAccess Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Shared instances: reference comparison works for values obtained through
		/// GetMemberAccessValue.
		/// </summary>
		public static readonly MemberAccessValue PrivateValue = new MemberAccessValue(null, MemberAccess.Private);
		public static readonly MemberAccessValue InternalValue = new MemberAccessValue(null, MemberAccess.Internal);
		public static readonly MemberAccessValue ProtectedValue = new MemberAccessValue(null, MemberAccess.Protected);
		public static readonly MemberAccessValue ProtectedInternalValue = new MemberAccessValue(null, MemberAccess.ProtectedInternal);
		public static readonly MemberAccessValue PublicValue = new MemberAccessValue(null, MemberAccess.Public);
	}
}
