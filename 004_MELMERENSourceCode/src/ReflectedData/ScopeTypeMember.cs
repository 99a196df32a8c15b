/*
 * Adds class or instance scope to access-carrying reflected members: the constructor stores the
 * shared MemberScopeValue, and Scope returns it to satisfy the base class's abstract Scope.
 */
using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// ScopeTypeMember
	/// </summary>
	public abstract class ScopeTypeMember : AccessTypeMember {
		private MemberScopeValue scope;
		public override IMemberScopeValue Scope {
			get {
				return scope;
			}
		}
		public ScopeTypeMember(LanguageEntity parentEntity, MemberAccess access, MemberScope scope, bool parentObfuscated, ICustomAttributeProvider attributeProvider) : base(parentEntity, access, parentObfuscated, attributeProvider) {
			this.scope = MemberScopeValue.GetMemberScopeValue(scope);
		}
	}
}
