using System;

namespace MELMEREN.CodeCompletion
{
	#region DefaultCompilationUnitSegment Class
	/// <summary>
	/// A segment of a compilation unit that is equal only to itself; construction rejects a null unit.
	/// </summary>
	public sealed class DefaultCompilationUnitSegment : ICompilationUnitSegment
	{
		private readonly ICompilationUnit compilationUnit;

		#region Constructor
		public
		DefaultCompilationUnitSegment(ICompilationUnit compilationUnit)
		{
			if (compilationUnit == null)
			{
				throw new ArgumentNullException("compilationUnit");
			}
			this.compilationUnit = compilationUnit;
		}
		#endregion

		#region ICompilationUnitSegment Members
		public ICompilationUnit
		CompilationUnit
		{
			get
			{
				return this.compilationUnit;
			}
		}

		public bool
		Equals(ICompilationUnitSegment compilationUnitSegment)
		{
			return object.ReferenceEquals(this, compilationUnitSegment);
		}
		#endregion
	}
	#endregion
}
