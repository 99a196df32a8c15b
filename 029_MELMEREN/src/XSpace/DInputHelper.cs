using System;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Reads the parts of a DirectInput object identifier (DIDFT_* layout): the low byte holds
	/// the object's type flags, bits 8 to 23 its instance number.
	/// </summary>
	internal static class DInputHelper
	{
		/// <summary>The type flags of the object (DIDFT_GETTYPE).</summary>
		public static int GetTypeCode(int objectId)
		{
			return objectId & 0xFF;
		}

		/// <summary>The instance number of the object among those of its type (DIDFT_GETINSTANCE).</summary>
		public static int GetInstance(int objectId)
		{
			return (objectId >> 8) & 0xFFFF;
		}
	}
}
