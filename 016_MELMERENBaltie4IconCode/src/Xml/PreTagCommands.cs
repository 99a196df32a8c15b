/*
 * Opening and closing PRE tag commands; neither declares attributes of its own, and the pair is
 * linked through ClosingTagCommandType and a shared TagName.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class PreOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with PreClosingTagCommand, which reports the same TagName, PRE.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(PreClosingTagCommand);
			}
		}

		protected PreOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public PreOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "PRE";
			}
		}
	}

	public class PreClosingTagCommand : AbstractClosingXmlTagCommand {
		protected PreClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public PreClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "PRE";
			}
		}
	}
}
