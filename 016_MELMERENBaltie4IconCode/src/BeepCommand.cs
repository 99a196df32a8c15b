/*
 * Beep icon command, offered only in programming templates, that emits code and help for a beep
 * call whose target depends on the template category.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class BeepCommand : FunctionalCommand
	{
		/// <summary>
		/// Returns null here and in GetReturnType, so the call has no inverse form and no declared
		/// return type.
		/// </summary>
		public override string GetInverseMethodCall(int argumentCount)
		{
			return null;
		}
        
		public override string GetReturnType(int argumentCount)
		{
			return null;
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			return template.IsProgrammingCategory;
		}

		protected BeepCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public BeepCommand()
		{
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				HelpResolverStrategy[] strategyStaticMethod;
				// The Console category points at the XApplicationUtility helper; every other
				// category uses the panel's Beep.
				if (this.CurrentTemplateCategory == "Console")
				{
					strategyStaticMethod = new HelpResolverStrategy[1];
					strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XApplicationUtility.Beep");
					return strategyStaticMethod;
				}
				strategyStaticMethod = new HelpResolverStrategy[1];
				strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod("this.Panel.Beep");
				return strategyStaticMethod;
			}
		}

		/// <summary>
		/// With zero arguments the call has empty parentheses; otherwise the {0,} placeholder sits
		/// inside them, in both categories.
		/// </summary>
		public override string GetMethodCall(int argumentCount)
		{
			if (this.CurrentTemplateCategory == "Console")
			{
				if (argumentCount == 0)
				{
					return "MELMEREN.XUtility.XApplicationUtility.Beep()";
				}
				return "MELMEREN.XUtility.XApplicationUtility.Beep({0,})";
			}
			if (argumentCount == 0)
			{
				return "this.Panel.Beep()";
			}
			return "this.Panel.Beep({0,})";
		}

		public override PrototypeType PrototypeType
		{
			get { return PrototypeType.StaticProperty; }
		}
	}
}
