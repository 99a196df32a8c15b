using System;
using MELMEREN.SourceCode;

namespace MELMEREN.CodeCompletion
{
	#region FixedTextRegion Class
	/// <summary>
	/// A <see cref="TextRegion"/> whose ends are given once at construction.
	/// </summary>
	public sealed class FixedTextRegion : TextRegion
	{
		private readonly TextLocation start;
		private readonly TextLocation end;

		#region Constructors
		/// <summary>
		/// Creates the empty region at <paramref name="point"/>.
		/// </summary>
		public FixedTextRegion(TextLocation point)
			: this(point, point)
		{
		}

		/// <summary>
		/// Creates the region between two coordinates relative to the same parent location.
		/// </summary>
		public FixedTextRegion(TextLocation parentLocation, TextCoordinates start, TextCoordinates end)
			: this(new FixedTextLocation(parentLocation, start), new FixedTextLocation(parentLocation, end))
		{
		}

		public FixedTextRegion(TextLocation start, TextLocation end)
		{
			if (start == null)
			{
				throw new ArgumentNullException("start");
			}
			if (end == null)
			{
				throw new ArgumentNullException("end");
			}
			this.start = start;
			this.end = end;
		}
		#endregion

		public override TextLocation Start
		{
			get
			{
				return this.start;
			}
		}

		public override TextLocation End
		{
			get
			{
				return this.end;
			}
		}
	}
	#endregion
}
