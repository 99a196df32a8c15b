/*
 * Pairs a compilation unit segment with a text region inside it as an unchangeable value; the
 * constructor throws ArgumentNullException for a null segment or region, so neither property
 * returns null.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	#region DefaultCompilationUnitSegmentRegion Class
	public sealed class DefaultCompilationUnitSegmentRegion : ICompilationUnitSegmentRegion
	{
		/// <summary>
		/// Both fields are readonly and set only by the constructor, after both null checks have
		/// passed.
		/// </summary>
		private readonly ICompilationUnitSegment compilationUnitSegment;
		private readonly TextRegion region;
		
		#region Constructor
		public
		DefaultCompilationUnitSegmentRegion(ICompilationUnitSegment compilationUnitSegment, TextRegion region)
		{
			if (compilationUnitSegment == null)
			{
				throw new ArgumentNullException("compilationUnitSegment");
			}
			if (region == null)
			{
				throw new ArgumentNullException("region");
			}
			this.compilationUnitSegment = compilationUnitSegment;
			this.region = region;
		}
		#endregion
		
		#region ICompilationUnitSegmentRegion Members
		public ICompilationUnitSegment
		CompilationUnitSegment
		{
			get
			{
				return this.compilationUnitSegment;
			}
		}
		
		public TextRegion
		Region
		{
			get
			{
				return this.region;
			}
		}
		#endregion
	}
	#endregion
}
