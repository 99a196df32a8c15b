using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a member that can implement an interface member explicitly.
	/// </summary>
	[CLSCompliant(false)]
	public interface IExplicitInterfaceImplementation
	{
		/// <summary>
		/// Gets whether the member implements an interface member explicitly.
		/// </summary>
		bool ExplicitImplementingInterface { get; }

		/// <summary>
		/// Gets the interface that is implemented explicitly.
		/// </summary>
		ITypeReference ExplicitInterface { get; }
	}
}
