/*
 * DL, DT and DD tag commands, each an opening command that names its closing command type plus a
 * closing command with the same TagName. Only DL overrides SupportedAttributes, adding compact
 * beside id and style.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class DDOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with DDClosingTagCommand, which reports the same TagName, DD.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(DDClosingTagCommand);
			}
		}

		protected DDOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public DDOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "DD";
			}
		}
	}

	public class DDClosingTagCommand : AbstractClosingXmlTagCommand {
		protected DDClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public DDClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "DD";
			}
		}
	}

	public class DTOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with DTClosingTagCommand, which reports the same TagName, DT.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(DTClosingTagCommand);
			}
		}

		protected DTOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public DTOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "DT";
			}
		}
	}

	public class DTClosingTagCommand : AbstractClosingXmlTagCommand {
		protected DTClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public DTClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "DT";
			}
		}
	}

	public class DLOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with DLClosingTagCommand, which reports the same TagName, DL.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(DLClosingTagCommand);
			}
		}

		protected DLOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public DLOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "DL";
			}
		}

		/// <summary>
		/// compact passes null as both its second argument and its type, like noshade on HR; the
		/// array is rebuilt on each read, so a caller that changes it affects no other caller.
		/// </summary>
		public override XmlAttributeInfo[] SupportedAttributes {
			get {
				return new XmlAttributeInfo[]{
					new XmlAttributeInfo("compact",null,null),
					new XmlAttributeInfo("id"),
					new XmlAttributeInfo("style")
				};
			}
		}
	}

	public class DLClosingTagCommand : AbstractClosingXmlTagCommand {
		protected DLClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public DLClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "DL";
			}
		}
	}
}
