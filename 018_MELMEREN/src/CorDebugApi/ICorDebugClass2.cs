using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.CorDebugApi
{
	#region Based on cordebug.idl
	/// <summary>
	/// Builds constructed types of a class.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("B008EA8D-7AB1-43f7-BB20-FBB5A04038AE")]
	public interface ICorDebugClass2
	{
		/// <summary>
		/// Gets the class (or value type) with the type arguments.
		/// </summary>
		ICorDebugType GetParameterizedType(CorElementType elementType, uint nTypeArgs, ICorDebugType[] typeArgs);
	}
	#endregion
}
