/*
 * Declares event handler delegates that take a sender and project, initializer or validator event
 * arguments.
 */
namespace MELMEREN.SourceCode.Project
{
	public delegate void ProjectEventHandler(object sender, ProjectEventArgs e);

	public delegate void ProjectInitializerEventHandler(object sender, ProjectInitializerEventArgs e);

	public delegate void ProjectValidatorEventHandler(object sender, ProjectValidatorEventArgs e);
}
