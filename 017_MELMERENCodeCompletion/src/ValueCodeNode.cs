using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region ValueCodeNode
	/// <summary>
	/// Stands for a value of a given type (the result of an expression), seen from the scope of a given object; it is made during resolution and belongs to no tree.
	/// </summary>
	public class ValueCodeNode : ObjectStubCodeNode
	{
		private readonly ICodeCompletionObject parent;
		private readonly ITypeLiteral type;

		/// <exception cref="ArgumentNullException"><paramref name="parent"/> is <see langword="null"/>.</exception>
		public ValueCodeNode(ICodeCompletionObject parent, ITypeLiteral type)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			this.parent = parent;
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			this.type = type;
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Value;
			}
		}

		/// <inheritdoc/>
		public override ICodeCompletionObject Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// The location of the object it was made in, since the node has no text of its own.
		/// </summary>
		public override ICompilationUnitSegmentRegion Location
		{
			get
			{
				return parent.Location;
			}
		}

		/// <inheritdoc/>
		public override ITypeLiteral Type
		{
			get
			{
				return type;
			}
		}
	}
	#endregion ValueCodeNode
}
