/*
 * Abstract base for providers that map a reference to a completion object, with a provider in
 * Empty that finds nothing.
 */
namespace MELMEREN.CodeCompletion
{
	public abstract class AbstractCompilationUnitProvider
		:
		ICompilationUnitProvider
	{
		public class EmptyImplementation
			:
			AbstractCompilationUnitProvider
		{
			public override ICodeCompletionObject Provide(ICodeCompletionReference reference)
			{
				// Null means nothing was provided, and that is the answer for every reference.
				return null;
			}
		}

		public static readonly ICompilationUnitProvider Empty = new EmptyImplementation();

		public abstract ICodeCompletionObject Provide(ICodeCompletionReference reference);
	}
}
