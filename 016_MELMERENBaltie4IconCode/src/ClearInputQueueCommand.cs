/*
 * Icon command that empties the pending input queue, limited to the 2D, 3D and Console template
 * categories. Console maps to the XConsoleUtility helper and the other categories to the panel's
 * InputQueue.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class ClearInputQueueCommand : FunctionalCommand
	{
		protected ClearInputQueueCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public ClearInputQueueCommand()
		{
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				HelpResolverStrategy[] strategyStaticMethod;
				if (this.CurrentTemplateCategory == "Console")
				{
					strategyStaticMethod = new HelpResolverStrategy[1];
					strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XConsoleUtility.ClearInputQueue");
					return strategyStaticMethod;
				}
				strategyStaticMethod = new HelpResolverStrategy[1];
				strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod("this.Panel.InputQueue.ClearInputQueue");
				return strategyStaticMethod;
			}
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			// Returns true only for 2D, 3D and Console; the conditional is equivalent to an OR of
			// the three tests.
			return (template.Category == "2D" || template.Category == "3D" ? true : template.Category == "Console");
		}

		/// <summary>
		/// Zero arguments give empty parentheses; any other count puts the {0,} placeholder inside
		/// them.
		/// </summary>
		public override string GetMethodCall(int argumentCount)
		{
			if (this.CurrentTemplateCategory == "Console")
			{
				if (argumentCount == 0)
				{
					return "MELMEREN.XUtility.XConsoleUtility.ClearInputQueue()";
				}
				return "MELMEREN.XUtility.XConsoleUtility.ClearInputQueue({0,})";
			}
			if (argumentCount == 0)
			{
				return "this.Panel.InputQueue.ClearInputQueue()";
			}
			return "this.Panel.InputQueue.ClearInputQueue({0,})";
		}

		public override PrototypeType PrototypeType
		{
			get { return PrototypeType.StaticProperty; }
		}

		/// <summary>
		/// A null inverse call and a null return type mark the call as having neither.
		/// </summary>
		public override string GetInverseMethodCall(int argumentCount)
		{
			return null;
		}

		public override string GetReturnType(int argumentCount)
		{
			return null;
		}
	}
}
