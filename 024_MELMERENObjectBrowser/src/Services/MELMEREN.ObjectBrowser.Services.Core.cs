/*
 * Declares two detail levels and a creator interface for XmlInfoItem.
 */
namespace MELMEREN.ObjectBrowser.Services {
	internal enum GeneratorModes {
		BasicInfo,
		FullInfo
	}

	internal interface IXmlInfoItemCreator {
		XmlInfoItem Create();
	}
}
