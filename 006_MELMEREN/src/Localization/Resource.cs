/*
 * A single named localized text with a version, a localizable flag and a used flag, optionally
 * owned by one ResourceCollection. The owner link lets a rename re-key the entry in that
 * collection's name table. Clone drops the link, so the copy can join another collection. The
 * version is held as text and parsed on each read.
 */
using System;

namespace MELMEREN.Localization;

public class Resource
{
	private string name;

	internal ResourceCollection resources;

	private string value;

	private string versionName;

	private bool localizable = true;

	private bool used = true;

	public void AddRevision()
	{
		Version version = Version;
		Version = new Version(version.Major, version.Minor, (version.Build < 0) ? 0 : version.Build, (version.Revision < 0) ? 0 : (version.Revision + 1));
	}

	public Resource Clone()
	{
		Resource obj = (Resource)MemberwiseClone();
		obj.resources = null;
		return obj;
	}

	public Resource(string name, string value)
		: this(name, value, new Version(0, 0, 0, 0))
	{
	}

	public Resource(string name)
		: this(name, string.Empty)
	{
	}

	public Resource(string name, string value, Version version)
		: this(name, value, (version != null) ? version.ToString() : string.Empty)
	{
	}

	public Resource(string name, string value, string version)
	{
		this.name = name;
		this.value = value;
		versionName = version;
	}

	/// <summary>
	/// Cuts out every "{$...}" span and restarts the search at the same index after each cut. An
	/// unclosed "{$", or one whose "}" ends the text, truncates the text there. Example: "Hi
	/// {$user}!" gives "Hi !".
	/// </summary>
	public string GetValueWithoutVariables()
	{
		string text = value;
		if (text == null)
		{
			return text;
		}
		int start = 0;
		while (start != -1)
		{
			start = text.IndexOf("{$", start);
			if (start != -1)
			{
				int end = text.IndexOf('}', start);
				if (end != -1)
				{
					if (text.Length > end + 1)
					{
						text = text.Substring(0, start) + text.Substring(end + 1);
						continue;
					}
					return text.Substring(0, start);
				}
				return text.Substring(0, start);
			}
		}
		return text;
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			if (value == name)
			{
				return;
			}
			// Removal must use the old name and clears the owner link, which AddToHashtable
			// requires to be empty before it re-adds the entry under the new name.
			lock (this)
			{
				ResourceCollection collection = resources;
				if (collection != null && name != null)
				{
					collection.RemoveFromHashtable(this);
				}
				name = value;
				if (collection != null && name != null)
				{
					collection.AddToHashtable(this);
				}
			}
		}
	}

	public string Value
	{
		get
		{
			return value;
		}
		set
		{
			lock (this)
			{
				this.value = value;
			}
		}
	}

	public bool Localizable
	{
		get
		{
			return localizable;
		}
		set
		{
			lock (this)
			{
				localizable = value;
			}
		}
	}

	public Version Version
	{
		get
		{
			Version result = null;
			try
			{
				lock (this)
				{
					result = new Version(versionName);
				}
			}
			catch
			{
				result = new Version(0, 0, 0, 0);
			}
			return result;
		}
		set
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			lock (this)
			{
				versionName = value.ToString();
			}
		}
	}

	public bool Used
	{
		get
		{
			return used;
		}
		set
		{
			used = value;
		}
	}
}
