/*
 * Provides the shared state for writing object graphs as XML: an XmlTextWriter, the stream under
 * it, the id source (IXmlSerializationInfo) and a table of objects already written. Serialization
 * code such as XmlSourceCodeSaver.XmlSave gets ids through GetObjectId and calls
 * RegisterObjectAsSaved, so each object is written in full once and only referenced after that.
 * XmlAbstractCodeSnipSaver adds a root element that carries schema and tool version attributes.
 * Call Start before writing content, Finish after it, then Close to release the writer.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Collections;

namespace MELMEREN.SourceCode.UserData
{
	#region XmlAbstractSaver
	/**
	 * <summary>
	 * 	Serializes DataObject hierarchies into XML.
	 * </summary>
	*/
	public abstract class XmlAbstractSaver : MELMEREN.DisposableObject, IXmlSaver, IXmlSaverObjectManager
	{
		protected Stream 			outStream;
		protected XmlTextWriter		writer;
		/// <summary>
		/// Objects already written in full, stored as both key and value. Hashtable matching uses
		/// each object's Equals and GetHashCode, so two instances that compare equal count as one
		/// saved object.
		/// </summary>
		protected Hashtable			savedObject;
		protected IXmlSerializationInfo		info;

		public XmlAbstractSaver(IXmlSerializationInfo info, XmlTextWriter xmlTextWriter)
		{
			if (xmlTextWriter == null)
				throw new ArgumentNullException("xmlTextWriter");

			// The stream is taken from the given writer so both fields point at the same target.
			// The writer's Formatting is left as the caller set it.
			this.outStream = xmlTextWriter.BaseStream;
			this.info = info;
			// 1000 is only the starting capacity; the table grows as needed.
			this.savedObject = new Hashtable(1000);
			this.writer = xmlTextWriter;
		}

		public XmlAbstractSaver(IXmlSerializationInfo info, Stream outStream) : this(info, outStream, Encoding.UTF8)
		{}

		public XmlAbstractSaver(IXmlSerializationInfo info, Stream outStream, Encoding encoding)
		{
			this.outStream = outStream;
			this.info = info;
			this.savedObject = new Hashtable(1000);
			// A writer built here always uses indented output. The two-argument constructor uses
			// UTF-8.
			this.writer = new XmlTextWriter(outStream, encoding);
            this.writer.Formatting = Formatting.Indented;
		}
		#region IXmlSaver members
		public System.Collections.IEnumerable GetObjectIds()
		{
			return info.GetObjectIds();
		}
		#endregion
		#region IXmlSaverObjectManager members
		public XmlTextWriter Writer
		{
			get
			{
				return writer;
			}
		}

		public string GetObjectId(object obj)
		{
			return info.GetObjectId(obj);
		}

		/// <summary>
		/// Returns true only the first time an object is seen. A false result tells
		/// XmlSourceCodeSaver to write an idref instead of the full element.
		/// </summary>
		public bool RegisterObjectAsSaved(object obj)
		{
			if (savedObject.Contains(obj))
				return false;

			savedObject.Add(obj, obj);
			return true;
		}

		public bool IsObjectSaved(object obj)
		{
			return savedObject.Contains(obj);
		}

		/// <summary>
		/// Closing the XmlTextWriter also closes its underlying stream. Dispose does not do this,
		/// so Close is what flushes and ends the output.
		/// </summary>
		public void Close()
		{
			writer.Close();
		}
		#endregion

		/// <summary>
		/// Only clears the saved table and drops references. The writer and stream are not closed
		/// here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (savedObject != null)
				{
					savedObject.Clear();
					savedObject = null;
				}

				this.outStream = null;
				this.writer = null;
				this.info = null;
			}

			base.Dispose (disposing);
		}
	}
	#endregion
	#region XmlAbstractCodeSnipSaver
	/// <summary>
	/// Adds a root element whose name comes from RootXmlTag and which carries the schema and tool
	/// version attributes. Start opens the element and Finish closes it.
	/// </summary>
	public abstract class XmlAbstractCodeSnipSaver : XmlAbstractSaver
	{
		public const string SchemaVersionXmlAttrTag = "SchemaVersion";
		public const string ToolIdXmlAttrTag = "ToolId";
		public const string ToolVersionXmlAttrTag = "ToolVersion";

		Version schemaVersion;
		string toolId;
		Version toolVersion;

		public abstract string RootXmlTag { get; }

		public XmlAbstractCodeSnipSaver(IXmlSerializationInfo info, Version schemaVersion, string toolId, Version toolVersion, XmlTextWriter xmlTextWriter) : base(info, xmlTextWriter)
		{
			this.schemaVersion = schemaVersion;
			this.toolId = toolId;
			this.toolVersion = toolVersion;
		}

		public XmlAbstractCodeSnipSaver(IXmlSerializationInfo info, Version schemaVersion, string toolId, Version toolVersion, Stream outStream, Encoding encoding) : base(info, outStream, encoding)
		{
			this.schemaVersion = schemaVersion;
			this.toolId = toolId;
			this.toolVersion = toolVersion;
		}

		public XmlAbstractCodeSnipSaver(IXmlSerializationInfo info, Version schemaVersion, string toolId, Version toolVersion, Stream outStream) : base(info, outStream)
		{
			this.schemaVersion = schemaVersion;
			this.toolId = toolId;
			this.toolVersion = toolVersion;
		}

		public Version SchemaVersion
		{
			get
			{
				return schemaVersion;
			}
		}

		public virtual void Start(bool writeStartDocument)
		{
			if (writeStartDocument)
				writer.WriteStartDocument(true);

			writer.WriteStartElement(RootXmlTag);

			// The schema version is written unconditionally, so it must be non-null. The tool id
			// and tool version are optional and are skipped when null.
			writer.WriteAttributeString(SchemaVersionXmlAttrTag, schemaVersion.ToString());
			if (toolId != null)
				writer.WriteAttributeString(ToolIdXmlAttrTag, toolId);
			if (toolVersion != null)
				writer.WriteAttributeString(ToolVersionXmlAttrTag, toolVersion.ToString());
		}

		/// <summary>
		/// Closes only the root element opened by Start. It does not close the writer.
		/// </summary>
		public virtual void Finish()
		{
			writer.WriteEndElement();
		}
	}
	#endregion
}
