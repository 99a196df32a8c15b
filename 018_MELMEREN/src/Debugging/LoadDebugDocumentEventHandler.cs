namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when a source document of a loaded module became known.
	/// </summary>
	public delegate void LoadDebugDocumentEventHandler(object sender, LoadDebugDocumentEventArgs e);
}
