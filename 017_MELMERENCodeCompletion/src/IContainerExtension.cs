/*
 * Has the same List methods as ICodeCompletionContainer except ListTypeParameters, each writing
 * into a result; all but ListUsingNamespaces take a name filter.
 */
namespace MELMEREN.CodeCompletion
{
	public interface IContainerExtension
	{
		void ListUsingNamespaces(ICodeCompletionResult result);
		void ListAliases(string nameFilter, ICodeCompletionResult result);
		void ListNamespaces(string nameFilter, ICodeCompletionResult result);
		void ListTypes(string nameFilter, ICodeCompletionResult result);
		void ListNontypeMembers(string nameFilter, ICodeCompletionResult result);
		void ListVariables(string nameFilter, ICodeCompletionResult result);
	}
}
