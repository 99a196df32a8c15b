/*
 * Declares the callback signature for failed validation: sender plus ValidateFailedEventArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void ValidateFailedEventHandler(object sender, ValidateFailedEventArgs args);
}
