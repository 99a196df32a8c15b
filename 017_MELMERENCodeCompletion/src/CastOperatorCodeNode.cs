using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region CastOperatorCodeNode
	/// <summary>
	/// Represents a user-defined conversion operator; it is named by its framework name,
	/// <c>op_Implicit</c> or <c>op_Explicit</c>.
	/// </summary>
	public class CastOperatorCodeNode : AbstractNontypeMemberCodeNode
	{
		private readonly bool isImplicit;

		/// <summary>
		/// Initializes a new instance of <see cref="CastOperatorCodeNode"/>.
		/// </summary>
		/// <param name="additionals">The modifiers.</param>
		/// <param name="type">The target type of the conversion.</param>
		/// <param name="isImplicit"><c>true</c> for an <c>implicit</c> operator, <c>false</c> for an <c>explicit</c> one.</param>
		public CastOperatorCodeNode(CodeCompletionAdditionals additionals, ITypeLiteral type, bool isImplicit)
			: base(null, additionals, type)
		{
			this.isImplicit = isImplicit;
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.CastOperator;
			}
		}

		/// <inheritdoc/>
		public override string Name
		{
			get
			{
				return isImplicit ? "op_Implicit" : "op_Explicit";
			}
		}
	}
	#endregion CastOperatorCodeNode
}
