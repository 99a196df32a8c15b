using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Thrown by an <see cref="AbstractUpdater"/> run when its source can no longer be analysed
	/// (for example, the code was removed); the run ends and the previous results stay.
	/// </summary>
	[Serializable]
	public class UpdaterCannotUpdateException : Exception
	{
		public UpdaterCannotUpdateException()
		{
		}
	}
}
