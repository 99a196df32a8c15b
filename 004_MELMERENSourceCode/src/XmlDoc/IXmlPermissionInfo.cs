/*
 * Permission documentation entry, made of a cref and its description.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlPermissionInfo : IXmlReferable {
		IXmlValue Description { get; }
	}
}
