/*
 * Empty XML tags, BR and HR, built on a shared base whose commands have no closing tag and whose
 * direction follows IsExtended. Each tag supplies its name and a newly built list of supported
 * attributes.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;
	using System.Drawing;

	using MELMEREN.SourceCode.UserData;

	public abstract class AbstractEmptyXmlTagCommand : AbstractOpeningXmlTagCommand {
		protected AbstractEmptyXmlTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public AbstractEmptyXmlTagCommand() : base() {
		}

		public override Type ClosingTagCommandType {
			get {
				return null;
			}
		}
		/// <summary>
		/// An extended tag becomes a start-only icon; otherwise one icon serves as both start and
		/// end.
		/// </summary>
		public override IconDirection TagDirection {
			get {
				if (IsExtended.Value) {
					return IconDirection.Start;
				} else {
					return IconDirection.StartEnd;
				}
			}
		}
	}

	public class BrTagCommand : AbstractEmptyXmlTagCommand {
		protected BrTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public BrTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "BR";
			}
		}

		/// <summary>
		/// A new array is built on each read, so a caller that changes it affects no other caller;
		/// clear carries "all" as its second argument.
		/// </summary>
		public override XmlAttributeInfo[] SupportedAttributes {
			get {
				return new XmlAttributeInfo[]{
					new XmlAttributeInfo("clear","all"),
					new XmlAttributeInfo("id"),
					new XmlAttributeInfo("style")
				};
			}
		}
	}

	public class HrTagCommand : AbstractEmptyXmlTagCommand {
		protected HrTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public HrTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "HR";
			}
		}

		/// <summary>
		/// Some entries carry a second argument and a type, such as size with "3" and int; noshade
		/// passes null for both.
		/// </summary>
		public override XmlAttributeInfo[] SupportedAttributes {
			get {
				return new XmlAttributeInfo[]{
					new XmlAttributeInfo("align","center"),
					new XmlAttributeInfo("color","black",typeof(Color)),
					new XmlAttributeInfo("noshade",null,null),
					new XmlAttributeInfo("width","100%"),
					new XmlAttributeInfo("size","3",typeof(int)),
					new XmlAttributeInfo("id"),
					new XmlAttributeInfo("style")
				};
			}
		}
	}
}
