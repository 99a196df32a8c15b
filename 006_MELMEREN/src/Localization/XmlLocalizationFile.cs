/*
 * Reads and writes a translation as XML. A root element's attributes give the language, the author
 * and the three flags, and one child element per resource holds its name, version, optional used
 * and localizable flags, and its text. Load parses a file or a reader into a new instance through
 * CreateFromXml, and Save rebuilds the document from the current Translation. The file name is
 * remembered after loading from a path or saving to one, and Save() writes back there.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace MELMEREN.Localization;

public class XmlLocalizationFile
{
	/// <summary>
	/// Not part of the stored state; set only by Load(string) and Save(string).
	/// </summary>
	[NonSerialized]
	private string fileName;

	private Translation translation;

	public XmlLocalizationFile()
	{
		translation = new Translation();
	}

	public string FileName => fileName;

	public Translation Translation => translation;

	/// <summary>
	/// Accepts only "true" or "false", ignoring case; anything else throws, which the caller
	/// catches to apply a default.
	/// </summary>
	private static bool GetBooleanValue(string value)
	{
		if (value == null)
		{
			throw new ArgumentNullException("value");
		}
		if (string.Compare(value, "true", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
		{
			return true;
		}
		if (string.Compare(value, "false", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
		{
			return false;
		}
		throw new ArgumentOutOfRangeException("value", value, "A value not recognized.");
	}

	protected static XmlLocalizationFile CreateFromXml(XmlDocument document)
	{
		if (document == null)
		{
			throw new ArgumentNullException("document");
		}
		XmlLocalizationFile xmlLocalizationFile = new XmlLocalizationFile();
		xmlLocalizationFile.translation = new Translation();
		// Author and language stay null when their attributes are absent.
		if (document.DocumentElement.Attributes["author"] != null)
		{
			xmlLocalizationFile.translation.Author = document.DocumentElement.Attributes["author"].InnerText;
		}
		if (document.DocumentElement.Attributes["language"] != null)
		{
			xmlLocalizationFile.translation.CultureName = document.DocumentElement.Attributes["language"].InnerText;
		}
		// An absent, empty or unrecognized validate value leaves Validate true.
		if (document.DocumentElement.Attributes["validate"] != null && document.DocumentElement.Attributes["validate"].InnerText != null && document.DocumentElement.Attributes["validate"].InnerText.Length > 0)
		{
			try
			{
				xmlLocalizationFile.translation.Validate = GetBooleanValue(document.DocumentElement.Attributes["validate"].InnerText);
			}
			catch (Exception ex)
			{
				Console.Write(ex);
				xmlLocalizationFile.translation.Validate = true;
			}
		}
		else
		{
			xmlLocalizationFile.translation.Validate = true;
		}
		// AutoFormat follows the same pattern but defaults to false.
		if (document.DocumentElement.Attributes["autoformat"] != null && document.DocumentElement.Attributes["autoformat"].InnerText != null && document.DocumentElement.Attributes["autoformat"].InnerText.Length > 0)
		{
			try
			{
				xmlLocalizationFile.translation.AutoFormat = GetBooleanValue(document.DocumentElement.Attributes["autoformat"].InnerText);
			}
			catch (Exception ex)
			{
				Console.Write(ex);
				xmlLocalizationFile.translation.AutoFormat = false;
			}
		}
		else
		{
			xmlLocalizationFile.translation.AutoFormat = false;
		}
		// includeinoutput has no explicit fallback, so the Translation default of true remains
		// when it is absent or invalid.
		if (document.DocumentElement.Attributes["includeinoutput"] != null && document.DocumentElement.Attributes["includeinoutput"].InnerText != null && document.DocumentElement.Attributes["includeinoutput"].InnerText.Length > 0)
		{
			try
			{
				xmlLocalizationFile.translation.IncludeInOutput = GetBooleanValue(document.DocumentElement.Attributes["includeinoutput"].InnerText);
			}
			catch (Exception ex)
			{
				Console.Write(ex);
			}
		}
		// Every child element counts as a resource whatever its tag; text and comment nodes are
		// skipped.
		foreach (XmlNode childNode in document.DocumentElement.ChildNodes)
		{
			if (!(childNode is XmlElement))
			{
				continue;
			}
			XmlElement xmlElement = (XmlElement)childNode;
			string name = null;
			if (xmlElement.Attributes["name"] != null)
			{
				name = xmlElement.Attributes["name"].InnerText;
			}
			if (name == null)
			{
				throw new LocalizationException("Invalid element");
			}
			// A name seen before is ignored, so the first element with that name wins.
			if (!xmlLocalizationFile.Translation.Resources.ContainsResource(name))
			{
				if (xmlElement == null)
				{
					throw new LocalizationException("Invalid element: " + name);
				}
				// A version attribute is required; its text is parsed only when Version is read.
				if (xmlElement.Attributes["version"] == null)
				{
					throw new LocalizationException("Invalid element: " + name);
				}
				Resource resource = new Resource(name, xmlElement.InnerText, xmlElement.Attributes["version"].InnerText);
				XmlAttribute xmlAttribute = xmlElement.Attributes["used"];
				if (xmlAttribute != null)
				{
					// Unlike the root flags, these use XmlConvert, so values such as "1" and "0"
					// are accepted and a bad value throws out of the load.
					resource.Used = XmlConvert.ToBoolean(xmlAttribute.Value);
				}
				xmlAttribute = xmlElement.Attributes["localizable"];
				if (xmlAttribute != null)
				{
					resource.Localizable = XmlConvert.ToBoolean(xmlAttribute.Value);
				}
				xmlLocalizationFile.translation.Resources.Add(resource);
			}
		}
		return xmlLocalizationFile;
	}

	public XmlLocalizationFile Clone()
	{
		XmlLocalizationFile obj = (XmlLocalizationFile)MemberwiseClone();
		obj.translation = translation.Clone();
		return obj;
	}

	public static XmlLocalizationFile Load(string fileName)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver keeps the parser from fetching external DTDs or entities.
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(fileName);
		XmlLocalizationFile xmlLocalizationFile = CreateFromXml(xmlDocument);
		if (xmlLocalizationFile != null)
		{
			xmlLocalizationFile.fileName = fileName;
		}
		return xmlLocalizationFile;
	}

	public static XmlLocalizationFile Load(TextReader reader)
	{
		XmlDocument xmlDocument = new XmlDocument();
		xmlDocument.XmlResolver = null;
		xmlDocument.Load(reader);
		return CreateFromXml(xmlDocument);
	}

	/// <summary>
	/// Null and empty names are rejected alike; the writer is closed when writing ends.
	/// </summary>
	public void Save(string fileName, Encoding encoding)
	{
		if (fileName == null)
		{
			throw new ArgumentNullException("fileName");
		}
		if (fileName.Length == 0)
		{
			throw new ArgumentNullException("fileName");
		}
		using StreamWriter writer = new StreamWriter(fileName, append: false, encoding);
		Save(writer);
	}

	public void Save()
	{
		Save(fileName);
	}

	/// <summary>
	/// The name is recorded only after the write succeeds.
	/// </summary>
	public void Save(string filename)
	{
		Save(filename, Encoding.UTF8);
		fileName = filename;
	}

	public void Save(TextWriter writer)
	{
		if (writer == null)
		{
			throw new ArgumentNullException("writer");
		}
		XmlDocument xmlDocument = new XmlDocument();
		XmlElement xmlElement = xmlDocument.CreateElement("translation");
		// The declaration's encoding comes from the writer, e.g. "utf-8" for a UTF-8 StreamWriter.
		xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", writer.Encoding.WebName, string.Empty));
		xmlDocument.AppendChild(xmlElement);
		xmlElement.SetAttribute("language", translation.CultureName);
		xmlElement.SetAttribute("author", translation.Author);
		xmlElement.SetAttribute("autoformat", translation.AutoFormat.ToString(CultureInfo.InvariantCulture));
		xmlElement.SetAttribute("validate", translation.Validate.ToString(CultureInfo.InvariantCulture));
		xmlElement.SetAttribute("includeinoutput", translation.IncludeInOutput.ToString(CultureInfo.InvariantCulture));
		foreach (Resource resource in translation.Resources)
		{
			XmlElement xmlElement2 = xmlDocument.CreateElement("resource");
			xmlElement2.SetAttribute("name", resource.Name);
			xmlElement2.SetAttribute("version", resource.Version.ToString());
			// Used and localizable are written only when false, matching the load side, where a
			// missing attribute leaves them true.
			if (!resource.Localizable)
			{
				xmlElement2.SetAttribute("localizable", XmlConvert.ToString(resource.Localizable));
			}
			if (!resource.Used)
			{
				xmlElement2.SetAttribute("used", XmlConvert.ToString(resource.Used));
			}
			// CDATA keeps markup characters in the text literal.
			xmlElement2.AppendChild(xmlDocument.CreateCDataSection(resource.Value));
			xmlDocument.DocumentElement.AppendChild(xmlElement2);
		}
		xmlDocument.Save(writer);
	}
}
