using System;

using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.CodeNavigator
{
	/// <summary>
	/// Carries a file name no project item matched; a handler that resolves it sets
	/// BuildSourceFile, which the navigator then returns.
	/// </summary>
	public class BuildSourceFileResolutionEventArgs : EventArgs
	{
		private readonly string fileName;
		private IBuildSourceFile buildSourceFile;

		public BuildSourceFileResolutionEventArgs(string fileName)
		{
			this.fileName = fileName;
		}

		public string FileName
		{
			get { return fileName; }
		}

		public IBuildSourceFile BuildSourceFile
		{
			get { return buildSourceFile; }
			set { buildSourceFile = value; }
		}
	}
}
