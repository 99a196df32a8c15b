namespace MELMEREN.Win32 {
	using System.Runtime.InteropServices;
	using System.Security;

	
	/// <summary>
	/// This class contains the native method declarations for 
	/// other DLLs such as Shell32.dll and Shlwapi.dll, etc.
	/// </summary>
	internal sealed class DllImport
	{
		internal const string User32 =    "user32.dll";
		internal const string Kernel32 =  "kernel32.dll";
		internal const string Gdi32 =     "gdi32.dll";
		internal const string Shell32 =   "shell32.dll";
		internal const string Uxtheme =   "uxtheme.dll";
		internal const string Shlwapi =   "shlwapi.dll";
		internal const string Comctl32 =  "comctl32.dll";
		internal const string Winmm =     "winmm.dll";

		// we do not want you to instantiate this class :)
		private DllImport() {}
	}
}
