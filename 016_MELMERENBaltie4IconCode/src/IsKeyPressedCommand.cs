/*
 * Macro icon that tests whether a key is held down; it only declares where its help comes from and
 * that it needs a programming template.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class IsKeyPressedCommand : MacroCommand
	{
		protected IsKeyPressedCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public IsKeyPressedCommand()
		{
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				HelpResolverStrategy[] strategyStaticMethod;
				// Console templates take help from XKeyboardUtility.IsKeyPressed; every other
				// category uses the panel's IsKeyPressed.
				if (this.CurrentTemplateCategory == "Console")
				{
					strategyStaticMethod = new HelpResolverStrategy[1];
					strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XKeyboardUtility.IsKeyPressed");
					return strategyStaticMethod;
				}
				strategyStaticMethod = new HelpResolverStrategy[1];
				strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod("this.Panel.IsKeyPressed");
				return strategyStaticMethod;
			}
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			return template.IsProgrammingCategory;
		}
	}
}
