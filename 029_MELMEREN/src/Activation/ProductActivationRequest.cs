using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// What an activation asks for, as the server's answer repeats it (element "r"): the
	/// licence and product, the computer, the time and time zone of the request, the user's e-mail
	/// and password hash. The date is in ticks.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationRequest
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
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="d")]
		public long ActivationDate;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="tzn")]
		public string TimeZoneName;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="tzo")]
		public long TimeZoneOffset;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="tzds")]
		public bool TimeZoneDS;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="s")]
		public string ActivationSeal;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="c")]
		public string ActivationUICultureName;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="m")]
		public string Email;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="w")]
		public byte[] PswHash;
	}
}
