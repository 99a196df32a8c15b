/*
 * Converts activation responses between objects and two wire forms: an indented XML document
 * rooted at pas, and a Base64-wrapped binary record with a fixed header. ToData picks the form
 * from its flag and hands off to InternalWriteBinaryTo or InternalToXml. FromData first tries the
 * data as Base64 binary through InternalFromBinary, falls back to InternalFromXml, and reports
 * which form succeeded. The request, activation, error and other-info parts are each optional and
 * null when absent. The binary writer and reader must keep the same field order, and the element
 * names InternalToXml writes must match those InternalFromXml expects.
 */
using System;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace MELMEREN.Activation
{
	/// <summary>
	/// Holds one response as four optional parts; the XmlRoot and XmlElement names match the short
	/// names the hand-written reader and writer below use.
	/// </summary>
	[XmlRoot(ElementName="pas")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ProductActivationResponse
	{
		/// <summary>
		/// Request part: element r in XML and the last part of the binary record; null when absent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="r")]
		public ProductActivationRequest Request;
		/// <summary>
		/// Activation part: element a in XML and the first part of the binary record.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="a")]
		public ProductActivation Activation;
		/// <summary>
		/// Error part: element e in XML and the second part of the binary record.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="e")]
		public ProductActivationError Error;
		/// <summary>
		/// Other-info part: top-level element i in XML and the third part of the binary record.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlElement(ElementName="i")]
		public ProductActivationOtherInfo OtherInfo;
		
		
		/// <summary>
		/// Writes the lowercase literals ConvertToBoolean accepts, rather than the "True"/"False"
		/// that bool.ToString produces.
		/// </summary>
		private static string ConvertToString(bool s) {
			if(s == true)
				return "true";
			else
				return "false";
		}
		/// <summary>
		/// Invariant culture keeps digits and the minus sign fixed whatever the current culture is,
		/// matching the invariant Int32.Parse and Int64.Parse calls in InternalFromXml.
		/// </summary>
		private static string ConvertToString(int s) {
			return s.ToString(CultureInfo.InvariantCulture);
		}
		private static string ConvertToString(long s) {
			return s.ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Trims surrounding whitespace, then accepts exactly "1" or "true" as true and "0" or
		/// "false" as false; matching is case-sensitive, so "True" or "yes" throws FormatException.
		/// </summary>
		private static bool ConvertToBoolean(string s) {
			s = s.Trim();
			if(s == "1" || s == "true")
				return true;
			else if(s != "0" && s != "false" )
				throw new FormatException();
			return false;
		}
		
		/// <summary>
		/// Decodes the bytes as UTF-8 text and tries the binary form first: if the text is valid
		/// Base64 and the decoded bytes start with the 250-253 header, binary is set true. A
		/// FormatException raised anywhere in that attempt falls through to XML parsing with binary
		/// false, whether it comes from bad Base64 or from reading the record. A null result from a
		/// missing header falls through the same way. A NotSupportedException for an unknown format
		/// version is not caught and reaches the caller.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static ProductActivationResponse FromData(byte[] data, out bool binary) {
			string s = Encoding.UTF8.GetString(data);
			try {
				byte[] buf = Convert.FromBase64String(s);
				MemoryStream ms = new MemoryStream(buf, false);
				ProductActivationResponse par = InternalFromBinary(ms);
				ms.Close();
				if(par != null) {
					binary = true;
					return par;
				}
			} catch(FormatException) {
			}
			binary = false;
			ProductActivationResponse result = InternalFromXml(s);
			return result;
		}
		/// <summary>
		/// Produces the bytes FromData reads back. With binary true, the record from
		/// InternalWriteBinaryTo is Base64-encoded and that ASCII text is turned into UTF-8 bytes,
		/// so FromData's UTF-8 and Base64 decoding reverse it. Otherwise the result is the UTF-8
		/// bytes of InternalToXml's document.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static byte[] ToData(ProductActivationResponse response, bool binary) {
			if(binary == true) {
				MemoryStream ms = new MemoryStream(1024);
				BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8);
				ProductActivationResponse.InternalWriteBinaryTo(response, bw);
				// Closing the writer, which also closes ms, pushes any buffered bytes into ms;
				// ToArray still returns the contents of a closed MemoryStream.
				bw.Close();
				ms.Flush();
				string converted = Convert.ToBase64String(ms.ToArray());
				byte[] buf = System.Text.Encoding.UTF8.GetBytes(converted);
				return buf;
			} else {
				return System.Text.Encoding.UTF8.GetBytes(response.InternalToXml());
			}
		}
		/// <summary>
		/// Writes the header bytes 250, 251, 252, 253 and a format version byte 1. It then writes
		/// each part in the fixed order activation, error, other info, request: a presence flag,
		/// followed by that part's fields when the flag is true. InternalFromBinary reads the same
		/// sequence and accepts only version 1, so adding, removing or reordering a field here
		/// needs the matching change there.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static void InternalWriteBinaryTo(ProductActivationResponse r, BinaryWriter writer) {
			if(r == null)
				throw new ArgumentNullException("r");
			if(writer == null)
				throw new ArgumentNullException("writer");
			using(MELMEREN.IO.BinarySerializer bw = new MELMEREN.IO.BinarySerializer(writer)) {
				// Header bytes that InternalFromBinary checks to tell the binary form apart from
				// XML text.
				bw.WriteByte(250);
				bw.WriteByte(251);
				bw.WriteByte(252);
				bw.WriteByte(253);
				// Format version; InternalFromBinary throws NotSupportedException for any other
				// value.
				bw.WriteByte(1);
				bw.WriteBoolean(r.Activation != null);
				if(r.Activation != null) {
					bw.WriteString(r.Activation.LicenseGrants);
					bw.WriteString(r.Activation.ProductId);
					bw.WriteString(r.Activation.ProductVersionMax);
					bw.WriteInt32(r.Activation.ServerClientCountMax);
					bw.WriteBoolean(r.Activation.Trial);
					bw.WriteInt64(r.Activation.ValidFrom);
					bw.WriteInt64(r.Activation.ValidTo);
				}
				bw.WriteBoolean(r.Error != null);
				if(r.Error != null) {
					// Enums are written as their Int32 values, so the binary form depends on the
					// numeric values of the enum members, while the XML form uses member names.
					bw.WriteInt32((int)r.Error.Code);
					bw.WriteInt32(r.Error.Id);
					bw.WriteString(r.Error.Message);
				}
				bw.WriteBoolean(r.OtherInfo != null);
				if(r.OtherInfo != null) {
					bw.WriteInt32((int)r.OtherInfo.Format);
					bw.WriteString(r.OtherInfo.Info);
					bw.WriteString(r.OtherInfo.UrlRedirect);
				}
				bw.WriteBoolean(r.Request != null);
				if(r.Request != null) {
					bw.WriteInt64(r.Request.ActivationDate);
					bw.WriteString(r.Request.ActivationSeal);
					bw.WriteString(r.Request.ActivationUICultureName);
					bw.WriteString(r.Request.ComputerId);
					bw.WriteString(r.Request.Email);
					bw.WriteString(r.Request.FullComputerId);
					bw.WriteString(r.Request.ProductId);
					bw.WriteString(r.Request.ProductLicense);
					bw.WriteString(r.Request.ProductVersion);
					bw.WriteBytes(r.Request.PswHash);
					bw.WriteBoolean(r.Request.TimeZoneDS);
					bw.WriteString(r.Request.TimeZoneName);
					bw.WriteInt64(r.Request.TimeZoneOffset);
				}
			}
		}
		/// <summary>
		/// Returns null when the stream does not start with the four header bytes; the &amp;&amp;
		/// comparisons short-circuit, so reading stops at the first mismatched byte. When the
		/// header is present, the version byte must be 1, and each part is created only when its
		/// presence flag is true, so absent parts stay null. The finally block closes the
		/// BinaryReader, and with it the stream passed in, on every path out of the try block.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static ProductActivationResponse InternalFromBinary(Stream stream) {
			BinaryReader br = new BinaryReader(stream, Encoding.UTF8);
			using(MELMEREN.IO.BinaryDeserializer br2 = new MELMEREN.IO.BinaryDeserializer(br)) {
				try {
					if(br2.ReadByte() == 250
					&& br2.ReadByte() == 251
					&& br2.ReadByte() == 252
					&& br2.ReadByte() == 253) {
						if(br2.ReadByte() == 1) {
							ProductActivationResponse r = new ProductActivationResponse();
							if(br2.ReadBoolean() == true) {
								r.Activation = new ProductActivation();
								r.Activation.LicenseGrants = br2.ReadString();
								r.Activation.ProductId = br2.ReadString();
								r.Activation.ProductVersionMax = br2.ReadString();
								r.Activation.ServerClientCountMax = br2.ReadInt32();
								r.Activation.Trial = br2.ReadBoolean();
								r.Activation.ValidFrom = br2.ReadInt64();
								r.Activation.ValidTo = br2.ReadInt64();
							}
							if(br2.ReadBoolean() == true) {
								r.Error = new ProductActivationError();
								r.Error.Code = (ProductActivationErrorCode)br2.ReadInt32();
								r.Error.Id = br2.ReadInt32();
								r.Error.Message = br2.ReadString();
							}
							if(br2.ReadBoolean() == true) {
								r.OtherInfo = new ProductActivationOtherInfo();
								r.OtherInfo.Format = (ProductActivationOtherInfoFormat)br2.ReadInt32();
								r.OtherInfo.Info = br2.ReadString();
								r.OtherInfo.UrlRedirect = br2.ReadString();
							}
							if(br2.ReadBoolean() == true) {
								r.Request = new ProductActivationRequest();
								r.Request.ActivationDate = br2.ReadInt64();
								r.Request.ActivationSeal = br2.ReadString();
								r.Request.ActivationUICultureName = br2.ReadString();
								r.Request.ComputerId = br2.ReadString();
								r.Request.Email = br2.ReadString();
								r.Request.FullComputerId = br2.ReadString();
								r.Request.ProductId = br2.ReadString();
								r.Request.ProductLicense = br2.ReadString();
								r.Request.ProductVersion = br2.ReadString();
								r.Request.PswHash = br2.ReadBytes();
								r.Request.TimeZoneDS = br2.ReadBoolean();
								r.Request.TimeZoneName = br2.ReadString();
								r.Request.TimeZoneOffset = br2.ReadInt64();
							}
							return r;
						} else
							throw new NotSupportedException();
					} else
						return null;
				} finally {
					br.Close();
				}
			}
		}
		/// <summary>
		/// Parses the document InternalToXml produces. The root must be pas, or ReadStartElement
		/// throws XmlException. Top-level r, a, e and i elements fill the four parts, and any other
		/// element is skipped. Inside a part, children are matched by local name and unknown ones
		/// are skipped. Child names are scoped to their parent: i is ProductId under r, Code under
		/// e and the other-info part at top level. A part or field whose element is missing keeps
		/// its default of null, 0 or false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static ProductActivationResponse InternalFromXml(string xmlData) {
			StringReader reader = new StringReader(xmlData);
			ProductActivationResponse par = new ProductActivationResponse();
			XmlTextReader xmlReader = new XmlTextReader(reader);
			// A null resolver stops the reader from fetching external DTDs or entities named in
			// the input.
			xmlReader.XmlResolver = null;
			// Whitespace between elements is not reported, so the loops see only elements, text
			// and end tags.
			xmlReader.WhitespaceHandling = WhitespaceHandling.None;
			xmlReader.MoveToContent();
			xmlReader.ReadStartElement("pas");
			// Each pass either handles one top-level element and then moves past it, or steps over
			// one other node; the loop ends when the input is exhausted.
			while(!(xmlReader.EOF)) {
				if(xmlReader.NodeType == XmlNodeType.Element) {
					switch(xmlReader.LocalName) {
						case "r":
							par.Request = new ProductActivationRequest();
							// An empty element such as <r/> leaves the part created with default
							// fields; reading into it would move past its end.
							if (!(xmlReader.IsEmptyElement)) {
								if (xmlReader.Read()) {
									// Each matched child is consumed by ReadInnerXml, ReadBinHex
									// or Skip, which leaves the reader on the next node, so the
									// case branches continue without calling Read. Other node
									// types are stepped over by Read, and a failed Read at the end
									// of input ends the loop.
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
													// Parsed with the invariant culture to match
													// ConvertToString's output; malformed text throws
													// FormatException.
													par.Request.ActivationDate = Int64.Parse(xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture);
													break;
												case "tzn":
													par.Request.TimeZoneName = xmlReader.ReadInnerXml();
													break;
												case "tzo":
													par.Request.TimeZoneOffset = Int64.Parse(xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture);
													break;
												case "tzds":
													par.Request.TimeZoneDS = ConvertToBoolean(xmlReader.ReadInnerXml());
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
					// Reads the BinHex content in 1024-byte chunks and grows buf by copying into a
					// new array each time. For a 2500-byte hash the chunks are 1024, 1024 and 452,
					// and the short last chunk stops the loop. For exactly 1024 bytes a second
					// call returns 0 and stops it. An element with no content leaves PswHash null.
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
													xmlReader.Skip();
													break;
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
													par.Activation.ValidFrom = Int64.Parse(xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture);
													break;
												case "t":
													par.Activation.ValidTo = Int64.Parse(xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture);
													break;
												case "cm":
													par.Activation.ServerClientCountMax = Int32.Parse(xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture);
													break;
												case "tl":
													par.Activation.Trial = ConvertToBoolean(xmlReader.ReadInnerXml());
													break;
												case "g":
													par.Activation.LicenseGrants = xmlReader.ReadInnerXml();
													break;
												default:
													xmlReader.Skip();
													break;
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
													// The code is stored by member name, as
													// Error.Code.ToString() writes it; Enum.Parse also
													// accepts numeric text and throws ArgumentException
													// for a name that is no member.
													par.Error.Code = (ProductActivationErrorCode)Enum.Parse(typeof(ProductActivationErrorCode), xmlReader.ReadInnerXml());
													break;
												case "ii":
													par.Error.Id = Int32.Parse(xmlReader.ReadInnerXml(), CultureInfo.InvariantCulture);
													break;
												case "m":
													par.Error.Message = xmlReader.ReadInnerXml();
													break;
												default:
													xmlReader.Skip();
													break;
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
													xmlReader.Skip();
													break;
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
						// Unknown top-level elements are left for the Skip below, which passes
						// over their whole subtree.
						default:
							break;
					}
					// After a part's loop the reader rests on that part's end tag, which Skip
					// steps past; an empty element has no end tag, so a single Read moves on.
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
		/// Writes the pas document in the order request, activation, error, other info, and writes
		/// each part only when it is non-null. String fields are written only when non-null, so an
		/// omitted one reads back as null. Numeric, boolean and enum fields are always written:
		/// numbers and booleans through ConvertToString, enums by member name. The text is taken
		/// from the StringWriter's buffer after both writers are closed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string InternalToXml() {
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
					writer.WriteElementString("d", ProductActivationResponse.ConvertToString(Request.ActivationDate));
					if(Request.TimeZoneName != null)
						writer.WriteElementString("tzn", Request.TimeZoneName);
					writer.WriteElementString("tzo", ProductActivationResponse.ConvertToString(Request.TimeZoneOffset));
					writer.WriteElementString("tzds", ProductActivationResponse.ConvertToString(Request.TimeZoneDS));
					if(Request.ActivationSeal != null)
						writer.WriteElementString("s", Request.ActivationSeal);
					if(Request.ActivationUICultureName != null)
						writer.WriteElementString("c", Request.ActivationUICultureName);
					if(Request.Email != null)
						writer.WriteElementString("m", Request.Email);
					if(Request.PswHash != null) {
						writer.WriteStartElement("w");
						// PswHash goes out as BinHex text, which InternalFromXml reads back with
						// its chunked ReadBinHex loop.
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
					writer.WriteElementString("f", ProductActivationResponse.ConvertToString(this.Activation.ValidFrom));
					writer.WriteElementString("t", ProductActivationResponse.ConvertToString(this.Activation.ValidTo));
					writer.WriteElementString("cm", ProductActivationResponse.ConvertToString(this.Activation.ServerClientCountMax));
					writer.WriteElementString("tl", ProductActivationResponse.ConvertToString(this.Activation.Trial));
					if(this.Activation.LicenseGrants != null)
						writer.WriteElementString("g", this.Activation.LicenseGrants);
				}
				writer.WriteEndElement();
			}
			if(Error != null) {
				writer.WriteStartElement("e");
				{
					// Written by member name so Enum.Parse in InternalFromXml can map it back.
					writer.WriteElementString("i", Error.Code.ToString());
					writer.WriteElementString("ii", ProductActivationResponse.ConvertToString(Error.Id));
					if(Error.Message != null)
						writer.WriteElementString("m", Error.Message);
				}
				writer.WriteEndElement();
			}
			if(OtherInfo != null) {
				writer.WriteStartElement("i");
				{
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
			writer.Close();
			sw.Close();
			return sw.GetStringBuilder().ToString();
		}
	}
}
