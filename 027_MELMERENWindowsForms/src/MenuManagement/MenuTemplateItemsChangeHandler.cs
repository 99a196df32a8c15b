/*
 * Declares the callback signature for menu template item changes: sender plus
 * MenuTemplateItemsChangeArgs.
 */
namespace MELMEREN.Windows.Forms.MenuManagement
{
    public delegate void MenuTemplateItemsChangeHandler(object sender, MenuTemplateItemsChangeArgs e);
}
