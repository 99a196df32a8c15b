/*
 * Defines the timer macro command, which is available in programming-category templates. Its
 * dynamic help points at the GetTimeF member of XTimerTable.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	public class TimerCommand : MacroCommand {
		protected TimerCommand(XmlLoaderInfo info) : base(info) { }

		#region Constructor
		public TimerCommand() { }
		#endregion Constructor

		#region Properties
		/// <summary>
		/// The null cast types the expression as XTimerTable so that it can name GetTimeF without
		/// an instance. A new single-entry array is built on each read.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp {
			get {
				// Produce help.
				HelpResolverStrategy[] helpResolverStrategyStaticMethods = new HelpResolverStrategy[1];
				helpResolverStrategyStaticMethods[0] = new HelpResolverStrategyStaticMethod("((MELMEREN.XUtility.XTimerTable)null).GetTimeF");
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
