using System;
using System.Runtime.Serialization;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Thrown by <see cref="IXThread.CheckAbort"/> on a thread that has been asked to stop. Code
	/// that catches exceptions rethrows it, so the thread unwinds to its start method and ends.
	/// The debugger's exception filter knows it by its full name.
	/// </summary>
	[Serializable]
	public class XThreadAbortException : Exception
	{
		public XThreadAbortException()
			: base("The thread was asked to stop.")
		{
		}

		protected XThreadAbortException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
