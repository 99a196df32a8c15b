/*
 * Holds a project item's embedded payload as a byte array (Base64), a string (CData) or an
 * XmlElement (Xml), with the type field recording the kind; a separate xmlElement field can also
 * hold XML. The public constructor seeds an empty value for Base64 and CData. SaveAsFile writes
 * whatever payload is present to a file, and Base64Reader and Base64Writer expose the bytes as
 * memory streams. Through IXmlCustomSerializer2, Save writes a Type attribute followed by the
 * payload, and Load reads that attribute to set both data and type. The MakeEmbedded overloads
 * default to Base64 and route streams and file names to the TextReader overload.
 */
using System;
using System.Xml;
using System.IO;

using MELMEREN;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.Project
{
	public class ProjectItemEmbeddedContent : IXmlCustomSerializer2
	{
		/// <summary>
		/// When set, SaveAsFile exports this element ahead of anything in data.
		/// </summary>
		private XmlElement xmlElement;

		//
		// the data can be in either of these two fields
		//
		private object data;
		/// <summary>
		/// The loading constructor leaves this default in place until Load replaces it.
		/// </summary>
		private ProjectItemEmbeddedContentType type = ProjectItemEmbeddedContentType.CData;

		/// <summary>
		/// Leaves both fields null, so CanSave reports false until Load assigns a payload.
		/// </summary>
		protected ProjectItemEmbeddedContent(XmlLoaderInfo info)
		{
		}

		public ProjectItemEmbeddedContent(ProjectItemEmbeddedContentType type)
		{
			this.type = type;
			// Example: Base64 gives an empty byte array, CData an empty string, Xml throws
			// NotImplementedException, and any other value throws InvalidOperationException.
			switch (this.type)
			{
				case ProjectItemEmbeddedContentType.Base64:
					data = new byte[0];
					break;
				case ProjectItemEmbeddedContentType.CData:
					data = String.Empty;
					break;
				case ProjectItemEmbeddedContentType.Xml:
					throw new NotImplementedException();
				default:
					throw new InvalidOperationException();
			}
		}

		public bool IsEmbeddedContent
		{
			get
			{
				return false;
			}
		}

		public void SaveAsFile(string fileName)
		{
			// Selects the output by the payload's runtime type rather than the type field, trying
			// XML, then bytes, then string; FileMode.Create overwrites an existing file.
			if (xmlElement != null || data is XmlElement)
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Create))
				{
					using (TextWriter writer = new StreamWriter(fs))
					{
						XmlWriter xmlWriter = new XmlTextWriter(writer);
						(xmlElement ?? (XmlElement)data).WriteContentTo(xmlWriter);
						// After one export the XML element field is cleared; an element held in
						// data is still exported on later saves.
						xmlElement = null;
					}
				}
			}
			else if (data is byte[])
			{
				byte[] bytes = (byte[])data;
				using (FileStream fs = new FileStream(fileName, FileMode.Create))
				{
					fs.Write(bytes, 0, bytes.Length);
				}
			}
			else if (data is string)
			{
				string text = (string)data;
				using (FileStream fs = new FileStream(fileName, FileMode.Create))
				{
					using (TextWriter writer = new StreamWriter(fs))
					{
						writer.Write(text);
					}
				}
			}			
			else
			{
				throw new InvalidOperationException();
			}
		}
		
		public Stream Base64Reader
		{
			get
			{
				// Each call returns a new stream over the current byte array and requires the type
				// field to be Base64.
				if (this.type != ProjectItemEmbeddedContentType.Base64)
				{
					throw new InvalidOperationException();
				}
				
				return new MemoryStream((byte[]) data);
			}
		}

		public Stream Base64Writer
		{
			get
			{
				if (this.type != ProjectItemEmbeddedContentType.Base64)
				{
					throw new InvalidOperationException();
				}
				
				// The writer stream copies its bytes back on Flush and when it is closed.
				return new PrivateMemoryStream(this);
			}
		}

		/// <summary>
		/// These three overloads pass Base64 as the type.
		/// </summary>
		public void MakeEmbedded(Stream stream)
		{
			MakeEmbedded(stream, ProjectItemEmbeddedContentType.Base64);
		}

		public void MakeEmbedded(TextReader reader)
		{
			MakeEmbedded(reader, ProjectItemEmbeddedContentType.Base64);
		}

		public void MakeEmbedded(string fileName)
		{
			MakeEmbedded(fileName, ProjectItemEmbeddedContentType.Base64);
		}

		public void MakeEmbedded(Stream stream, ProjectItemEmbeddedContentType type)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			
			// Disposing the StreamReader at the end of the block also closes the caller's stream.
			using (StreamReader reader = new StreamReader(stream))
			{
				MakeEmbedded(reader, type);
			}
		}

		/// <summary>
		/// Writes go to the stream's own buffer, which starts empty, so saved bytes replace the
		/// previous payload rather than extend it.
		/// </summary>
		private class PrivateMemoryStream : MemoryStream
		{
			private readonly ProjectItemEmbeddedContent content;

			public PrivateMemoryStream(ProjectItemEmbeddedContent content)
			{
				this.content = content;
			}

			public override void Flush()
			{
				base.Flush();
				// ToArray copies the whole buffer, so data is a snapshot that later writes change
				// only after the next Flush.
				content.data = this.ToArray();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					Flush();
				}
				base.Dispose(disposing);
			}
		}

		public void MakeEmbedded(TextReader reader, ProjectItemEmbeddedContentType type)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
		}

		public void MakeEmbedded(string fileName, ProjectItemEmbeddedContentType type)
		{
			// An empty name is rejected with the same ArgumentNullException as null; the file's
			// reader is closed after the call.
			if (fileName == null || fileName.Length == 0)
			{
				throw new ArgumentNullException("fileName");
			}
			using (StreamReader reader = new StreamReader(fileName))
			{
				MakeEmbedded(reader, type);
			}
		}

		#region IXmlCustomSerializer2 Members

		bool IXmlCustomSerializer2.CanSave
		{
			get
			{
				return data != null || xmlElement != null;
			}
		}

		void IXmlCustomSerializer2.Save(MELMEREN.SourceCode.UserData.IXmlSaver xmlSaver)
		{
			// Casts data to the kind the type field names, so a mismatched payload throws
			// InvalidCastException; an unlisted type writes nothing.
			switch (this.type)
			{
				default:
					break;
				case ProjectItemEmbeddedContentType.Base64:
					xmlSaver.Writer.WriteAttributeString("Type", "base64");
					xmlSaver.Writer.WriteBase64((byte[])data, 0, ((byte[])data).Length);
					break;
				case ProjectItemEmbeddedContentType.CData:
					xmlSaver.Writer.WriteAttributeString("Type", "cdata");
					xmlSaver.Writer.WriteCData((string)data);
					break;
				case ProjectItemEmbeddedContentType.Xml:
					xmlSaver.Writer.WriteAttributeString("Type", "xml");
					((XmlElement)data).WriteContentTo(xmlSaver.Writer);
					break;
					
			}
		}

		void IXmlCustomSerializer2.Load(IXmlLoader xmlLoader)
		{
			// ToLower makes the match case-insensitive, so "Base64" selects the base64 branch; any
			// unlisted value throws XMLException.
			switch (xmlLoader.Reader.GetAttribute("Type").ToLower())
			{
				case "base64":
					byte[] bytes;
					XmlTextReader textReader = xmlLoader.Reader as System.Xml.XmlTextReader;
					if (textReader != null)
					{
						// Example for 3000 bytes: the first read fills 1024, so the buffer grows
						// to 2048; the second fills 1024 more and it grows to 4096; the third
						// returns 952 at offset 2048, and the buffer is trimmed to 3000.
						bytes = new byte[1024];
						int off = 0;
						int cnt = 1024;
						while (true)
						{
							int rdCnt = textReader.ReadBase64(bytes, off, cnt);
							if (rdCnt == cnt)
							{
								off += cnt;
								cnt = bytes.Length;
								byte[] newBytes = new byte[cnt * 2];
								System.Array.Copy(bytes, newBytes, cnt);
								bytes = newBytes;
							}
							else
							{
								if (off + rdCnt != bytes.Length)
								{
									byte[] newBytes = new byte[off + rdCnt];
									System.Array.Copy(bytes, newBytes, newBytes.Length);
									bytes = newBytes;
								}
								break;
							}
						}
					}
					else
					{
						// Readers other than XmlTextReader decode the element's text in one step.
						bytes = Convert.FromBase64String(xmlLoader.Reader.ReadElementString());
					}
					this.data = bytes;
					type = ProjectItemEmbeddedContentType.Base64;
					return;
				case "cdata":
					this.data = xmlLoader.Reader.ReadElementString();
					type = ProjectItemEmbeddedContentType.CData;
					break;
				case "xml":
					XmlDocument document = new XmlDocument();
					// ReadNode consumes the current element and its children into a new document;
					// MoveToContent then skips to the next content node.
					XmlElement element = (XmlElement)document.ReadNode(xmlLoader.Reader);
					this.data = element;
					xmlLoader.Reader.MoveToContent();
					type = ProjectItemEmbeddedContentType.Xml;
					return;
				default:
					throw new XMLException("Attribute 'Type' on EmbeddedContent is required");
			}
		}

		#endregion
	}
}
