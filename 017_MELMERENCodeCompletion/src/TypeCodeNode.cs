using System;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region TypeCodeNode
	/// <summary>
	/// Represents a type declaration: class, struct, interface, enumeration or delegate. Members, type
	/// parameters and (for a delegate) formal parameters are added as child nodes.
	/// </summary>
	public class TypeCodeNode : ObjectStubCodeNode, ICodeCompletionContainer, ICodeCompletionBaseTypes
	{
		private readonly string name;
		private readonly CodeCompletionClassification classification;
		private readonly CodeCompletionAdditionals additionals;
		private readonly ITypeLiteral delegateType;
		private readonly ParametersClass formalParameters = new ParametersClass();
		private readonly PrivateInterfaces interfaces = new PrivateInterfaces();
		private ITypeLiteral baseType;

		#region PrivateInterfaces class

		private class PrivateInterfaces : ICountedEnumerable<ITypeLiteral>
		{
			internal readonly List<ITypeLiteral> types = new List<ITypeLiteral>();

			public int Count
			{
				get
				{
					return types.Count;
				}
			}

			public IEnumerator<ITypeLiteral> GetEnumerator()
			{
				return types.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		#endregion PrivateInterfaces class

		#region Initializion

		/// <summary>
		/// Initializes a new instance of <see cref="TypeCodeNode"/> for a class, struct, interface or enumeration.
		/// </summary>
		public TypeCodeNode(string name, CodeCompletionClassification classification, CodeCompletionAdditionals additionals)
			: this(name, classification, additionals, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="TypeCodeNode"/>; <paramref name="delegateType"/> is the return type of a delegate.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentException"><paramref name="classification"/> is no type declaration.</exception>
		public TypeCodeNode(string name, CodeCompletionClassification classification, CodeCompletionAdditionals additionals, ITypeLiteral delegateType)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (!classification.IsTypeDeclaration())
			{
				throw new ArgumentException("Not a type declaration.", "classification");
			}
			this.name = name;
			this.classification = classification;
			this.additionals = additionals;
			this.delegateType = delegateType;
		}

		#endregion Initializion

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
		/// Adds a type of the base list other than the base class (an interface, or any base of a struct or interface).
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="type"/> is <see langword="null"/>.</exception>
		public void AddInterfaceName(ITypeLiteral type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			interfaces.types.Add(type);
		}

		#region ICodeCompletionBaseTypes Members

		/// <summary>
		/// Gets or sets the base class given in the base list (<see langword="null"/> when none was written).
		/// </summary>
		public ITypeLiteral BaseType
		{
			get
			{
				return baseType;
			}
			set
			{
				baseType = value;
			}
		}

		/// <inheritdoc/>
		public ICountedEnumerable<ITypeLiteral> Interfaces
		{
			get
			{
				return interfaces;
			}
		}

		#endregion ICodeCompletionBaseTypes Members

		#region ICodeCompletionObject Members

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return classification;
			}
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
		public override CodeCompletionAdditionals Additionals
		{
			get
			{
				return additionals;
			}
		}

		/// <inheritdoc/>
		public override ICodeCompletionBaseTypes BaseTypes
		{
			get
			{
				return this;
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

		/// <summary>
		/// The return type of a delegate.
		/// </summary>
		/// <exception cref="InvalidOperationException">The type is no delegate.</exception>
		public override ITypeLiteral Type
		{
			get
			{
				if (delegateType == null)
				{
					return base.Type;
				}
				return delegateType;
			}
		}

		/// <summary>
		/// The formal parameters of a delegate.
		/// </summary>
		/// <exception cref="InvalidOperationException">The type is no delegate.</exception>
		public override ICodeCompletionParameters FormalParameters
		{
			get
			{
				if (classification != CodeCompletionClassification.Delegate)
				{
					return base.FormalParameters;
				}
				return formalParameters;
			}
		}

		#endregion ICodeCompletionObject Members
	}
	#endregion TypeCodeNode
}
