using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region ParameterCodeNode
	/// <summary>
	/// Represents a formal parameter of a method, indexer, operator, constructor or delegate.
	/// </summary>
	public class ParameterCodeNode : AbstractVariableCodeNode
	{
		private readonly CodeCompletionAdditionals additionals;

		/// <summary>
		/// Initializes a new instance of <see cref="ParameterCodeNode"/>.
		/// </summary>
		/// <param name="name">The parameter name (empty when error recovery supplied the parameter).</param>
		/// <param name="type">The parameter type.</param>
		/// <param name="input">The value goes into the method (all but <c>out</c> parameters).</param>
		/// <param name="output">The value comes back from the method (<c>out</c> and <c>ref</c> parameters).</param>
		/// <param name="paramArray">A <c>params</c> array.</param>
		public ParameterCodeNode(string name, ITypeLiteral type, bool input, bool output, bool paramArray)
			: base(name, type)
		{
			if (input)
			{
				additionals |= CodeCompletionAdditionals.ParameterIn;
			}
			if (output)
			{
				additionals |= CodeCompletionAdditionals.ParameterOut;
			}
			if (paramArray)
			{
				additionals |= CodeCompletionAdditionals.ParameterArray;
			}
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Parameter;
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
	}
	#endregion ParameterCodeNode
}
