/*
 * Wraps a TextCoordinates value holding a column and a line and delegates equality, hashing and
 * every comparison operator to it, so the ordering of locations is whatever TextCoordinates
 * defines. Location is a mutable struct: AddChars and AddLine change the instance they are called
 * on.
 */
using System;
using System.Globalization;

namespace MELMEREN.SourceCode 
{	
	public struct Location 
	{
		public static readonly Location Zero = new Location(0,0);

		private TextCoordinates textCoords;

		/// <summary>
		/// Takes the column before the line, the reverse of the TextCoordinates constructor it
		/// calls.
		/// </summary>
		public Location(int column, int line) : this(new TextCoordinates(line, column)) 
		{
		}


        public Location(TextCoordinates textCoords) 
		{
			this.textCoords = textCoords;
		}


		public override bool Equals(object obj) 
		{
			// Any object that is not a Location, including null, compares unequal.
			if (!(obj is Location)) 
			{
				return false;
			}
			else 
			{
				return TextCoordinates.Equals(textCoords, ((Location)obj).textCoords);
			}
		}
		

		public override int GetHashCode() 
		{
			return textCoords.GetHashCode();
		}
			

		public override string ToString() 
		{
			return ("{" + textCoords.Character.ToString(CultureInfo.InvariantCulture) + "," + 
			        textCoords.Line.ToString(CultureInfo.InvariantCulture) + "}");
		}

		
		/// <summary>
		/// As a struct method this changes only the variable it is invoked on; calling it on a
		/// readonly field or a returned copy has no lasting effect.
		/// </summary>
		public void AddChars(int length) 
		{
				textCoords.Character += length;
		}
		

		public void AddLine() 
		{
			// The column restarts at 1 on each new line, so columns are 1-based.
			textCoords.Character = 1;
			textCoords.Line += 1;
		}


		public int Column 
		{
			get 
			{
				return textCoords.Character;
			}
		}
		

		public int Line 
		{
			get 
			{
				return textCoords.Line;
			}
		}


		public TextCoordinates ToTextCoordinates() 
		{
			return textCoords;
		}

		public static bool operator == (Location a, Location b) 
		{
			return a.textCoords == b.textCoords;
		}
	
		public static bool operator != (Location a, Location b) 
		{
			return a.textCoords != b.textCoords;
		}
	
		public static bool operator <= (Location a, Location b) 
		{
			return a.textCoords <= b.textCoords;
		}
	
		public static bool operator < (Location a, Location b) 
		{
			return a.textCoords < b.textCoords;
		}
	
		public static bool operator >= (Location a, Location b) 
		{
			return a.textCoords >= b.textCoords;
		}
	
		public static bool operator > (Location a, Location b) 
		{
			return a.textCoords > b.textCoords;
		}
	}
}
