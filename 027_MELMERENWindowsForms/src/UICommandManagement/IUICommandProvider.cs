/*
 * Gives access to UI commands by their string name.
 */
namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public interface IUICommandProvider
    {
        IUICommand this[string uiCommandName] { get; }
    }
}
