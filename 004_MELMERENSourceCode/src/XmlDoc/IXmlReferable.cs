/*
 * Base of the documentation entries that point to a code element through a cref.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlReferable {
		IXmlCref CrefID { get; }
	}
}
