/*
 * Exception documentation entry, made of a cref and its description.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlExceptionInfo : IXmlReferable {
		IXmlValue Description { get; }
	}
}
