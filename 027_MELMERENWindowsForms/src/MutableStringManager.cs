/*
 * Declares a parameterless callback for mutable string changes.
 */
using MELMEREN.Threading;

namespace MELMEREN.Windows.Forms
{
	public delegate void MutableStringChangeEventHandler();
}
