/*
 * Inline tag commands for BIG, SMALL, SUB, SUP and EM. Each tag is a pair: an opening command
 * derived from AbstractOpeningXmlTagCommand that names its closing command type, and a closing
 * command derived from AbstractClosingXmlTagCommand with the same TagName. None overrides
 * SupportedAttributes, so any attribute list comes from the bases.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	public class BigOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with BigClosingTagCommand; both report BIG.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(BigClosingTagCommand);
			}
		}

		/// <summary>
		/// The loader constructor passes info straight to the base, as every constructor taking
		/// XmlLoaderInfo in this file does.
		/// </summary>
		protected BigOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public BigOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "BIG";
			}
		}
	}

	public class BigClosingTagCommand : AbstractClosingXmlTagCommand {
		protected BigClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public BigClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "BIG";
			}
		}
	}

	public class SmallOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with SmallClosingTagCommand; both report SMALL.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(SmallClosingTagCommand);
			}
		}

		protected SmallOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public SmallOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "SMALL";
			}
		}
	}

	public class SmallClosingTagCommand : AbstractClosingXmlTagCommand {
		protected SmallClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public SmallClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "SMALL";
			}
		}
	}

	public class SubOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with SubClosingTagCommand; both report SUB.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(SubClosingTagCommand);
			}
		}

		protected SubOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public SubOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "SUB";
			}
		}
	}

	public class SubClosingTagCommand : AbstractClosingXmlTagCommand {
		protected SubClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public SubClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "SUB";
			}
		}
	}

	public class SupOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with SupClosingTagCommand; both report SUP.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(SupClosingTagCommand);
			}
		}

		protected SupOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public SupOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "SUP";
			}
		}
	}

	public class SupClosingTagCommand : AbstractClosingXmlTagCommand {
		protected SupClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public SupClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "SUP";
			}
		}
	}

	public class EmOpeningTagCommand : AbstractOpeningXmlTagCommand {
		/// <summary>
		/// Paired with EmClosingTagCommand; both report EM.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(EmClosingTagCommand);
			}
		}

		protected EmOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public EmOpeningTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "EM";
			}
		}
	}

	/// <summary>
	/// Like the other closing commands here, it supplies only its TagName.
	/// </summary>
	public class EmClosingTagCommand : AbstractClosingXmlTagCommand {
		protected EmClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public EmClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "EM";
			}
		}
	}
}
