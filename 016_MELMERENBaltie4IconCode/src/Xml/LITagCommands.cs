/*
 * Opening and closing LI tag commands; the opening one names LIClosingTagCommand as its closing
 * type and lists type, value, id and style as supported attributes.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class LIOpeningTagCommand : AbstractOpeningXmlTagCommand {
		public override Type ClosingTagCommandType {
			get {
				return typeof(LIClosingTagCommand);
			}
		}

		protected LIOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public LIOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "LI";
			}
		}

		/// <summary>
		/// value is declared with type int and second argument "5"; type carries "a" and no type;
		/// the array is rebuilt on each read.
		/// </summary>
		public override XmlAttributeInfo[] SupportedAttributes {
			get {
				return new XmlAttributeInfo[]{
					new XmlAttributeInfo("type","a"),
					new XmlAttributeInfo("value","5",typeof(int)),
					new XmlAttributeInfo("id"),
					new XmlAttributeInfo("style")
				};
			}
		}
	}

	public class LIClosingTagCommand : AbstractClosingXmlTagCommand {
		protected LIClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public LIClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "LI";
			}
		}
	}
}
