using System;

namespace MELMEREN.Win32 {
	/// <summary>
	/// Which ancestor GetAncestor returns (GA_* values of WINUSER.H).
	/// </summary>
	public enum GetAncestorFlags {
		/// <summary>The parent window, not the owner.</summary>
		GetParent = 1,
		/// <summary>The root window, reached by walking the chain of parent windows.</summary>
		GetRoot = 2,
		/// <summary>The owned root window, reached by walking the parent and owner windows.</summary>
		GetRootOwner = 3
	}
}
