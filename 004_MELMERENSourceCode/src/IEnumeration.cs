using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an enumeration.
	/// </summary>
	[CLSCompliant(false)]
	public interface IEnumeration : ITypeDeclaration
	{
		/// <summary>
		/// Gets the type of the value that holds the members of the
		/// enumeration.
		/// </summary>
		ITypeReference UnderlyingType { get; }
		/// <summary>
		/// Gets the collection of members within the enumeration.
		/// </summary>
		IEnumerationMemberCollection Members { get; }
	}
}
