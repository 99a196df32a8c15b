using System;

namespace MELMEREN.Parser
{
	/// <summary>
	///  Used as the stop-condition when searching for a state in the parse stack.
	/// </summary>
	public class StopPoint
	{
		private readonly StopPointType type;
		private readonly ParseLocation location;
		private readonly int position;

		/// <summary>
		///  Initializes a new instance of StopPoint with the specified location.
		///  The location is inclusive, that means that the search stops as soon as
		///  the end of the first uncommitted symbol reaches the location.
		/// </summary>
		/// <param name="location">
		///  The location where to stop.
		/// </param>
		public StopPoint(ParseLocation location)
		{
			this.type = StopPointType.Location;
			this.location = location;
		}

		/// <summary>
		///  Initializes a new instance of StopPoint with the specified position.
		///  The position must correspond to the <code>region</code> instance of
		///  the stack symbols, not char count. The position is inclusive, that means
		///  that the search stops as soon as the end of the first stack symbol has been reached.
		/// </summary>
		/// <param name="position">
		///  The position where to stop.
		/// </param>
		public StopPoint(int position)
		{
			this.type = StopPointType.Position;
			this.position = position;
		}

		public StopPointType Type
		{
			get
			{
				return type;
			}
		}

		public ParseLocation Location
		{
			get
			{
				// Only the member chosen by the constructor can be read. The other one throws.
				if (type != StopPointType.Location)
					throw new InvalidOperationException();
				return location;
			}
		}

		public int Position
		{
			get
			{
				if (type != StopPointType.Position)
					throw new InvalidOperationException();
				return position;
			}
		}

		public int CompareTo(ParseLocation loc, int pos)
		{
			switch (type)
			{
				case StopPointType.Location:
					// Only the member matching Type is compared. For positions the result is
					// position - pos: a stop position of 10 against 7 gives 3, which callers treat
					// as not yet reached.
					return ParseLocation.Compare(location, loc);
				case StopPointType.Position:
					return position - pos;
			}
			throw new InvalidOperationException();
		}
	}
}
