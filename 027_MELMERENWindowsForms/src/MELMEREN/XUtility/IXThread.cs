using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// The thread as its start method sees it.
	/// </summary>
	public interface IXThread
	{
		/// <summary>
		/// The object given to the thread when it was created.
		/// </summary>
		object Info { get; }

		/// <summary>
		/// The point where the thread yields to requests: it waits here while it is suspended,
		/// and throws <see cref="XThreadAbortException"/> once it has been asked to stop.
		/// Long-running work calls it often.
		/// </summary>
		void CheckAbort();
	}
}
