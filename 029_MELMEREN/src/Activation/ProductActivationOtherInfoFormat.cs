/*
 * Format of extra activation info (unspecified as 0, or text, XML or HTML), each serialized by
 * XmlSerializer under its one-letter XmlEnum name.
 */
namespace MELMEREN.Activation
{
    using System.Xml.Serialization;
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public enum ProductActivationOtherInfoFormat
    {
		/// <remarks/>
		[XmlEnum("u")]
		Unspecified = 0,

		/// <remarks/>
		[XmlEnum("t")]
		Text = 1,

		/// <remarks/>
		[XmlEnum("x")]
		Xml = 2,

		/// <remarks/>
		[XmlEnum("h")]
		Html = 3,
	}
}
