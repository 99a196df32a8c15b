using MELMEREN.CorDebugApi;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// A debuggee type that can give the debugging services' type it stands for.
	/// </summary>
	internal interface IDebugTypeInternal : IDebugType
	{
		/// <summary>
		/// Gets the debugging services' type, or <see langword="null"/> when it cannot be built.
		/// </summary>
		ICorDebugType ICDType
		{
			get;
		}
	}
}
