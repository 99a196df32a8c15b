/*
 * Defines the catch keyword icon command, which is available in any programming-category template
 * and has no other behaviour of its own.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	public class CatchKeywordCommand : IconCommand {
		protected CatchKeywordCommand(XmlLoaderInfo info) : base(info) { }

		#region Constructor

		public CatchKeywordCommand() { }

		#endregion Constructor

		#region Methods
		/// <summary>
		/// A null template throws; otherwise the template's programming-category flag decides.
		/// </summary>
		public override bool IsCommandSupported(Template template) {
			if (template == null)
				throw new ArgumentNullException("template");
			return template.IsProgrammingCategory;
		}
		#endregion
	}
}
