using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region BaseCodeNode
	/// <summary>
	/// Stands for <c>base</c> inside a given object; it is made during resolution and belongs to no tree.
	/// </summary>
	public class BaseCodeNode : ObjectStubCodeNode
	{
		private readonly ICodeCompletionObject parent;

		/// <exception cref="ArgumentNullException"><paramref name="parent"/> is <see langword="null"/>.</exception>
		public BaseCodeNode(ICodeCompletionObject parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			this.parent = parent;
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.BaseValue;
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
	}
	#endregion BaseCodeNode
}
