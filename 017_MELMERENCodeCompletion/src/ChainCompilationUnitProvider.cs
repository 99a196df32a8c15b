/*
 * Process-wide provider that runs its contributors in the order they were added. Each contributor
 * receives the result so far by reference and can fill it, replace it or keep it, and the final
 * value is returned. One lock guards the list during adds, removes and the whole provide pass.
 */
namespace MELMEREN.CodeCompletion
{
	#region Using Directives

	using System;
	using System.Collections.Generic;

	#endregion

	public sealed class ChainCompilationUnitProvider
		:
		AbstractCompilationUnitProvider
	{
		public interface IContributor
		{
			/// <summary>
			/// result arrives null at the first contributor; each later contributor sees whatever
			/// the earlier ones left.
			/// </summary>
			void Provide(ICodeCompletionReference reference, ref ICodeCompletionObject result);
		}

		public static readonly ChainCompilationUnitProvider Instance = new ChainCompilationUnitProvider();

		private readonly List<IContributor> contributors;

		private ChainCompilationUnitProvider()
		{
			this.contributors = new List<IContributor>();
		}

		public override ICodeCompletionObject Provide(ICodeCompletionReference reference)
		{
			ICodeCompletionObject result = null;
			// Contributors run while the lock is held and the list is being enumerated, so a
			// contributor must not add or remove contributors from inside Provide.
			lock (contributors)
			{
				foreach (IContributor contributor in contributors)
				{
					contributor.Provide(reference, ref result);
				}
			}
			return result;
		}

		public void AddContributor(IContributor contributor)
		{
			if (contributor == null)
				throw new ArgumentNullException("contributor");
			lock (contributors)
			{
				contributors.Add(contributor);
			}
		}

		public void RemoveContributor(IContributor contributor)
		{
			if (contributor == null)
				throw new ArgumentNullException("contributor");
			lock (contributors)
			{
				// AddContributor allows duplicates, and this removes only the most recently added
				// copy; an absent contributor causes an ArgumentException.
				Int32 index = contributors.LastIndexOf(contributor);
				if (index < 0)
				{
					throw new ArgumentException(string.Empty, "contributor");
				}
				contributors.RemoveAt(index);
			}
		}
	}
}
