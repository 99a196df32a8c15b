/*
 * Abstract base for attribute sets that are queried by type name, with a shared empty set for
 * callers that have no attributes.
 */
namespace MELMEREN.CodeCompletion
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	[DebuggerStepThrough]
	public abstract class AbstractCodeCompletionAttributeSet
		:
		ICodeCompletionAttributeSet
	{
		/// <summary>
		/// Empty set: GetAttributes yields nothing and Contains answers false for any name,
		/// including null, because neither method reads its argument.
		/// </summary>
		[DebuggerStepThrough]
		private sealed class EmptyAttributeSetClass
			:
			ICodeCompletionAttributeSet
		{
			public IEnumerable<ICodeCompletionAttribute> GetAttributes(GeneralName typeName)
			{
				yield break;
			}

			public Boolean Contains(GeneralName typeName)
			{
				return false;
			}

		}

		/// <summary>
		/// The empty set holds no state, so one instance serves all callers.
		/// </summary>
		public static readonly ICodeCompletionAttributeSet EmptyAttributeSet = new EmptyAttributeSetClass();

		#region Implementation of ICodeCompletionAttributeSet

		public abstract IEnumerable<ICodeCompletionAttribute> GetAttributes(GeneralName typeName);

		public abstract Boolean Contains(GeneralName typeName);

		#endregion
	}
}
