using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region AbstractNontypeMemberCodeNode
	/// <summary>
	/// Base of the member nodes that are no type: fields, methods, properties, events, indexers, operators,
	/// constructors, destructors and type initializers. The formal parameters are the
	/// <see cref="ParameterCodeNode"/>s added to the node; they are also its variables.
	/// </summary>
	public abstract class AbstractNontypeMemberCodeNode : ObjectStubCodeNode, ICodeCompletionContainer
	{
		private readonly GeneralName name;
		private readonly ITypeLiteral type;
		private CodeCompletionAdditionals additionals;
		private readonly ParametersClass formalParameters = new ParametersClass();

		/// <summary>
		/// Initializes the member.
		/// </summary>
		/// <param name="name">The member name, qualified by the interface for an explicit interface implementation; <see langword="null"/> for members without a name.</param>
		/// <param name="additionals">The modifiers.</param>
		/// <param name="type">The type of the member (the return type for methods and operators); <see langword="null"/> when a subclass gives <see cref="Type"/> itself.</param>
		protected AbstractNontypeMemberCodeNode(GeneralName name, CodeCompletionAdditionals additionals, ITypeLiteral type)
		{
			this.name = name;
			this.additionals = additionals;
			this.type = type;
		}

		/// <inheritdoc/>
		public override void Add(CodeNode node)
		{
			base.Add(node);
			ParameterCodeNode parameterNode = node as ParameterCodeNode;
			if (parameterNode != null)
			{
				formalParameters.Add(parameterNode);
			}
		}

		/// <summary>
		/// Sets or clears a flag of <see cref="Additionals"/> (used for the accessors found later in the text).
		/// </summary>
		protected void SetAdditional(CodeCompletionAdditionals flag, bool value)
		{
			additionals = value ? additionals | flag : additionals & ~flag;
		}

		/// <summary>
		/// The last identifier of the name; empty for members without a name.
		/// </summary>
		public override string Name
		{
			get
			{
				if (name == null)
				{
					return string.Empty;
				}
				QualName last = name;
				while (last.Tail != null)
				{
					last = last.Tail;
				}
				return last.Name.Identifier;
			}
		}

		/// <summary>
		/// The interface part of the name (all but its last identifier), or <see langword="null"/> when the
		/// member implements no interface member explicitly.
		/// </summary>
		public override GeneralName ExplicitlyImplementedInterface
		{
			get
			{
				if (name == null || name.Tail == null)
				{
					return null;
				}
				GeneralName result = new GeneralName(name.Alias, name.Name);
				QualName target = result;
				for (QualName source = name.Tail; source.Tail != null; source = source.Tail)
				{
					target.Tail = new QualName(source.Name);
					target = target.Tail;
				}
				return result;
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

		/// <inheritdoc/>
		public override ICodeCompletionParameters FormalParameters
		{
			get
			{
				return formalParameters;
			}
		}

		/// <inheritdoc/>
		public override CodeCompletionAdditionals Additionals
		{
			get
			{
				return additionals;
			}
		}

		/// <summary>
		/// The member itself: its parameters are the variables seen in its body.
		/// </summary>
		public override ICodeCompletionContainer Container
		{
			get
			{
				return this;
			}
		}
	}
	#endregion AbstractNontypeMemberCodeNode
}
