using System;
using System.Collections.Generic;
using MELMEREN.SourceCode;

namespace MELMEREN.CodeCompletion
{
	#region TextLocation Class
	/// <summary>
	/// A position in code completion text. Text can be nested in a point of other text (code
	/// inside an icon, a node among its siblings), so a location is given by its
	/// <see cref="Coordinates"/> relative to a <see cref="ParentLocation"/>; a location without a
	/// parent is absolute.
	/// </summary>
	public abstract class TextLocation
	{
		/// <summary>
		/// Gets the location the <see cref="Coordinates"/> are relative to, or null when they are
		/// absolute.
		/// </summary>
		public abstract TextLocation ParentLocation
		{
			get;
		}

		/// <summary>
		/// Gets the coordinates within the text nested at the <see cref="ParentLocation"/>.
		/// </summary>
		public abstract TextCoordinates Coordinates
		{
			get;
		}

		#region Compare
		/// <summary>
		/// Compares two locations: negative when <paramref name="a"/> lies before
		/// <paramref name="b"/>, zero when they are the same place, positive when it lies after.
		/// The locations are compared level by level from the outermost parent. All the nested
		/// text lies at its parent's point, so it comes after what precedes that point and before
		/// what follows it; a parent itself equals its nested coordinates
		/// <see cref="TextCoordinates.Zero"/>.
		/// </summary>
		public static int Compare(TextLocation a, TextLocation b)
		{
			if (a == null)
			{
				throw new ArgumentNullException("a");
			}
			if (b == null)
			{
				throw new ArgumentNullException("b");
			}
			List<TextLocation> pathA = GetPath(a);
			List<TextLocation> pathB = GetPath(b);
			for (int level = 0; level < pathA.Count || level < pathB.Count; ++level)
			{
				TextLocation levelA = level < pathA.Count ? pathA[level] : null;
				TextLocation levelB = level < pathB.Count ? pathB[level] : null;
				// The same parent object is the same place; its coordinates need no reading.
				if (levelA == levelB)
				{
					continue;
				}
				int difference = TextCoordinates.Compare(
					levelA != null ? levelA.Coordinates : TextCoordinates.Zero,
					levelB != null ? levelB.Coordinates : TextCoordinates.Zero);
				if (difference != 0)
				{
					return difference;
				}
			}
			return 0;
		}

		/// <summary>
		/// Lists the location and its parents, the outermost first.
		/// </summary>
		private static List<TextLocation> GetPath(TextLocation location)
		{
			List<TextLocation> path = new List<TextLocation>();
			for (; location != null; location = location.ParentLocation)
			{
				path.Add(location);
			}
			path.Reverse();
			return path;
		}
		#endregion
	}
	#endregion
}
