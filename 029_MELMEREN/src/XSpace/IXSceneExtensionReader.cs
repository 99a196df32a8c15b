/*
 * Reads an extension element, named by tag, from an XmlReader into an XScene and returns a bool
 * result.
 */
using System.Xml;

namespace MELMEREN.XSpace
{
	public interface IXSceneExtensionReader
	{
		bool ReadExtension(string tag, XScene scene, XmlReader reader);
	}
}
