using System;
using System.Net;
using System.IO;

namespace MELMEREN.IDE.Internet
{
	/// <summary>
	/// Downloads one URL on the thread that runs <see cref="Download"/>: it reports the bytes read
	/// so far after each buffer, then hands the whole data to the complete callback. A failure is
	/// kept in <see cref="Exception"/> and reported through the error callback instead.
	/// </summary>
	public class DownloadThread
	{
		public event DownloadProgressHandler ProgressCallback;
		public event DownloadCompleteHandler CompleteCallback;
		public event EventHandler ErrorCallback;

		private string downloadUrl;
		private ICredentials credentials;
		private Exception exception;

		public string DownloadUrl
		{
			get { return this.downloadUrl; }
			set { this.downloadUrl = value; }
		}

		public ICredentials Credentials
		{
			get { return this.credentials; }
			set { this.credentials = value; }
		}

		/// <summary>
		/// The failure of the last download, or null.
		/// </summary>
		public Exception Exception
		{
			get { return this.exception; }
		}

		/// <summary>
		/// Reads the response in buffers; the total is the response's content length, or -1 while
		/// the server does not tell it.
		/// </summary>
		public void Download()
		{
			DownloadInfo info = new DownloadInfo();
			info.ProgressCallback = this.ProgressCallback;
			byte[] data;
			try
			{
				info.Request = WebRequest.Create(this.downloadUrl);
				if (this.credentials != null)
				{
					info.Request.Credentials = this.credentials;
				}
				using (WebResponse response = info.Request.GetResponse())
				{
					info.dataLength = (int)response.ContentLength;
					using (info.ResponseStream = response.GetResponseStream())
					using (MemoryStream buffer = new MemoryStream(info.dataLength > 0 ? info.dataLength : info.BufferRead.Length))
					{
						int read;
						while ((read = info.ResponseStream.Read(info.BufferRead, 0, info.BufferRead.Length)) > 0)
						{
							buffer.Write(info.BufferRead, 0, read);
							info.bytesProcessed += read;
							if (info.ProgressCallback != null)
							{
								info.ProgressCallback(info.bytesProcessed, info.dataLength);
							}
						}
						data = buffer.ToArray();
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				this.exception = ex;
				if (this.ErrorCallback != null)
				{
					this.ErrorCallback(this, EventArgs.Empty);
				}
				return;
			}

			if (this.CompleteCallback != null)
			{
				this.CompleteCallback(data);
			}
		}
	} // class
} // namespace
