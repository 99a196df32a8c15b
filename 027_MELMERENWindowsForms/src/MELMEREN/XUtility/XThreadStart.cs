using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// The start method of an <see cref="XThread"/>; it receives the thread so it can call
	/// <see cref="IXThread.CheckAbort"/> and read <see cref="IXThread.Info"/>.
	/// </summary>
	public delegate void XThreadStart(IXThread thread);
}
