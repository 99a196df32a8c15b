/*
 * Declares the callback signature for mnemonic validation: sender plus ValidateMnemonicsEventArgs.
 */
namespace MELMEREN.Windows.Forms
{
	public delegate void ValidateMnemonicsEventHandler(object sender, ValidateMnemonicsEventArgs e);
}
