using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region TypeInitializerCodeNode
	/// <summary>
	/// Represents a static constructor (type initializer) declaration.
	/// </summary>
	public class TypeInitializerCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="TypeInitializerCodeNode"/>.
		/// </summary>
		public TypeInitializerCodeNode(CodeCompletionAdditionals additionals)
			: base(null, additionals, DefaultTypeLiteralBuiltin.Void)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.TypeInitializer;
			}
		}
	}
	#endregion TypeInitializerCodeNode
}
