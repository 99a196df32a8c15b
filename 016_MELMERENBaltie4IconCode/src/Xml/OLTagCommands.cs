/*
 * Opening and closing OL tag commands; the opening one names OLClosingTagCommand as its closing
 * type and lists type, start, compact, id and style as supported attributes.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class OLOpeningTagCommand : AbstractOpeningXmlTagCommand {
		public override Type ClosingTagCommandType {
			get {
				return typeof(OLClosingTagCommand);
			}
		}

		protected OLOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public OLOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "OL";
			}
		}

		/// <summary>
		/// start is typed int with "1" as its second argument; compact passes null for both, and
		/// the array is rebuilt on each read.
		/// </summary>
		public override XmlAttributeInfo[] SupportedAttributes {
			get {
				return new XmlAttributeInfo[]{
					new XmlAttributeInfo("type","a"),
					new XmlAttributeInfo("start","1",typeof(int)),
					new XmlAttributeInfo("compact",null,null),
					new XmlAttributeInfo("id"),
					new XmlAttributeInfo("style")
				};
			}
		}
	}

	public class OLClosingTagCommand : AbstractClosingXmlTagCommand {
		protected OLClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public OLClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "OL";
			}
		}
	}
}
