/*
 * Tests member accessibility and derives a resolver for an inherited type's path.
 */
namespace MELMEREN.CodeCompletion
{
	public interface IAccessibilityResolver
	{
		IAccessibilityResolver GetInheritedResolver(NamespaceOrTypePath inheritedTypePath);
		
		bool IsAccessible(ICodeCompletionObject memberObject);
	}
}
