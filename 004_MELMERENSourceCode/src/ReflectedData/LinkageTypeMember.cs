/*
 * Adds a linkage value to scoped reflected members: the constructor stores the shared
 * CodeLinkageValue for the given CodeLinkage, Linkage exposes it, and code completion gains the
 * Sealed flag when the linkage has SealedFlag set.
 */
using System.Reflection;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// LinkageTypeMember
	/// </summary>
	public abstract class LinkageTypeMember : ScopeTypeMember, IHasLinkage {

		#region ICodeCompletionObject Members

		protected override CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
				// SealedFlag is tested as a bit, so a linkage that combines it with other bits
				// still counts as sealed.
				if ((virtuality.Value & CodeLinkage.SealedFlag) != 0)
					result |= CodeCompletionAdditionals.Sealed;
				return result;
			}
		}

		#endregion

		#region IHasLinkage Members

		private CodeLinkageValue virtuality;

		public ICodeLinkageValue Linkage {
			get { return virtuality; }
		}

		#endregion

		public LinkageTypeMember(LanguageEntity parentEntity, MemberAccess access, MemberScope scope, CodeLinkage virtuality, bool parentObfuscated, ICustomAttributeProvider attributeProvider) : base(parentEntity, access, scope, parentObfuscated, attributeProvider) {
			this.virtuality = CodeLinkageValue.GetCodeLinkageValue(virtuality);
		}
	}
}
