/*
 * Abstract base for whitespace icon commands: they report that they cannot be underlined, and they
 * are supported in every template, even a null one, because the template is never examined.
 */
namespace MELMEREN.Baltie4.IconCode {
    using System;

    using MELMEREN.SourceCode.UserData;

	/// <summary>
	/// Common base class for whitespace commands.
	/// </summary>
	[Serializable]
	public abstract class WhitespaceCommand : IconCommand, ICustomUnderlineable {
		protected WhitespaceCommand() : base() {
		}

		protected WhitespaceCommand(XmlLoaderInfo info) : base(info) {
		}

		public bool IsUnderlineable {
			get {
				return false;
			}
		}

		public override bool IsCommandSupported(Template template) {
			return true;
		}
	}
}
