using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region PropertyCodeNode
	/// <summary>
	/// Represents a property declaration.
	/// </summary>
	public class PropertyCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="PropertyCodeNode"/>.
		/// </summary>
		public PropertyCodeNode(GeneralName name, ITypeLiteral type, CodeCompletionAdditionals additionals)
			: base(name, additionals, type)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Property;
			}
		}

		/// <summary>
		/// Gets or sets whether a <c>get</c> accessor was declared.
		/// </summary>
		public bool HasGetter
		{
			get
			{
				return (Additionals & CodeCompletionAdditionals.HasGetter) != 0;
			}
			set
			{
				SetAdditional(CodeCompletionAdditionals.HasGetter, value);
			}
		}

		/// <summary>
		/// Gets or sets whether a <c>set</c> accessor was declared.
		/// </summary>
		public bool HasSetter
		{
			get
			{
				return (Additionals & CodeCompletionAdditionals.HasSetter) != 0;
			}
			set
			{
				SetAdditional(CodeCompletionAdditionals.HasSetter, value);
			}
		}
	}
	#endregion PropertyCodeNode
}
