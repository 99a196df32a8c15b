using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// The version provider used when no tool has registered its own: it knows no version, so the
	/// project file is written without a ToolVersion attribute.
	/// </summary>
	public class NullToolVersionProvider : IToolVersionProvider
	{
		public Version GetToolVersion()
		{
			return null;
		}
	}
}
