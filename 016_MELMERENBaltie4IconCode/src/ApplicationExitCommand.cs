/*
 * A macro icon command that is offered only in programming template categories. Its dynamic help
 * points to the Windows Forms Application.Exit static method, except when the current template
 * category is "Console", where no help is returned.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class ApplicationExitCommand : MacroCommand
	{
		/// <inheritdoc />
		protected ApplicationExitCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public ApplicationExitCommand()
		{
		}

		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
		}

		/// <inheritdoc />
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (this.CurrentTemplateCategory == "Console")
					return null;

				return new HelpResolverStrategy[] { 
					new HelpResolverStrategyStaticMethod("System.Windows.Forms.Application.Exit") 
				};
			}
		}
	}
}
