using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region ConstructorCodeNode
	/// <summary>
	/// Represents an instance constructor declaration.
	/// </summary>
	public class ConstructorCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="ConstructorCodeNode"/>.
		/// </summary>
		public ConstructorCodeNode(CodeCompletionAdditionals additionals)
			: base(null, additionals, DefaultTypeLiteralBuiltin.Void)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Constructor;
			}
		}
	}
	#endregion ConstructorCodeNode
}
