/*
 * Holds one translation: its culture name, author, the three flags that XmlLocalizationFile reads
 * and writes, and a collection of resources. Setters lock on the instance.
 */
using System.Globalization;

namespace MELMEREN.Localization;

public class Translation
{
	private string author;

	private string cultureName;

	private bool validate = true;

	private bool autoFormat;

	private bool includeInOutput = true;

	private ResourceCollection resources;

	public Translation()
	{
		resources = new ResourceCollection();
	}

	public string Author
	{
		get
		{
			return author;
		}
		set
		{
			lock (this)
			{
				author = value;
			}
		}
	}

	/// <summary>
	/// Copies the flags but gives the copy its own collection of cloned resources, since a resource
	/// can belong to only one collection.
	/// </summary>
	public Translation Clone()
	{
		Translation obj = (Translation)MemberwiseClone();
		obj.resources = new ResourceCollection();
		foreach (Resource resource in resources)
		{
			obj.resources.Add(resource.Clone());
		}
		return obj;
	}

	public bool Validate
	{
		get
		{
			return validate;
		}
		set
		{
			lock (this)
			{
				validate = value;
			}
		}
	}

	public bool IncludeInOutput
	{
		get
		{
			return includeInOutput;
		}
		set
		{
			lock (this)
			{
				includeInOutput = value;
			}
		}
	}

	public bool AutoFormat
	{
		get
		{
			return autoFormat;
		}
		set
		{
			lock (this)
			{
				autoFormat = value;
			}
		}
	}

	public string CultureName
	{
		get
		{
			return cultureName;
		}
		set
		{
			lock (this)
			{
				cultureName = value;
			}
		}
	}

	/// <summary>
	/// Builds a new CultureInfo from the stored name on each read and returns null when that fails,
	/// for instance when no name is set.
	/// </summary>
	public CultureInfo CultureInfo
	{
		get
		{
			CultureInfo result = null;
			try
			{
				lock (this)
				{
					result = new CultureInfo(CultureName);
				}
			}
			catch
			{
			}
			return result;
		}
		set
		{
			if (value != null)
			{
				CultureName = value.Name;
			}
			else
			{
				CultureName = null;
			}
		}
	}

	public ResourceCollection Resources => resources;

	public Resource GetResource(string name)
	{
		return resources.GetResource(name);
	}
}
