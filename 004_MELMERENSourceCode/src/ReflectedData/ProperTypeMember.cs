using System.Reflection;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// ProperTypeMember
	/// </summary>
	public abstract class ProperTypeMember : TypeMember, IProperTypeMember {

		#region IHasUnsafeMember Members

		public abstract IBooleanValue IsUnsafeMember {
			get;
		}

		#endregion

		#region IHasMemberScope Members

		public abstract IMemberScopeValue Scope {
			get;
		}

		#endregion

		#region ICodeCompletionObject Members

		/// <summary>
		/// Instance members get the InstanceMember flag, which member access through a value
		/// looks for; Class-scoped members keep the base flags.
		/// </summary>
		protected override CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
				if (this.Scope.Value == MemberScope.Instance)
					result |= CodeCompletionAdditionals.InstanceMember;
				return result;
			}
		}

		#endregion

		public ProperTypeMember(LanguageEntity parentEntity, bool parentObfuscated, ICustomAttributeProvider attributeProvider) : base(parentEntity, parentObfuscated, attributeProvider) {
		}
	}
}
