using System;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Finds the Direct3D adapter that drives a monitor.
	/// </summary>
	public static class XAdapter
	{
		/// <summary>
		/// The adapter whose device name is the device name of <paramref name="screen"/>; null
		/// when no adapter drives that monitor.
		/// </summary>
		public static AdapterInformation FromScreen(Screen screen)
		{
			if (screen == null) throw new ArgumentNullException("screen");
			foreach (AdapterInformation adapter in Manager.Adapters)
			{
				if (string.Equals(adapter.Information.DeviceName, screen.DeviceName, StringComparison.OrdinalIgnoreCase))
					return adapter;
			}
			return null;
		}
	}
}
