using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// Why the server refused an activation (element "e" of its answer).
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationError
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="i")]
		public ProductActivationErrorCode Code;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="ii")]
		public int Id;
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="m")]
		public string Message;
	}
}
