using System;
using MELMEREN.SourceCode;

namespace MELMEREN.CodeCompletion
{
	#region FixedTextLocation Class
	/// <summary>
	/// A <see cref="TextLocation"/> whose parent and coordinates are given once at construction.
	/// </summary>
	public sealed class FixedTextLocation : TextLocation
	{
		private readonly TextLocation parentLocation;
		private readonly TextCoordinates coordinates;

		#region Constructors
		/// <summary>
		/// Creates an absolute location.
		/// </summary>
		public FixedTextLocation(TextCoordinates coordinates)
			: this(null, coordinates)
		{
		}

		/// <summary>
		/// Creates a location relative to <paramref name="parentLocation"/>, which may be null.
		/// </summary>
		public FixedTextLocation(TextLocation parentLocation, TextCoordinates coordinates)
		{
			this.parentLocation = parentLocation;
			this.coordinates = coordinates;
		}
		#endregion

		public override TextLocation ParentLocation
		{
			get
			{
				return this.parentLocation;
			}
		}

		public override TextCoordinates Coordinates
		{
			get
			{
				return this.coordinates;
			}
		}
	}
	#endregion
}
