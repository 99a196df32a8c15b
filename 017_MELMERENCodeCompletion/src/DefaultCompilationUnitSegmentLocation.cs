/*
 * Pairs a compilation unit segment with a text location inside it as an unchangeable value; the
 * constructor throws ArgumentNullException for a null segment or location, so neither property
 * returns null.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	#region DefaultCompilationUnitSegmentLocation Class
	public sealed class DefaultCompilationUnitSegmentLocation : ICompilationUnitSegmentLocation
	{
		private readonly ICompilationUnitSegment compilationUnitSegment;
		private readonly TextLocation location;
		
		#region Constructor
		public
		DefaultCompilationUnitSegmentLocation(ICompilationUnitSegment compilationUnitSegment, TextLocation location)
		{
			// Both checks run before either field is set, so a rejected argument leaves no
			// half-built object.
			if (compilationUnitSegment == null)
			{
				throw new ArgumentNullException("compilationUnitSegment");
			}
			if (location == null)
			{
				throw new ArgumentNullException("location");
			}
			this.compilationUnitSegment = compilationUnitSegment;
			this.location = location;
		}
		#endregion
		
		#region ICompilationUnitSegmentLocation Members
		public ICompilationUnitSegment
		CompilationUnitSegment
		{
			get
			{
				return this.compilationUnitSegment;
			}
		}
		
		public TextLocation
		Location
		{
			get
			{
				return this.location;
			}
		}
		#endregion
	}
	#endregion
}
