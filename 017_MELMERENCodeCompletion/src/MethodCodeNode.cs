using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region MethodCodeNode
	/// <summary>
	/// Represents a method declaration; type parameters and formal parameters are added as child nodes.
	/// </summary>
	public class MethodCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="MethodCodeNode"/>.
		/// </summary>
		public MethodCodeNode(GeneralName name, ITypeLiteral type, CodeCompletionAdditionals additionals)
			: base(name, additionals, type)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Method;
			}
		}
	}
	#endregion MethodCodeNode
}
