/*
 * Event handler signature that passes the sending object and InheritanceChangeArgs.
 */
namespace MELMEREN.SourceCode {
	public delegate void InheritanceChangeHandler(object sender, InheritanceChangeArgs e);
}
