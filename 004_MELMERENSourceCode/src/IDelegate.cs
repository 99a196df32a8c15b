using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a delegate to be generated.
	/// </summary>
	[CLSCompliant(false)]
	public interface IDelegate : IHasFormalParameterList, ITypeDeclaration, IHasUnsafeMember
	{
    /// <summary>
    /// Gets a collection of generic type parameters to be generated.
    /// </summary>
    IGenericTypeParameterCollection TypeParameters { get; }

		/// <summary>
		/// Gets the return type of the delegate.
		/// </summary>
		ITypeReference ReturnType { get; }
	}
}
