/*
 * Adds root-element handling to the general XML loader. Each constructor reads SchemaVersion and
 * ToolId from the root element. Start consumes the root start tag named by RootXmlTag, and Finish
 * consumes its end tag before running the base fixups. Start must therefore be called before the
 * child content is read and before Finish.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

namespace MELMEREN.SourceCode.UserData {
  public abstract class XmlAbstractCodeSnipLoader : XmlAbstractLoader {
    Version schemaVersion;
    string toolId;
    /// <summary>
    /// A self-closing root such as &lt;Root/&gt; is consumed entirely by ReadStartElement and has
    /// no end tag. Finish uses this flag to skip ReadEndElement in that case.
    /// </summary>
    bool rootIsEmpty;

    public XmlAbstractCodeSnipLoader(IXmlSerializationInfo info, TextReader reader)
      : base(info, reader) {
      RetrieveSchemaVersion();
    }

    public XmlAbstractCodeSnipLoader(IXmlSerializationInfo info, Stream inStream)
      : base(info, inStream) {
      RetrieveSchemaVersion();
    }

    public XmlAbstractCodeSnipLoader(IXmlSerializationInfo info, Stream inStream, Encoding encoding)
      : base(info, inStream, encoding) {
      RetrieveSchemaVersion();
    }

    public XmlAbstractCodeSnipLoader(IXmlSerializationInfo info, XmlReader xmlReader)
      : base(info, xmlReader) {
      RetrieveSchemaVersion();
    }

    public Version SchemaVersion {
      get {
        return schemaVersion;
      }
    }

    public string ToolId {
      get {
        return toolId;
      }
    }

    public abstract string RootXmlTag {
      get;
    }

    public void Start() {
      // This must be read before ReadStartElement moves the reader past the root.
      rootIsEmpty = reader.IsEmptyElement;
      reader.ReadStartElement(RootXmlTag);
    }

    public override void Finish() {
      if (!rootIsEmpty)
        reader.ReadEndElement();
      base.Finish();
    }

    private void RetrieveSchemaVersion() {
      // Skips the declaration, comments and whitespace so that the attributes are read from the
      // root element itself.
      reader.MoveToContent();
      string versionStr = reader.GetAttribute("SchemaVersion");
      if (versionStr != null) {
        schemaVersion = new Version(versionStr);
      } else {
        // A missing SchemaVersion becomes 0.0. A malformed value makes the Version constructor
        // throw. ToolId stays null when its attribute is absent.
        schemaVersion = new Version(0, 0);
      }
      toolId = reader.GetAttribute("ToolId");
    }
  }
}
