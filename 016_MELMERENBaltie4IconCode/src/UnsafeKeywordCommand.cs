/*
 * A stateless command derived directly from IconCommand, not MacroCommand. It is supported only by
 * templates reporting IsProgrammingCategory, and a null template throws ArgumentNullException.
 */
using System;
using System.Windows.Forms;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;

using MELMEREN.Localization;

using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	public class UnsafeKeywordCommand : IconCommand {
		protected UnsafeKeywordCommand(XmlLoaderInfo info) : base(info) {
		}
		public UnsafeKeywordCommand() : base() {
		}

		public override bool IsCommandSupported(Template template) {
			if(template==null) throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
		}
	}
}
