/*
 * Lists a container's contents by kind into an ICodeCompletionResult; all but ListUsingNamespaces
 * take a name filter. Unlike IContainerExtension it also lists type parameters.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionContainer
	{
		void ListUsingNamespaces(ICodeCompletionResult result);
		void ListAliases(string nameFilter, ICodeCompletionResult result);
		void ListTypeParameters(string nameFilter, ICodeCompletionResult result);
		void ListNamespaces(string nameFilter, ICodeCompletionResult result);
		void ListTypes(string nameFilter, ICodeCompletionResult result);
		void ListNontypeMembers(string nameFilter, ICodeCompletionResult result);
		void ListVariables(string nameFilter, ICodeCompletionResult result);
	}
}
