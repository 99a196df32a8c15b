/*
 * Keyword icon command offered only in templates of the programming category; a null template
 * throws ArgumentNullException instead of returning false.
 */
namespace MELMEREN.Baltie4.IconCode {
    using System;

    using MELMEREN.SourceCode.UserData;

	/// <summary>
	/// Keyword
	/// </summary>
	[Serializable]
	public class TryKeywordCommand : IconCommand {
		protected TryKeywordCommand(XmlLoaderInfo info) : base(info) {
		}

		public TryKeywordCommand() : base() {
		}

		public override bool IsCommandSupported(Template template) {
			if (template == null) {
				throw new ArgumentNullException("template");
			}
			return template.IsProgrammingCategory;
		}
	}
}
