namespace MELMEREN.Debugging
{
	/// <summary>
	/// Code that <see cref="Debugger.InvokeOnSafeThread"/> runs on the debugger's thread.
	/// </summary>
	public delegate void CodeDelegate();

	/// <summary>
	/// Code that runs on the debugger's thread and returns a result.
	/// </summary>
	public delegate TResult CodeDelegate<TResult>();
}
