using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region FieldCodeNode
	/// <summary>
	/// Represents a field (or field constant) declaration.
	/// </summary>
	public class FieldCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="FieldCodeNode"/>.
		/// </summary>
		public FieldCodeNode(string name, ITypeLiteral type, CodeCompletionAdditionals additionals)
			: base(new GeneralName(new SimpleName(name)), additionals, type)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Field;
			}
		}
	}
	#endregion FieldCodeNode
}
