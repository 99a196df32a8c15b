using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region DestructorCodeNode
	/// <summary>
	/// Represents a destructor declaration.
	/// </summary>
	public class DestructorCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="DestructorCodeNode"/>.
		/// </summary>
		public DestructorCodeNode(CodeCompletionAdditionals additionals)
			: base(null, additionals, DefaultTypeLiteralBuiltin.Void)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Destructor;
			}
		}
	}
	#endregion DestructorCodeNode
}
