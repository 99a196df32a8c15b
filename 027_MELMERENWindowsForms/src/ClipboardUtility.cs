using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MELMEREN.Tools;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Clipboard access that survives the clipboard being held open by another process for a moment.
	/// </summary>
	public class ClipboardUtility
	{
		/// <summary>
		/// How many times an access is tried before the <see cref="ExternalException"/> is let through.
		/// </summary>
		const int RetryTimes = 10;

		/// <summary>
		/// Milliseconds waited between two tries.
		/// </summary>
		const int RetryDelay = 100;

		private ClipboardUtility() {}

		/// <summary>
		/// Returns the data currently on the clipboard (null when it is empty), retrying while the
		/// clipboard is held by another process.
		/// </summary>
		/// <exception cref="ExternalException">The clipboard stayed unavailable for all the tries.</exception>
		public static IDataObject GetDataObject()
		{
			for (int i = 1; ; i++)
			{
				try
				{
					return Clipboard.GetDataObject();
				}
				catch (ExternalException)
				{
					if (i >= RetryTimes) throw;
				}
				System.Threading.Thread.Sleep(RetryDelay);
			}
		}

		/// <summary>
		/// Places <paramref name="data"/> on the clipboard with one try.
		/// </summary>
		/// <param name="copy">true to leave the data on the clipboard after the application exits.</param>
		public static void SetDataObject(object data, bool copy)
		{
			SetDataObject(data, copy, false);
		}

		/// <summary>
		/// Places <paramref name="data"/> on the clipboard; with <paramref name="retry"/> the access is
		/// repeated while the clipboard is held by another process. Listeners of
		/// <see cref="ClipboardChangeNotifier"/> are told about the change.
		/// </summary>
		/// <exception cref="ExternalException">The clipboard could not be set.</exception>
		public static void SetDataObject(object data, bool copy, bool retry)
		{
			if (data == null) throw new ArgumentNullException("data");

			Clipboard.SetDataObject(data, copy, retry ? RetryTimes : 1, RetryDelay);
			ClipboardChangeNotifier.Instance.NotifyChange();
		}
	}
}
