using System;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Mode values 1 to 3 are exclusive and must be read through ModeMask; higher bits are
	/// independent options.
	/// </summary>
	[Flags]
   	public enum XCollisionDetection{
		/// <summary> No collision detection.</summary>
		None = 0,
	    /// <summary>Only sprites with axis aligned boxes are tested for collision.</summary>
		AxisAlignedBox = 1,
	    /// <summary>Only sprites with oriented boxes are tested for collision.</summary>
		OrientedBox = 2,
	    /// <summary>All sprites are tested for collision.</summary>
		Mesh = 3,
	    /// <summary>Mask of the detection mode.</summary>
		ModeMask = 65535,
	    /// <summary>Intersubsprite (son to subsprite) collision will not be found.</summary>
		NoInterSubsprite = 65536,
	    /// <summary>All collision hits per test are reported.</summary>
		AllHits = 131072,
	}
}
