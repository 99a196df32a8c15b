/*
 * See-also documentation entry, made of a cref and a display label.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlSeeAlso : IXmlReferable {
		IXmlValue Label { get; }
	}
}
