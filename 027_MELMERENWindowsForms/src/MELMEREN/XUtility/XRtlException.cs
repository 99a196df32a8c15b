using System;
using System.Runtime.Serialization;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// An error of the runtime library met while a child's program runs, such as a missing sound
	/// or scene file. Its message is meant to be shown to the user as it is.
	/// </summary>
	[Serializable]
	public class XRtlException : Exception
	{
		public XRtlException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// An error about the file <paramref name="fileName"/>, whose name is added to the message,
		/// as in "Sound file not found: bell.wav".
		/// </summary>
		public XRtlException(string message, string fileName)
			: base(fileName == null ? message : message + ": " + fileName)
		{
		}

		/// <summary>
		/// An error caused by <paramref name="innerException"/>.
		/// </summary>
		public XRtlException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected XRtlException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
