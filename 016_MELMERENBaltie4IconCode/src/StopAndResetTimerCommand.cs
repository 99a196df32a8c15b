/*
 * Defines the stop-and-reset-timer macro command, which is available in programming-category
 * templates. Its dynamic help points at the StopAndResetTimer member of XTimerTable.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	public class StopAndResetTimerCommand : MacroCommand {
		protected StopAndResetTimerCommand(XmlLoaderInfo info) : base(info) { }

		#region Constructor
		public StopAndResetTimerCommand() { }
		#endregion Constructor

		#region Properties
		/// <summary>
		/// The null cast gives the expression the XTimerTable type so that it can name the
		/// StopAndResetTimer member without an instance. The array is rebuilt on each read.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp {
			get {
				// Produce help.
				HelpResolverStrategy[] helpResolverStrategyStaticMethods = new HelpResolverStrategy[1];
				helpResolverStrategyStaticMethods[0] = new HelpResolverStrategyStaticMethod("((MELMEREN.XUtility.XTimerTable)null).StopAndResetTimer");
				return helpResolverStrategyStaticMethods;
			}
		}
		#endregion Properties
		#region Methods
		/// <summary>
		/// A null template throws; otherwise the template's programming-category flag decides
		/// whether the command is offered.
		/// </summary>
		public override bool IsCommandSupported(Template template) {
			if (template == null)
				throw new ArgumentNullException("template");
			return template.IsProgrammingCategory;
		}
		#endregion
	}
}
