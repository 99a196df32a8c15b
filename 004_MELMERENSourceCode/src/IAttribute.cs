using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an attribute applied to a code object.
	/// </summary>
	[CLSCompliant(false)]
	public interface IAttribute : ICodeObject
	{
		/// <summary>
		/// Gets the type of the attribute.
		/// </summary>
		ITypeReference AttributeType { get; }

		/// <summary>
		/// Gets the parameters passed to the attribute.
		/// </summary>
		IAttributeParameterList ParameterList { get; }

		/// <summary>
		/// Gets the target of the attribute.
		/// </summary>
		IAttributeTargetValue Target { get; }
	}
}
