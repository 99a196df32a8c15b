/*
 * Declares the callback signature for UI command changes: sender plus UICommandChangeEventArgs.
 */
namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public delegate void UICommandChangeEventHandler(object sender, UICommandChangeEventArgs e);
}
