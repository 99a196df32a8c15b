/*
 * Signature of handlers for the code navigator's BuildSourceFileResolutionFailed event.
 */
namespace MELMEREN.IDE.CodeNavigator
{
    public delegate void BuildSourceFileResolutionEventHandler(object sender, BuildSourceFileResolutionEventArgs e);
}
