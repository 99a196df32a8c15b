namespace MELMEREN.XUtility
{
	/// <summary>
	/// The order in which the bytes of a multi-byte integer are stored.
	/// </summary>
	public enum XByteOrder
	{
		/// <summary>
		/// The least significant byte comes first (Intel order).
		/// </summary>
		LittleEndian,

		/// <summary>
		/// The most significant byte comes first (network order, as in PNG files).
		/// </summary>
		BigEndian
	}
}
