using System;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// Special modes for dependency resolution
	/// </summary>
	[Flags]
	public enum ResponsibleObjectCharacteristics {
		None = 0,
		/// <summary>
		/// Each flag is a single bit, so the two can be combined.
		/// </summary>
		InvisibleForFileLocating = 0x00000001,
		InvisibleForObjectSearching = 0x00000002
	}
}
