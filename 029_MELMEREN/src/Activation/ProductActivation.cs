using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// The activation part of the server's answer (element "a"): which product was activated,
	/// up to which version, for how long and with which licence grants. Times are in ticks.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivation
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="p")]
		public string ProductId;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="vm")]
		public string ProductVersionMax;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="f")]
		public long ValidFrom;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="t")]
		public long ValidTo;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="cm")]
		public int ServerClientCountMax;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="tl")]
		public bool Trial;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="g")]
		public string LicenseGrants;
	}
}
