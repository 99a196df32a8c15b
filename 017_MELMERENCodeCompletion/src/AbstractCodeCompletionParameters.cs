/*
 * Abstract base for an indexed list of completion objects, read through Count and an indexer, with
 * a shared empty list.
 */
namespace MELMEREN.CodeCompletion
{
	using System;
	using System.Diagnostics;

	[DebuggerStepThrough]
	public abstract class AbstractCodeCompletionParameters
		:
		ICodeCompletionParameters
	{
		/// <summary>
		/// Empty list whose Count is always 0.
		/// </summary>
		[DebuggerStepThrough]
		private sealed class EmptyParametersClass
			:
			ICodeCompletionParameters
		{
			#region Implementation of ICodeCompletionParameters

			public int Count
			{
				get
				{
					return 0;
				}
			}

			public ICodeCompletionObject this[int index]
			{
				get
				{
					// No index is valid when Count is 0, so every read throws
					// InvalidOperationException, even at index 0, rather than an out-of-range
					// exception.
					throw new InvalidOperationException();
				}
			}

			#endregion
		}
		
		public static readonly ICodeCompletionParameters EmptyParameters = new EmptyParametersClass();

		#region Implementation of ICodeCompletionParameters

		public abstract int Count
		{
			get;
		}

		public abstract ICodeCompletionObject this[int index]
		{
			get;
		}

		#endregion
	}
}
