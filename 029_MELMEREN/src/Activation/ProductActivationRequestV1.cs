/*
 * Data holder for XmlSerializer, in which each public field maps to the short element name in its
 * attribute; the names match those of ProductActivationRequest, so one element reads into either
 * class.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// The request part of the older answer format (<see cref="ProductActivationResponseV1"/>),
	/// which gives the date of the request as a date and has no time zone.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationRequestV1
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="l")]
		public string ProductLicense;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="i")]
		public string ProductId;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="v")]
		public string ProductVersion;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="ci")]
		public string ComputerId;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="fci")]
		public string FullComputerId;
		/// <summary>
		/// XmlSerializer parses element d here as an XML date-time, whereas
		/// ProductActivationRequest reads the same element as a long tick count.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="d")]
		public DateTime ActivationDate;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="s")]
		public string ActivationSeal;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="c")]
		public string ActivationUICultureName;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="m")]
		public string Email;
		/// <summary>
		/// XmlSerializer reads a byte array from base64 text by default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="w")]
		public byte[] PswHash;
	}
}
