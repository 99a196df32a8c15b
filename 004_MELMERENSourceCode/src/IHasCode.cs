using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an object that has an associated code.
	/// An object that carries a code value.
	/// </summary>
	[CLSCompliant(false)]
	public interface IHasCode
	{
		/// <summary>
		/// Gets the code of the object.
		/// </summary>
		ICodeValue Code { get; }
	}
}
