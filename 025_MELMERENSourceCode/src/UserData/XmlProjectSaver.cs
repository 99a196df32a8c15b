/*
 * Specializes the abstract code-snippet saver for project files by supplying the name of the root
 * element. The three constructors pass straight to the base for an existing XmlTextWriter, for a
 * stream, or for a stream with an explicit encoding.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Summary description for XmlProjectSaver.
	/// </summary>
	public sealed class XmlProjectSaver:
					  XmlAbstractCodeSnipSaver
	{
		/// <summary>
		/// This constant is public so that other code can recognise project documents by the same
		/// root tag.
		/// </summary>
		public const string ProjectXmlTag = "MELMERENProject";
		
		public XmlProjectSaver(IXmlSerializationInfo info, Version schemaVersion, string toolId, Version toolVersion, XmlTextWriter xmlTextWriter)
		:	base(info, schemaVersion, toolId, toolVersion, xmlTextWriter)
		{
		}

		public XmlProjectSaver(IXmlSerializationInfo info, Version schemaVersion, string toolId, Version toolVersion, Stream outStream)
		:	base(info, schemaVersion, toolId, toolVersion, outStream)
		{
		}

		public XmlProjectSaver(IXmlSerializationInfo info, Version schemaVersion, string toolId, Version toolVersion, Stream outStream, Encoding encoding)
		:	base(info, schemaVersion, toolId, toolVersion, outStream, encoding)
		{
		}

		/// <summary>
		/// The base saver reads this value to name the document's root element.
		/// </summary>
		public override string RootXmlTag
		{
			get { return ProjectXmlTag; }
		}		
	}
}
