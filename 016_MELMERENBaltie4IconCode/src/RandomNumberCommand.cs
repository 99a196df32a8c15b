/*
 * Defines the random-number macro command, which is available in programming-category templates.
 * Its dynamic help names the Random member reached through XMath.RandomGenerator.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;

namespace MELMEREN.Baltie4.IconCode {
	[Serializable]
	public class RandomNumberCommand : MacroCommand {
		protected RandomNumberCommand(XmlLoaderInfo info) : base(info) { }

		#region Constructor
		public RandomNumberCommand() { }
		#endregion Constructor
		#region Properties
		/// <summary>
		/// Builds a new single-entry help array on each read, addressing the member by its fully
		/// qualified static path rather than through a typed null.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp {
			get {
				// Produce help.
				HelpResolverStrategy[] helpResolverStrategyStaticMethods = new HelpResolverStrategy[1];
				helpResolverStrategyStaticMethods[0] = new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XMath.RandomGenerator.Random");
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
