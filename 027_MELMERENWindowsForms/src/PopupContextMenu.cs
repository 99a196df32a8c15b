using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Base class of the context menus of the library that pop up over a control and own
	/// what they build (derived classes free it in Dispose(bool)).
	/// </summary>
	public class PopupContextMenu : ContextMenu
	{
		public PopupContextMenu()
		{
		}
	}
}
