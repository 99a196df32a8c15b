using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region LocalVariableCodeNode
	/// <summary>
	/// Represents a local variable or local constant; it is visible from its declaration to the end set by
	/// <see cref="SetVisibleTo"/> (or to the end of its block when that is never called).
	/// </summary>
	public class LocalVariableCodeNode : AbstractVariableCodeNode
	{
		private readonly bool constant;
		private ICodeCompletionBoundary visibleTo;

		#region Boundary class

		private sealed class Boundary : ICodeCompletionBoundary
		{
			private readonly TextLocation location;
			private readonly bool including;

			public Boundary(TextLocation location, bool including)
			{
				this.location = location;
				this.including = including;
			}

			public TextLocation Location
			{
				get
				{
					return location;
				}
			}

			public bool Including
			{
				get
				{
					return including;
				}
			}
		}

		#endregion Boundary class

		/// <summary>
		/// Initializes a new instance of <see cref="LocalVariableCodeNode"/>.
		/// </summary>
		/// <param name="name">The variable name.</param>
		/// <param name="type">The declared type.</param>
		/// <param name="constant"><c>true</c> for a local constant.</param>
		public LocalVariableCodeNode(string name, ITypeLiteral type, bool constant)
			: base(name, type)
		{
			this.constant = constant;
		}

		/// <summary>
		/// Ends the visibility of the variable at <paramref name="location"/>.
		/// </summary>
		/// <param name="location">The end of the scope.</param>
		/// <param name="including">Whether <paramref name="location"/> itself still sees the variable.</param>
		public void SetVisibleTo(TextLocation location, bool including)
		{
			visibleTo = new Boundary(location, including);
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.LocalVariable;
			}
		}

		/// <inheritdoc/>
		public override CodeCompletionAdditionals Additionals
		{
			get
			{
				return constant ? CodeCompletionAdditionals.Constant : CodeCompletionAdditionals.None;
			}
		}

		/// <summary>
		/// Gets the end of the visibility, or <see langword="null"/> while it is open.
		/// </summary>
		public override ICodeCompletionBoundary VisibleTo
		{
			get
			{
				return visibleTo;
			}
		}
	}
	#endregion LocalVariableCodeNode
}
