using System;

namespace MELMEREN.CorDebugApi
{
	#region Based on cordebug.idl
	/// <summary>
	/// How exactly an IL offset of a frame was found.
	/// </summary>
	[Flags]
	public enum CorDebugMappingResult
	{
		MAPPING_PROLOG           = 0x01,
		MAPPING_EPILOG           = 0x02,
		MAPPING_NO_INFO          = 0x04,
		MAPPING_UNMAPPED_ADDRESS = 0x08,
		MAPPING_EXACT            = 0x10,
		MAPPING_APPROXIMATE      = 0x20,
	}
	#endregion
}
