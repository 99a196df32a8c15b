namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when an assembly was loaded or unloaded.
	/// </summary>
	public delegate void AssemblyEventHandler(object sender, AssemblyEventArgs e);
}
