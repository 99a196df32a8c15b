using System;

namespace MELMEREN.CodeCompletion
{
	#region DefaultCompilationUnit Class
	/// <summary>
	/// A compilation unit that is equal only to itself (e.g. the unit of a reflected assembly or of one parsed text).
	/// </summary>
	public sealed class DefaultCompilationUnit : ICompilationUnit
	{
		#region ICompilationUnit Members
		public bool
		Equals(ICompilationUnit compilationUnit)
		{
			return object.ReferenceEquals(this, compilationUnit);
		}
		#endregion
	}
	#endregion
}
