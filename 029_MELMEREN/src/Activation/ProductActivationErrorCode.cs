/*
 * Activation error codes serialized by XmlSerializer under the short names given by XmlEnum rather
 * than their member names; the numbering leaves a gap, so the license and password failures start
 * at 10 while the general errors use 0 to 2.
 */
namespace MELMEREN.Activation
{

    using System;
    using System.Xml.Serialization;
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public enum ProductActivationErrorCode
    {
		/// <remarks/>
		[XmlEnum("x")]
		Unspecified = 0,

		/// <remarks/>
		[XmlEnum("e")]
		ServerCommunicationError = 1,
    	
		/// <remarks/>
		[XmlEnum("e")]
		Exception = 2,

		/// <remarks/>
		[XmlEnum("i")]
		InvalidLicense = 10,

		/// <remarks/>
		[XmlEnum("w")]
		InvalidPassword = 11,
	}
}
