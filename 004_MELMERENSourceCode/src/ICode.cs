using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a piece of code that can be generated.
	/// </summary>
	[CLSCompliant(false)]
	public interface ICode
	{
		/// <summary>
		/// Creates a generator for the code.
		/// </summary>
		ICodeGenerator CreateCodeGenerator();

		/// <summary>
		/// Gets whether the code is empty.
		/// </summary>
		bool IsEmpty { get; }
	}
}
