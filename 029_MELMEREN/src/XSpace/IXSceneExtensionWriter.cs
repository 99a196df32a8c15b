/*
 * Writes the extension data of an XScene to an XmlWriter.
 */
using System.Xml;

namespace MELMEREN.XSpace
{
	public interface IXSceneExtensionWriter
	{
		void WriteExtensions(XScene scene, XmlWriter writer);
	}
}
