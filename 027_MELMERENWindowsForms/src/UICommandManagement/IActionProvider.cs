/*
 * Looks up actions by name, lists what it provides, and reports changes.
 */
namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public interface IActionProvider
    {
        IAction this[string actionName] { get; }
        ActionProviderPair[] GetProvidedActions();

        event ActionProviderChangeEventHandler Changed;
    }
}
