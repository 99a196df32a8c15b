/*
 * Orders resources by name with culture-sensitive comparison, placing nulls after non-null
 * entries.
 */
using System.Collections;

namespace MELMEREN.Localization;

public class ResourceNameComparer : IComparer
{
	public int Compare(Resource resourceA, Resource resourceB)
	{
		if (resourceA == null)
		{
			return 1;
		}
		if (resourceB == null)
		{
			return -1;
		}
		return string.Compare(resourceA.Name, resourceB.Name);
	}

	public int Compare(object x, object y)
	{
		// Non-Resource objects count as null.
		return Compare(x as Resource, y as Resource);
	}
}
