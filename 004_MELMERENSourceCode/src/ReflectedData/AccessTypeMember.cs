/*
 * Base for reflected members that carry an access level: the constructor turns the given
 * MemberAccess into a shared MemberAccessValue, Access exposes it, and the code-completion flags
 * inherited from the base class gain one access flag chosen from that value. Subclasses pass in a
 * level they work out from reflection metadata.
 */
using System;
using System.Reflection;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// AccessTypeMember
	/// </summary>
	public abstract class AccessTypeMember : ProperTypeMember, IHasMemberAccess {

		#region ICodeCompletionObject Members

		protected override CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
				// Private adds no flag, so a private member is recognised by having none of the
				// four access flags; a value outside the five cases throws instead of returning
				// flags that could be mistaken for private.
				switch(access.Value) {
					case MemberAccess.Public :
						result |= CodeCompletionAdditionals.ImmediateAccess;
						break;
					case MemberAccess.Protected :
						result |= CodeCompletionAdditionals.ProtectedAccess;
						break;
					case MemberAccess.ProtectedInternal :
						result |= CodeCompletionAdditionals.InternalProtectedAccess;
						break;
					case MemberAccess.Internal :
						result |= CodeCompletionAdditionals.InternalAccess;
						break;
					case MemberAccess.Private :
						break;
					default :
						throw new InvalidOperationException();
				}
				return result;
			}
		}

		#endregion

		private MemberAccessValue access;

		public AccessTypeMember(LanguageEntity parentEntity, MemberAccess access, bool parentObfuscated, ICustomAttributeProvider attributeProvider) : base(parentEntity, parentObfuscated, attributeProvider) {
			this.access = MemberAccessValue.GetMemberAccessValue(access);
		}

		#region IHasMemberAccess Members

		public IMemberAccessValue Access {
			get { return access; }
		}

		#endregion
	}
}
