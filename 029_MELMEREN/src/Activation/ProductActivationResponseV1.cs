/*
 * Reads and writes the XML form of an activation response, with a stricter reader. FromXml accepts
 * the same pas, r, a, e and i element names as the main response reader but throws through
 * Utility.CreateUnexpectedElementException on any element it does not know. It returns the current
 * ProductActivationResponse type rather than this class, while ToXml writes this class's V1 parts.
 * Numbers and booleans go through XmlConvert, so values use XML Schema lexical forms.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;

namespace MELMEREN.Activation {
	/// <summary>
	/// Holds four optional parts; request and activation use V1 types, while the error and
	/// other-info types are shared with ProductActivationResponse.
	/// </summary>
	[XmlRoot(ElementName="pas")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationResponseV1 {
		[XmlElement(ElementName="r")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProductActivationRequestV1 Request;
		[XmlElement(ElementName="a")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProductActivationV1 Activation;
		[XmlElement(ElementName="e")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProductActivationError Error;
		[XmlElement(ElementName="i")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ProductActivationOtherInfo OtherInfo;
		
		
		/// <summary>
		/// Checks only the root's local name against pas, then walks the same structure as
		/// ProductActivationResponse.InternalFromXml and fills a ProductActivationResponse. Unlike
		/// that reader, an unknown child or top-level element throws instead of being skipped.
		/// Integers and booleans are parsed through XmlConvert, which accepts true, false, 1 and 0
		/// and throws FormatException on other text; enums are matched by member name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static ProductActivationResponse FromXml(string xmlData) {
			StringReader reader = new StringReader(xmlData);
			ProductActivationResponse par = new ProductActivationResponse();
			XmlTextReader xmlReader = new XmlTextReader(reader);
			xmlReader.XmlResolver = null;
			xmlReader.WhitespaceHandling = WhitespaceHandling.None;
			xmlReader.MoveToContent();
			// Only the local name is compared, so a namespace prefix on the root is not rejected
			// here.
			if(xmlReader.LocalName != "pas") {
				throw Utility.CreateUnexpectedElementException(xmlReader);
			}
			// Moves onto the first node inside pas, or past pas when it is empty, where the main
			// reader uses ReadStartElement.
			xmlReader.Read();
			while(!(xmlReader.EOF)) {
				if(xmlReader.NodeType == XmlNodeType.Element) {
					switch(xmlReader.LocalName) {
						case "r":
							par.Request = new ProductActivationRequest();
							if (!(xmlReader.IsEmptyElement)) {
								if (xmlReader.Read()) {
									while(xmlReader.NodeType != XmlNodeType.EndElement) {
										if(xmlReader.NodeType == XmlNodeType.Element) {
											switch(xmlReader.LocalName) {
												case "l":
													par.Request.ProductLicense = xmlReader.ReadInnerXml();
													break;
												case "i":
													par.Request.ProductId = xmlReader.ReadInnerXml();
													break;
												case "v":
													par.Request.ProductVersion = xmlReader.ReadInnerXml();
													break;
												case "ci":
													par.Request.ComputerId = xmlReader.ReadInnerXml();
													break;
												case "fci":
													par.Request.FullComputerId = xmlReader.ReadInnerXml();
													break;
												case "d":
													// Parsed with XmlConvert, which reads the same
													// integer form XmlConvert.ToString writes for Int64.
													par.Request.ActivationDate = XmlConvert.ToInt64(xmlReader.ReadInnerXml());
													break;
												case "tzn":
													par.Request.TimeZoneName = xmlReader.ReadInnerXml();
													break;
												case "tzo":
													par.Request.TimeZoneOffset = XmlConvert.ToInt64(xmlReader.ReadInnerXml());
													break;
												case "tzds":
													par.Request.TimeZoneDS = XmlConvert.ToBoolean(xmlReader.ReadInnerXml());
													break;
												case "s":
													par.Request.ActivationSeal = xmlReader.ReadInnerXml();
													break;
												case "c":
													par.Request.ActivationUICultureName = xmlReader.ReadInnerXml();
													break;
												case "m":
													par.Request.Email = xmlReader.ReadInnerXml();
													break;
												case "w":
						#region "Read w"
					// Same chunked BinHex read as the main reader: 1024-byte pieces are appended
					// into a growing array until a short or empty read; no content leaves PswHash
					// null.
					byte[] buf = null;
					byte[] tempbuf = null;
					do {
						tempbuf = new byte[1024];
						int read = xmlReader.ReadBinHex(tempbuf, 0, tempbuf.Length);
						if(read == 0) {
							break;
						}
						byte[] newbuf = new byte[(buf == null ? 0 : buf.Length) + read];
						if(buf != null) {
							Array.Copy(buf, 0, newbuf, 0, buf.Length);
						}
						Array.Copy(tempbuf, 0, newbuf, (buf == null ? 0 : buf.Length), read);
						buf = newbuf;
						if(read < tempbuf.Length) {
							break;
						}
					} while(true);
					par.Request.PswHash = buf;
						#endregion
													break;
												default:
													// Any child name outside this list aborts the whole
													// parse.
													throw Utility.CreateUnexpectedElementException(xmlReader);
											}
											continue;
										} else if(xmlReader.Read()) {
											continue;
										}
										break;
									}
								}
							}
							break;
						case "a":
							// The a element fills the current ProductActivation type, using the
							// same child names InternalFromXml uses.
							par.Activation = new ProductActivation();
							if (!(xmlReader.IsEmptyElement)) {
								if (xmlReader.Read()) {
									while(xmlReader.NodeType != XmlNodeType.EndElement) {
										if(xmlReader.NodeType == XmlNodeType.Element) {
											switch(xmlReader.LocalName) {
												case "p":
													par.Activation.ProductId = xmlReader.ReadInnerXml();
													break;
												case "vm":
													par.Activation.ProductVersionMax = xmlReader.ReadInnerXml();
													break;
												case "f":
													par.Activation.ValidFrom = XmlConvert.ToInt64(xmlReader.ReadInnerXml());
													break;
												case "t":
													par.Activation.ValidTo = XmlConvert.ToInt64(xmlReader.ReadInnerXml());
													break;
												case "cm":
													par.Activation.ServerClientCountMax = XmlConvert.ToInt32(xmlReader.ReadInnerXml());
													break;
												case "tl":
													par.Activation.Trial = XmlConvert.ToBoolean(xmlReader.ReadInnerXml());
													break;
												case "g":
													par.Activation.LicenseGrants = xmlReader.ReadInnerXml();
													break;
												default:
													throw Utility.CreateUnexpectedElementException(xmlReader);
											}
											continue;
										} else if(xmlReader.Read()) {
											continue;
										}
										break;
									}
								}
							}
							break;
						case "e":
							par.Error = new ProductActivationError();
							if (!(xmlReader.IsEmptyElement)) {
								if (xmlReader.Read()) {
									while(xmlReader.NodeType != XmlNodeType.EndElement) {
										if(xmlReader.NodeType == XmlNodeType.Element) {
											switch(xmlReader.LocalName) {
												case "i":
													par.Error.Code = (ProductActivationErrorCode)Enum.Parse(typeof(ProductActivationErrorCode), xmlReader.ReadInnerXml());
													break;
												case "ii":
													par.Error.Id = XmlConvert.ToInt32(xmlReader.ReadInnerXml());
													break;
												case "m":
													par.Error.Message = xmlReader.ReadInnerXml();
													break;
												default:
													throw Utility.CreateUnexpectedElementException(xmlReader);
											}
											continue;
										} else if(xmlReader.Read()) {
											continue;
										}
										break;
									}
								}
							}
							break;
						case "i":
							par.OtherInfo = new ProductActivationOtherInfo();
							if (!(xmlReader.IsEmptyElement)) {
								if (xmlReader.Read()) {
									while(xmlReader.NodeType != XmlNodeType.EndElement) {
										if(xmlReader.NodeType == XmlNodeType.Element) {
											switch(xmlReader.LocalName) {
												case "m":
													par.OtherInfo.Format = (ProductActivationOtherInfoFormat)Enum.Parse(typeof(ProductActivationOtherInfoFormat), xmlReader.ReadInnerXml());
													break;
												case "t":
													par.OtherInfo.Info = xmlReader.ReadInnerXml();
													break;
												case "u":
													par.OtherInfo.UrlRedirect = xmlReader.ReadInnerXml();
													break;
												default:
													throw Utility.CreateUnexpectedElementException(xmlReader);
											}
											continue;
										} else if(xmlReader.Read()) {
											continue;
										}
										break;
									}
								}
							}
							break;
						default:
							// Unknown top-level elements throw here, where the main reader skips
							// them.
							throw Utility.CreateUnexpectedElementException(xmlReader);
					}
					// Steps past the part's end tag, or past an empty element such as <e/>, which
					// has none.
					if (!(xmlReader.IsEmptyElement))
						xmlReader.Skip();
					else
						xmlReader.Read();
				} else {
					xmlReader.Read();
				}
			}
			xmlReader.Close();
			reader.Close();
			return par;
		}
		/// <summary>
		/// Writes the pas document in the order request, activation, error, other info, leaving out
		/// null parts and null strings. Unlike InternalToXml, the request part carries no time-zone
		/// elements. ActivationDate, ValidFrom and ValidTo use the XmlConvert DateTime overload
		/// with Unspecified mode, which writes the value with no time-zone offset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string ToXml() {
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			XmlTextWriter writer = new XmlTextWriter(sw);
			writer.Formatting = Formatting.Indented;
			writer.Indentation = 2;
			writer.WriteStartDocument();
			writer.WriteStartElement("pas");
			if(Request != null) {
				writer.WriteStartElement("r");
				{
					if(Request.ProductLicense != null)
						writer.WriteElementString("l", Request.ProductLicense);
					if(Request.ProductId != null)
						writer.WriteElementString("i", Request.ProductId);
					if(Request.ProductVersion != null)
						writer.WriteElementString("v", Request.ProductVersion);
					if(Request.ComputerId != null)
						writer.WriteElementString("ci", Request.ComputerId);
					if(Request.FullComputerId != null)
						writer.WriteElementString("fci", Request.FullComputerId);
					writer.WriteElementString("d", XmlConvert.ToString(Request.ActivationDate, XmlDateTimeSerializationMode.Unspecified));
					if(Request.ActivationSeal != null)
						writer.WriteElementString("s", Request.ActivationSeal);
					if(Request.ActivationUICultureName != null)
						writer.WriteElementString("c", Request.ActivationUICultureName);
					if(Request.Email != null)
						writer.WriteElementString("m", Request.Email);
					if(Request.PswHash != null) {
						writer.WriteStartElement("w");
						writer.WriteBinHex(Request.PswHash, 0, Request.PswHash.Length);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
			}
			if(this.Activation != null) {
				writer.WriteStartElement("a");
				{
					if(this.Activation.ProductId != null)
						writer.WriteElementString("p", this.Activation.ProductId);
					if(this.Activation.ProductVersionMax != null)
						writer.WriteElementString("vm", this.Activation.ProductVersionMax);
					writer.WriteElementString("f", XmlConvert.ToString(this.Activation.ValidFrom, XmlDateTimeSerializationMode.Unspecified));
					writer.WriteElementString("t", XmlConvert.ToString(this.Activation.ValidTo, XmlDateTimeSerializationMode.Unspecified));
					writer.WriteElementString("cm", XmlConvert.ToString(this.Activation.ServerClientCountMax));
					// XmlConvert writes booleans as lowercase true or false.
					writer.WriteElementString("tl", XmlConvert.ToString(this.Activation.Trial));
					if(this.Activation.LicenseGrants != null)
						writer.WriteElementString("g", this.Activation.LicenseGrants);
				}
				writer.WriteEndElement();
			}
			if(Error != null) {
				writer.WriteStartElement("e");
				{
					writer.WriteElementString("i", Error.Code.ToString());
					writer.WriteElementString("ii", XmlConvert.ToString(Error.Id));
					if(Error.Message != null)
						writer.WriteElementString("m", Error.Message);
				}
				writer.WriteEndElement();
			}
			if(OtherInfo != null) {
				writer.WriteStartElement("i");
				{
					// Format is written by member name, which Enum.Parse in FromXml maps back.
					writer.WriteElementString("m", OtherInfo.Format.ToString());
					if(OtherInfo.Info != null)
						writer.WriteElementString("t", OtherInfo.Info);
					if(OtherInfo.UrlRedirect != null)
						writer.WriteElementString("u", OtherInfo.UrlRedirect);
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			// Closing flushes the writer's output into sw before its buffer is read.
			writer.Close();
			sw.Close();
			return sw.GetStringBuilder().ToString();
		}
	}
}
