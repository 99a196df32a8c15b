/*
 * Adds a member access level to a proper type member. The level is held in a MemberAccessValue,
 * copied from the source when a deep clone is filled, and turned into code-completion flags that
 * are added to the flags from the base class.
 */
using System;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLAttribute("access", "Access")]
	public abstract class AccessTypeMember : ProperTypeMember, IHasMemberAccess
	{
		internal MemberAccessValue access;

		protected AccessTypeMember(XmlLoaderInfo info) : base(info)
		{
		}

		protected AccessTypeMember(LanguageEntity owner) : base(owner)
		{
		}

		public AccessTypeMember(LanguageEntity owner, MemberAccess access) : this(owner)
		{
			this.access = new MemberAccessValue(this, access);
		}

		IMemberAccessValue IHasMemberAccess.Access
		{
			get
			{
				return this.access;
			}
		}

		public MemberAccessValue Access
		{
			get
			{
				return this.access;
			}
		}

		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			base.OnCreateDeepClone(codeObject);

			IHasMemberAccess member = codeObject as IHasMemberAccess;
			if(member == null)
			{
				throw new ArgumentNullException("codeObject");
			}

			// The level is copied only when both the source and this clone hold an access value;
			// otherwise the clone keeps its own value.
			if(member.Access != null && this.access != null)
			{
				this.access.Value = member.Access.Value;
			}
		}

		protected override CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;

				// Private adds no flag, and Friend maps to the Internal flag. A value outside
				// these five cases throws InvalidOperationException.
				switch(this.access.Value)
				{
					case MemberAccess.Private:
						break;
					case MemberAccess.Protected:
						result |= CodeCompletionAdditionals.Protected;
						break;
					case MemberAccess.ProtectedFriend:
						result |= CodeCompletionAdditionals.ProtectedFriend;
						break;
					case MemberAccess.Friend:
						result |= CodeCompletionAdditionals.Internal;
						break;
					case MemberAccess.Public:
						result |= CodeCompletionAdditionals.Public;
						break;
					default:
						throw new InvalidOperationException();
				}

				return result;
			}
		}
	}
}
