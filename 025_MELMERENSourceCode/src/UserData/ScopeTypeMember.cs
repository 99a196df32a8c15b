/*
 * Abstract base that adds a member scope and a hiding flag, each wrapped in a value owned by the
 * member, on top of access. It overrides Scope and IsHiding to return these values; in XML,
 * hidingAllowed defaults to false.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLAttribute("scope", "Scope")]
	[XMLAttribute("hidingAllowed", "IsHiding", Default=false)]
	public abstract class ScopeTypeMember : AccessTypeMember
	{
		protected ScopeTypeMember(XmlLoaderInfo info): base( info)
		{}

		/// <summary>
		/// Does not create scope or hidingAllowed; only the full constructor does.
		/// </summary>
		protected ScopeTypeMember(LanguageEntity owner): base( owner)
		{}

		public ScopeTypeMember( LanguageEntity owner, MemberAccess access, MemberScope scope, bool hidingAllowed)
			: base( owner, access)
		{
			this.scope = new MemberScopeValue( this, scope);
			this.hidingAllowed = new BooleanValue( this, hidingAllowed);
		}

		public override MemberScopeValue Scope
		{
			get
			{
				return scope;
			}
		}

		public override BooleanValue IsHiding
		{
			get
			{
				// Returns the stored value object, so callers can change it in place.
				return hidingAllowed;
			}
		}

		internal MemberScopeValue scope;
		internal BooleanValue hidingAllowed;
	}
}
