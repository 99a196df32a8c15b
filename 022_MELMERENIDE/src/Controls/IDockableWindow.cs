/*
 * Declares CannotTerminateType, with a single Stop value, and HandledExceptionType, with four
 * values.
 */
using System.Windows.Forms;

  namespace MELMEREN.IDE.Controls
{
	public enum CannotTerminateType
	{
		Stop,
	}

	public enum HandledExceptionType
	{
		BadFileFormat,
		MiscellaneousError,
		ProjectLoadVersionMin,
		ProjectLoadVersionMax,
	}
}
