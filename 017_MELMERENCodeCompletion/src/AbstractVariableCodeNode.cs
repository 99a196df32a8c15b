using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region AbstractVariableCodeNode
	/// <summary>
	/// Base of the nodes that <see cref="CodeNode.ListVariables"/> reports: formal parameters and local variables.
	/// </summary>
	public abstract class AbstractVariableCodeNode : ObjectStubCodeNode
	{
		private readonly string name;
		private readonly ITypeLiteral type;

		/// <exception cref="ArgumentNullException"><paramref name="name"/> or <paramref name="type"/> is <see langword="null"/>.</exception>
		protected AbstractVariableCodeNode(string name, ITypeLiteral type)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			this.name = name;
			this.type = type;
		}

		/// <inheritdoc/>
		public override string Name
		{
			get
			{
				return name;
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
	#endregion AbstractVariableCodeNode
}
