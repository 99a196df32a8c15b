using System.Net;
using System.IO;
using System.Collections.Generic;

namespace MELMEREN.IDE.Internet
{
	/// <summary>
	/// State carried between the callbacks of one download.
	/// </summary>
	public class DownloadInfo
	{
		const int BufferSize = 1024;                                 // Download file buffer
		public byte[] BufferRead;
		public bool useFastBuffers;
		public byte[] dataBufferFast;
		public List<byte> dataBufferSlow;
		public int dataLength; // the total length of file
		public int bytesProcessed;
		public WebRequest Request; // To save for cancel
		public Stream ResponseStream;
		public DownloadProgressHandler ProgressCallback;

		public DownloadInfo()
		{
			BufferRead = new byte[BufferSize];
			Request = null;
			// -1 means the total length is not yet known. BufferRead is reused for every read of
			// up to 1024 bytes.
			dataLength = -1;
			bytesProcessed = 0;
			useFastBuffers = true;
		}
	} // class
} // namespace
