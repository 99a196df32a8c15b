/*
 * Signature of handlers that receive AutoLayoutEventArgs along with their sender.
 */
namespace MELMEREN.IDE.GraphAlgorithms.AutoLayout
{
    public delegate void AutoLayoutEventHandler(object sender, AutoLayoutEventArgs e);
}
