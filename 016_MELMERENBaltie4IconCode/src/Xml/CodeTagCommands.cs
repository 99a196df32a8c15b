/*
 * Opening and closing CODE tag commands; the opening one names CodeClosingTagCommand as its
 * closing type, and both report CODE as TagName.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class CodeOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Names the command type that closes this tag.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(CodeClosingTagCommand);
			}
		}

		protected CodeOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public CodeOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "CODE";
			}
		}
	}

	public class CodeClosingTagCommand : AbstractClosingXmlTagCommand {
		protected CodeClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public CodeClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "CODE";
			}
		}
	}
}
