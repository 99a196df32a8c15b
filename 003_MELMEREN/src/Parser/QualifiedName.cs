using System;

namespace MELMEREN.Parser
{
	/// <summary>
	///  Contains the name of a type, namespace or member with its qualifier.
	/// </summary>
	[Obsolete]
	public class QualifiedName
	{
		/// <summary>
		///  Formats a qualified type or member name.
		/// </summary>
		/// <param name="fullName">
		///  The qualified name containing all elements up to the root namespace.
		/// </param>
		/// <returns>
		///  The formatted qualified name.
		/// </returns>
		public static string Format(string[] fullName)
		{
			if (fullName == null)
				throw new ArgumentNullException("fullName");
			// An empty array returns null. Segments are joined with Type.Delimiter, which is '.'.
			string qualifiedName = null;

			foreach (string element in fullName)
			{
				if (qualifiedName != null)
					qualifiedName += Type.Delimiter + element;
				else
					qualifiedName = element;
			}
			return qualifiedName;
		}

		private string simpleName;
		private ParseRegion region;
		private QualifiedName prefix;

		/// <summary>
		///  Initializes a new instance of QualifiedName.
		/// </summary>
		/// <param name="simpleName">
		///  The simple name of the entity.
		/// </param>
		/// <param name="region">
		///  The parse region where the name appeared.
		/// </param>
		public QualifiedName(string simpleName, ParseRegion region) : this(simpleName, region, null)
		{
		}

		/// <summary>
		///  Initializes a new instance of QualifiedName.
		/// </summary>
		/// <param name="simpleName">
		///  The simple name of the entity.
		/// </param>
		/// <param name="region">
		///  The parse region where the name appeared.
		/// </param>
		/// <param name="prefix">
		///  The prefix of the name.
		/// </param>
		public QualifiedName(string simpleName, ParseRegion region, QualifiedName prefix)
		{
			this.simpleName = simpleName;
			this.region = region;
			this.prefix = prefix;
		}

		public override string ToString()
		{
			// The dotted form is rebuilt from FullName on every call.
			return Format(FullName);
		}

		/// <summary>
		///  Gets the length of a fully-qualified name, which is the number
		///  of all segments. Returns one if the reference is not qualified.
		/// </summary>
		public int Length
		{
			get
			{
				// The length counts the prefix chain recursively; a name without a prefix has
				// length 1.
				return (prefix == null) ? 1 : prefix.Length + 1;
			}
		}

		/// <summary>
		///  Gets the referenced name.
		/// </summary>
		public string Name
		{
			get
			{
				return simpleName;
			}
		}
		
		/// <summary>
		///  Gets the array of all segments of a fully-qualified name, from root to inner.
		/// </summary>
		public string[] FullName
		{
			get
			{
				string[] fullName = new string[this.Length];

				QualifiedName iter = this;
				// Slots are filled from the end while walking the prefixes, so the root lands at
				// index 0. For a.b.c, c goes to slot 2, b to 1 and a to 0.
				for (int i = fullName.Length; ;)
				{
					fullName[--i] = iter.simpleName;
					QualifiedName iter2 = iter.prefix;
					if (iter2 == null)
						break;
					iter = iter2;
				}
				return fullName;
			}
		}

		public ParseRegion Region
		{
			get
			{
				return region;
			}
		}

		/// <summary>
		///  Gets a region that comprises the entire reference. For an unqualified name, this
		///  is the same as Region. For a qualified name, it's the region of the entire reference.
		/// </summary>
		public ParseRegion FullRegion
		{
			get
			{
				// The full region runs from the start of the root prefix's region to the end of
				// this segment's region, found by recursing through the prefixes.
				return (prefix == null) ? region : new ParseRegion(prefix.FullRegion.Start, region.End);
			}
		}

		public QualifiedName Prefix
		{
			get
			{
				return prefix;
			}
		}
	}
}
