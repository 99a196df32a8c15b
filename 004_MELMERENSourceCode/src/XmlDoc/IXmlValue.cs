/*
 * Documentation text, available both as raw XML and as plain text.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlValue {
		string Xml { get; }
		string Text { get; }
	}
}
