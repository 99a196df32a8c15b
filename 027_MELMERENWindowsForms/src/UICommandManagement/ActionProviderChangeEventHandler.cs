/*
 * Declares the callback signature for action provider changes: sender plus
 * ActionProviderChangeEventArgs.
 */
namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public delegate void ActionProviderChangeEventHandler(object sender, ActionProviderChangeEventArgs e);
}
