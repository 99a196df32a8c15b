using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.CorDebugApi
{
	#region Based on cordebug.idl
	/// <summary>
	/// Builds constructed types in an application domain.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("096E81D5-ECDA-4202-83F5-C65980A9EF75")]
	public interface ICorDebugAppDomain2
	{
		/// <summary>
		/// Gets the array (rank given) or pointer type over typeArg.
		/// </summary>
		ICorDebugType GetArrayOrPointerType(CorElementType elementType, uint rank, ICorDebugType typeArg);
	}
	#endregion
}
