/*
 * Declares a callback type that receives an exception to display.
 */
using System;

namespace MELMEREN.ObjectBrowser {
	public delegate void ShowHandledExceptionDelegate(Exception exc);
}
