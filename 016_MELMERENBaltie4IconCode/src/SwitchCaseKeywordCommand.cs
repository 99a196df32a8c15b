/*
 * Keyword icon command built on MacroCommand and offered only in templates of the programming
 * category; a null template throws ArgumentNullException.
 */
namespace MELMEREN.Baltie4.IconCode {
    using System;

    using MELMEREN.SourceCode.UserData;

	/// <summary>
	/// Keyword
	/// </summary>
	[Serializable]
	public class SwitchCaseKeywordCommand : MacroCommand {
		protected SwitchCaseKeywordCommand(XmlLoaderInfo info) : base(info) {
		}

		public SwitchCaseKeywordCommand() : base() {
		}

		public override bool IsCommandSupported(Template template) {
			if (template == null) {
				throw new ArgumentNullException("template");
			}
			return template.IsProgrammingCategory;
		}
	}
}
