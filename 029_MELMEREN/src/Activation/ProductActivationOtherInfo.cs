using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// Further information the server sends with its answer (element "i"): a text in the given
	/// format and an address to go on to.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationOtherInfo
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="m")]
		public ProductActivationOtherInfoFormat Format;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="t")]
		public string Info;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="u")]
		public string UrlRedirect;
	}
}
