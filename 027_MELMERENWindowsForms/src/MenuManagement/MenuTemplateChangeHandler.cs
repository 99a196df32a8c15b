/*
 * Declares the callback signature for menu template changes: sender plus MenuTemplateChangeArgs.
 */
namespace MELMEREN.Windows.Forms.MenuManagement
{
    public delegate void MenuTemplateChangeHandler(object sender, MenuTemplateChangeArgs e);
}
