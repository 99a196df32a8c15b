/*
 * Yields the accessibility resolver for a path at a segment location.
 */
namespace MELMEREN.CodeCompletion
{
	public interface IAccessibilityStrategy
	{
		IAccessibilityResolver GetResolver(NamespaceOrTypePath path, ICompilationUnitSegment segment, TextLocation location);
	}
}
