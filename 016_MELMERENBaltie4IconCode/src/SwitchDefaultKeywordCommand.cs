/*
 * A stateless macro command offered only in templates whose IsProgrammingCategory is true. A null
 * template throws ArgumentNullException, because support cannot be judged without one.
 */
using System;
using System.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;

using MELMEREN.Localization;

using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	public class SwitchDefaultKeywordCommand : MacroCommand {
		protected SwitchDefaultKeywordCommand(XmlLoaderInfo info) : base(info) {
		}
		public SwitchDefaultKeywordCommand() : base() {
		}

		public override bool IsCommandSupported(Template template) {
			if(template==null) throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
		}
	}
}
