namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Each member has an explicit number, so reordering members does not change its value.
	/// </summary>
	public enum BuildAction
	{
		None = 0,
		Compile = 1,
		Content = 2,
		EmbeddedResource = 3,
	}

	/// <summary>
	/// WinExecutable is zero, so it is default(OutputType).
	/// </summary>
	public enum OutputType
	{
		WinExecutable = 0,
		Executable = 1,
		TypeLibrary = 2,

		// Names other versions of the code use for the same kinds.
		WindowsApplication = WinExecutable,
		ConsoleApplication = Executable,
		Library = TypeLibrary,
	}

	public enum ProjectItemCopyToOutput
	{
		Never = 0,
		PreserveNewest = 1,
		Always = 2,
	}

	public enum ProjectItemEmbeddedContentCompression
	{
		None = 0,
	}

	public enum ProjectItemEmbeddedContentType
	{
		Xml = 0,
		CData = 1,
		Base64 = 2,
	}

	public enum ProjectType
	{
		DesktopApplication = 0,
		SmartDeviceApplication = 1,
		ASPXApplication = 2,
		ASPXCompactApplication = 3,

		// Names other versions of the code use: web projects start a page, the others a program.
		CLI = DesktopApplication,
		_11 = SmartDeviceApplication,
		Web = ASPXApplication,
		X = ASPXCompactApplication,
	}

	public enum ReportKind
	{
		Info = 0,
		Warning = 1,
		Error = 2,
	}

	/// <summary>
	/// Always is zero, so it is the default.
	/// </summary>
	public enum RunPostBuildEvent
	{
		Always = 0,
		OnBuildSuccess = 1,
	}

	public enum StartAction
	{
		None = 0,
		Program = 1,
		Project = 2,
		URL = 3,

		// The name other versions of the code use.
		ExternalProgram = Program,
	}
}
