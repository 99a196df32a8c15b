namespace MELMEREN.IDE.Internet
{
	#region Delegates for the event handlers
	/// <summary>This event handler is called when the file transfer's progress is updated.</summary>
	public delegate void DownloadProgressHandler(int bytesRead,int totalBytes);

	/// <summary>This delegate is called when the file transfer has been completed.</summary>
	public delegate void DownloadCompleteHandler(byte[] dataDownloaded);
	#endregion
}
