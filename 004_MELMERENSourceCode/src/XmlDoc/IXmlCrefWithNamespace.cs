/*
 * Adds a namespace string to a cref-like object.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlCrefWithNamespace {
		string Namespace { get; }
	}
}
