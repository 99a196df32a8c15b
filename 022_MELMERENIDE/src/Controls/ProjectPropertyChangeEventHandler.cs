/*
 * Signature of handlers that receive ProjectPropertyChangeEventArgs along with their sender.
 */
namespace MELMEREN.IDE.Controls
{
	public delegate void ProjectPropertyChangeEventHandler(object sender, ProjectPropertyChangeEventArgs e);
}
