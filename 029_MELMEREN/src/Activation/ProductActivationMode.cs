/*
 * Activation modes, interactive or not, serialized by XmlSerializer under the short XmlEnum names
 * instead of the member names.
 */
namespace MELMEREN.Activation
{
    using System.Xml.Serialization;
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public enum ProductActivationMode
    {
		/// <remarks/>
		[XmlEnum("i")]
		Interactive,

		/// <remarks/>
		[XmlEnum("ni")]
		NonInteractive,
	}
}
