using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region IndexerCodeNode
	/// <summary>
	/// Represents an indexer declaration; its name is set only for an explicit interface implementation.
	/// </summary>
	public class IndexerCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="IndexerCodeNode"/> for an indexer declared as <c>this[…]</c>.
		/// </summary>
		public IndexerCodeNode(CodeCompletionAdditionals additionals, ITypeLiteral type)
			: base(null, additionals, type)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="IndexerCodeNode"/> for an indexer declared as <c>Interface.this[…]</c>.
		/// </summary>
		public IndexerCodeNode(GeneralName name, CodeCompletionAdditionals additionals, ITypeLiteral type)
			: base(name, additionals, type)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Indexer;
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
	#endregion IndexerCodeNode
}
