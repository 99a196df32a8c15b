/*
 * Abstract base that adds a linkage value, held in the field virtuality and exposed as Linkage, to
 * members that already carry access, scope and hiding. Deep cloning copies the linkage value after
 * the base classes copy theirs. For code completion it adds the Abstract flag whenever the
 * Abstract bit is set in the linkage.
 */
using System;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLAttribute("virtuality", "Linkage")]
	public abstract class LinkageTypeMember : ScopeTypeMember, IHasLinkage, ICodeCompletionObject
	{
		protected LinkageTypeMember(XmlLoaderInfo info): base( info)
		{}

		/// <summary>
		/// Does not create the virtuality value; only the full constructor does.
		/// </summary>
		protected LinkageTypeMember(LanguageEntity owner): base( owner)
		{}

		public LinkageTypeMember( LanguageEntity owner, MemberAccess access, MemberScope scope, bool hidingAllowed, CodeLinkage virtuality)
			: base( owner, access, scope, hidingAllowed)
		{
			this.virtuality = new CodeLinkageValue( this, virtuality);
		}

		ICodeLinkageValue IHasLinkage.Linkage
		{
			get
			{
				return virtuality;
			}
		}

		public CodeLinkageValue Linkage
		{
			get
			{
				return virtuality;
			}
		}

		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			base.OnCreateDeepClone(codeObject);

			IHasLinkage hl = codeObject as IHasLinkage;

			// A non-null object without linkage still throws ArgumentNullException.
			if (hl == null)
			{
				throw new ArgumentNullException("codeObject");
			}

			virtuality.Value = hl.Linkage.Value;
		}

		protected override CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				CodeCompletionAdditionals ret = base.CodeCompletionAdditionals;

				// A bit test, so a linkage that combines Abstract with other bits still gives the
				// Abstract flag.
				if ((((int)virtuality.Value) & (int)CodeLinkage.Abstract) != 0)
				{
					ret |= CodeCompletionAdditionals.Abstract;
				}

				return ret;
			}
		}

		internal CodeLinkageValue virtuality;
	}
}
