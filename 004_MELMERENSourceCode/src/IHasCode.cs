using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an object that has an associated code.
	/// </summary>
	[CLSCompliant(false)]
	public interface IHasCode
	{
		/// <summary>
		/// Gets the code of the object.
		/// </summary>
		ICode Code { get; }
	}
}
