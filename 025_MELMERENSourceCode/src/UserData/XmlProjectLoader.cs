/*
 * Concrete loader for project files. It only supplies the expected root tag, and every constructor
 * passes straight to the base loader, which reads SchemaVersion and ToolId from the root on
 * construction.
 */
using System.IO;
using System.Text;

namespace MELMEREN.SourceCode.UserData {
  /// <summary>
  /// Loader for project files. Start throws XmlException unless the root element is
  /// MELMERENProject.
  /// </summary>
  public sealed class XmlProjectLoader : XmlAbstractCodeSnipLoader {
    public XmlProjectLoader(IXmlSerializationInfo info, TextReader reader)
      : base(info, reader) {
    }

    public XmlProjectLoader(IXmlSerializationInfo info, Stream inStream)
      : base(info, inStream) {
    }

    public XmlProjectLoader(IXmlSerializationInfo info, Stream inStream, Encoding encoding)
      : base(info, inStream, encoding) {
    }

    public XmlProjectLoader(IXmlSerializationInfo info, System.Xml.XmlReader xmlReader)
      : base(info, xmlReader) {
    }

    /// <summary>
    /// Start compares this name with the root element.
    /// </summary>
    public override string RootXmlTag {
      get {
        return "MELMERENProject";
      }
    }
  }
}
