/*
 * Escapes text so it can sit inside an XML CDATA section, whose content must not contain "]]>",
 * and undoes the escape exactly.
 */
using System.Text.RegularExpressions;

namespace MELMEREN.SourceCode.UserData {
	public sealed class XMLUtility {
		/// <summary>
		/// Encoding adds one backslash inside "]…]&gt;", so "]]&gt;" becomes "]\]&gt;" and
		/// "]\]&gt;" becomes "]\\]&gt;". Decoding removes one, so any text survives a round trip.
		/// </summary>
		private static readonly Regex cdataEncoder = new Regex(@"](?<1>\\*)]\>", RegexOptions.Compiled);
		private static readonly Regex cdataDecoder = new Regex(@"]\\(?<1>\\*)]\>", RegexOptions.Compiled);
		
		private XMLUtility() {}
		
		public static string EncodeSafeCData(string data) {
			if (data == null) {
				throw new System.ArgumentNullException("data");
			}
			
			return cdataEncoder.Replace(data, "]\\$1]>");
		}
		
		public static string DecodeSafeCData(string data) {
			if (data == null) {
				throw new System.ArgumentNullException("data");
			}
			
			return cdataDecoder.Replace(data, "]$1]>");
		}
	}
}
