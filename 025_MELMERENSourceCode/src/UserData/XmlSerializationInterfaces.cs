/*
 * Declares the contracts of an XML save and load scheme built on string IDs. Savers give objects
 * IDs and record which ones are already written. Loaders register objects under IDs, look them up,
 * and add fixups, and each fixup receives the loader through Fix. Other interfaces let types
 * serialize themselves, convert values to and from XML strings, and override XML names.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;

namespace MELMEREN.SourceCode.UserData
{
	public interface IXmlCustomFieldDelegator
	{
		bool GetCustomFieldInfo(string fieldName, out object obj, out FieldInfo field, out XMLNameOverrideAttribute[] names);
	}

	public interface IXmlCustomSerializer
	{
		void Save(IXmlSaverObjectManager saverObjManager, XmlElement element);
		void Load(IXmlLoaderObjectManager loaderObjManager, XmlElement element);
	}

	/// <summary>
	/// Unlike IXmlCustomSerializer, this works against IXmlSaver and IXmlLoader, which also expose
	/// the XmlTextWriter and XmlReader, and it adds CanSave.
	/// </summary>
	public interface IXmlCustomSerializer2
	{
		bool CanSave { get; }

		void Save(IXmlSaver saverObjManager);
		void Load(IXmlLoader loaderObjManager);
	}

	public interface IXmlCustomTypeConverter
	{
		/// <summary>
		/// Takes typeIfNull beside the value, because a null value carries no runtime type of its
		/// own.
		/// </summary>
		bool XMLStringFor(Type typeIfNull, object value, out string xmlString);
		bool FromXMLString(Type type, string xmlString, out object value);
	}

	public interface IXmlLoader : IXmlLoaderObjectManager
	{
		XmlReader Reader { get; }
	}

	public interface IXmlLoaderFixup
	{
		void Fix(IXmlLoader loader);
	}

	public interface IXmlLoaderObjectManager
	{
		void RegisterObject(object obj, string id);
		object GetObject(string id);
		void AddFixup(IXmlLoaderFixup fixup);
	}

	public interface IXmlLoaderParticipant
	{
		object Load(IXmlLoader loader);
	}

	public interface IXmlLoaderSuperiorValues
	{
		object this[string valueName] { get; }
	}

	public interface IXmlNameOverrideProvider
	{
		bool GetNameOverride(object obj, out string name);
		bool GetTypeFromName(string name, out Type type);
	}

	public interface IXmlSaver : IXmlSaverObjectManager
	{
		XmlTextWriter Writer { get; }
	}

	public interface IXmlSaverObjectId
	{
		bool ShouldWriteObjectId(object obj);
	}

	public interface IXmlSaverObjectManager
	{
		string GetObjectId(object obj);
		bool RegisterObjectAsSaved(object obj);
		bool IsObjectSaved(object obj);
		IEnumerable GetObjectIds();
	}

	public interface IXmlSaverParticipant
	{
		void Save(IXmlSaver saver);
	}

	/// <summary>
	/// Holds both object-to-ID and ID-to-object lookups in one disposable table.
	/// </summary>
	public interface IXmlSerializationInfo : IDisposable
	{
		string GetObjectId(object value);
		void RegisterObjectId(object value, string id);
		object GetObject(string id);
		string NextId { get; }
		IEnumerable GetObjectIds();
	}
}
