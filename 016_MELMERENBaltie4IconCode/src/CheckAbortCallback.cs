namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Asked by a long-running icon-code operation whether to stop; true stops it.
	/// </summary>
	public delegate bool CheckAbortCallback();
}
