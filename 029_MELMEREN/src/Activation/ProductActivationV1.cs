/*
 * Holds the fields of one activation record for XML serialization, each under a short element
 * name; validity is a pair of DateTime values, and the rest are identifiers, a count limit and
 * flags. The class and its members are hidden from editor member lists by EditorBrowsable.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// The activation part of the older answer format (<see cref="ProductActivationResponseV1"/>),
	/// whose validity is given as dates.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationV1
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="p")]
		public string ProductId;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="vm")]
		public string ProductVersionMax;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="f")]
		public DateTime ValidFrom;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="t")]
		public DateTime ValidTo;
		/// <summary>
		/// Like any int read by XmlSerializer, an absent element leaves this at 0.
		/// </summary>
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
