/*
 * Opening and closing STRONG tag commands; neither declares attributes of its own, and the pair is
 * linked through ClosingTagCommandType and a shared TagName.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class StrongOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with StrongClosingTagCommand, which reports the same TagName, STRONG.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(StrongClosingTagCommand);
			}
		}

		protected StrongOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public StrongOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "STRONG";
			}
		}
	}

	public class StrongClosingTagCommand : AbstractClosingXmlTagCommand {
		protected StrongClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public StrongClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "STRONG";
			}
		}
	}
}
