/*
 * A cref reference, given as its raw value, its full name and its local name.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlCref {
		string Value { get; }
		string FullName { get; }
		string LocalName { get; }
	}
}
