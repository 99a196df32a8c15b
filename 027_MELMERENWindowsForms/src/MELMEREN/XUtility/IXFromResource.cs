using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// An object loaded from a resource, which it can be saved with or loaded again from.
	/// </summary>
	public interface IXFromResource
	{
		/// <summary>
		/// The location the object was loaded from, or null when it was made in memory.
		/// </summary>
		IXResourceLocation Resource { get; }
	}
}
