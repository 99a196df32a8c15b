using System;

namespace MELMEREN.MetadataApi
{
	/// <summary>
	/// How a method signature passes its instance: not at all, implicitly, or as an explicit first
	/// parameter.
	/// </summary>
	public enum ThisModifier
	{
		NoThis,
		HasThis,
		ExplicitThis,
	}
}
