namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when a module was loaded or unloaded.
	/// </summary>
	public delegate void ModuleEventHandler(object sender, ModuleEventArgs e);
}
