using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region EnumMemberCodeNode
	/// <summary>
	/// Represents a member of an enumeration declaration; its type is the enumeration.
	/// </summary>
	public class EnumMemberCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="EnumMemberCodeNode"/>.
		/// </summary>
		public EnumMemberCodeNode(string name)
			: base(new GeneralName(new SimpleName(name)), CodeCompletionAdditionals.Constant | CodeCompletionAdditionals.VisibilityPublic, null)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.EnumMember;
			}
		}

		/// <summary>
		/// The name of the enclosing enumeration, which the resolver looks up from inside it.
		/// </summary>
		public override ITypeLiteral Type
		{
			get
			{
				return new DefaultTypeLiteralName(new GeneralName(new SimpleName(Parent.Name)));
			}
		}
	}
	#endregion EnumMemberCodeNode
}
