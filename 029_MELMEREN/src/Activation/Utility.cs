using System;
using System.Globalization;
using System.Xml;

namespace MELMEREN.Activation
{
	/// <summary>
	/// Helpers of the activation answers' readers.
	/// </summary>
	internal static class Utility
	{
		/// <summary>
		/// The error for an element the answer's format does not have, naming the element and,
		/// where the reader knows it, its line and position.
		/// </summary>
		internal static XmlException CreateUnexpectedElementException(XmlReader reader)
		{
			IXmlLineInfo info = reader as IXmlLineInfo;
			int line = info != null && info.HasLineInfo() ? info.LineNumber : 0;
			int position = info != null && info.HasLineInfo() ? info.LinePosition : 0;
			return new XmlException(string.Format(CultureInfo.InvariantCulture, "Unexpected element <{0}>.", reader.Name), null, line, position);
		}
	}
}
