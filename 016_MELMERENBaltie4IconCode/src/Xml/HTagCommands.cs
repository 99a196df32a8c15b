/*
 * Heading tag commands, H1 to H6. Each opening command derives from an abstract base that supplies
 * the shared attributes align, id and style, and adds only its TagName and the type of its closing
 * command. Each closing command derives straight from AbstractClosingXmlTagCommand and supplies
 * only the matching TagName. A new level needs both an opening and a closing class whose TagName
 * strings agree.
 */
namespace MELMEREN.Baltie4.IconCode.Xml {
	using System;
	using System.Xml;

	using MELMEREN.SourceCode.UserData;

	/// <summary>
	/// Shared base for the heading opening tags; TagName and ClosingTagCommandType are left to each
	/// level.
	/// </summary>
	public abstract class HOpeningTagCommand : AbstractOpeningXmlTagCommand {
		protected HOpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		/// <summary>
		/// A new array is built on each read; align carries center as its second argument.
		/// </summary>
		public override XmlAttributeInfo[] SupportedAttributes {
			get {
				return new XmlAttributeInfo[]{
					new XmlAttributeInfo("align","center"),
					new XmlAttributeInfo("id"),
					new XmlAttributeInfo("style")
				};
			}
		}

		/// <summary>
		/// Calls the parameterless base constructor implicitly; the level constructors below call
		/// this one the same way.
		/// </summary>
		public HOpeningTagCommand() {
		}
	}

	/// <summary>
	/// The loader constructor passes info through HOpeningTagCommand to the opening-tag base.
	/// </summary>
	public class H1OpeningTagCommand : HOpeningTagCommand {
		protected H1OpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		/// <summary>
		/// Paired with H1ClosingTagCommand; both report H1.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(H1ClosingTagCommand);
			}
		}

		public H1OpeningTagCommand() {
		}

		public override string TagName {
			get {
				return "H1";
			}
		}
	}

	public class H1ClosingTagCommand : AbstractClosingXmlTagCommand {
		protected H1ClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H1ClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "H1";
			}
		}
	}

	public class H2OpeningTagCommand : HOpeningTagCommand {
		protected H2OpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		/// <summary>
		/// Paired with H2ClosingTagCommand; both report H2.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(H2ClosingTagCommand);
			}
		}

		public H2OpeningTagCommand() {
		}

		public override string TagName {
			get {
				return "H2";
			}
		}
	}

	public class H2ClosingTagCommand : AbstractClosingXmlTagCommand {
		protected H2ClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H2ClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "H2";
			}
		}
	}

	public class H3OpeningTagCommand : HOpeningTagCommand {
		/// <summary>
		/// Paired with H3ClosingTagCommand; both report H3.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(H3ClosingTagCommand);
			}
		}

		protected H3OpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H3OpeningTagCommand() {
		}

		public override string TagName {
			get {
				return "H3";
			}
		}
	}

	public class H3ClosingTagCommand : AbstractClosingXmlTagCommand {
		protected H3ClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H3ClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "H3";
			}
		}
	}

	public class H4OpeningTagCommand : HOpeningTagCommand {
		/// <summary>
		/// Paired with H4ClosingTagCommand; both report H4.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(H4ClosingTagCommand);
			}
		}

		protected H4OpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H4OpeningTagCommand() {
		}

		public override string TagName {
			get {
				return "H4";
			}
		}
	}

	public class H4ClosingTagCommand : AbstractClosingXmlTagCommand {
		protected H4ClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H4ClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "H4";
			}
		}
	}

	public class H5OpeningTagCommand : HOpeningTagCommand {
		/// <summary>
		/// Paired with H5ClosingTagCommand; both report H5.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(H5ClosingTagCommand);
			}
		}

		protected H5OpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H5OpeningTagCommand() {
		}

		public override string TagName {
			get {
				return "H5";
			}
		}
	}

	public class H5ClosingTagCommand : AbstractClosingXmlTagCommand {
		protected H5ClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H5ClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "H5";
			}
		}
	}

	public class H6OpeningTagCommand : HOpeningTagCommand {
		/// <summary>
		/// Paired with H6ClosingTagCommand; both report H6.
		/// </summary>
		public override Type ClosingTagCommandType {
			get {
				return typeof(H6ClosingTagCommand);
			}
		}

		protected H6OpeningTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H6OpeningTagCommand() {
		}

		public override string TagName {
			get {
				return "H6";
			}
		}
	}

	public class H6ClosingTagCommand : AbstractClosingXmlTagCommand {
		protected H6ClosingTagCommand(XmlLoaderInfo info) : base(info) {
		}

		public H6ClosingTagCommand(): base() {
		}

		public override string TagName {
			get {
				return "H6";
			}
		}
	}
}
