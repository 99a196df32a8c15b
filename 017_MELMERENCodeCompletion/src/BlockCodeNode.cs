using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region BlockCodeNode
	/// <summary>
	/// Represents a statement block; its container lists the local variables declared in it.
	/// </summary>
	public class BlockCodeNode : ObjectStubCodeNode, ICodeCompletionContainer
	{
		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Block;
			}
		}

		/// <inheritdoc/>
		public override ICodeCompletionContainer Container
		{
			get
			{
				return this;
			}
		}
	}
	#endregion BlockCodeNode
}
