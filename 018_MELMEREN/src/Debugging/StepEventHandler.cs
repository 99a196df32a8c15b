namespace MELMEREN.Debugging
{
	/// <summary>
	/// Handles the <see cref="Debugger"/> event raised when a step finished.
	/// </summary>
	public delegate void StepEventHandler(object sender, StepEventArgs e);
}
