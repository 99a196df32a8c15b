/*
 * Functional icon command that reads the last key character from the input queue, allowed in 2D,
 * 3D and Console templates. Console uses the XConsoleUtility property and the other categories use
 * the panel's input queue.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class LastKeyCharCommand : FunctionalCommand
	{
		protected LastKeyCharCommand(XmlLoaderInfo info) : base(info)
		{
		}

        public LastKeyCharCommand()
		{
		}

		/// <summary>
		/// Help resolves to a property rather than a method, unlike the other input commands.
		/// </summary>
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				HelpResolverStrategy[] strategyStaticProperty;
				if (this.CurrentTemplateCategory == "Console")
				{
					strategyStaticProperty = new HelpResolverStrategy[1];
					strategyStaticProperty[0] = new HelpResolverStrategyStaticProperty("MELMEREN.XUtility.XConsoleUtility.LastKeyChar");
					return strategyStaticProperty;
				}
				strategyStaticProperty = new HelpResolverStrategy[1];
				strategyStaticProperty[0] = new HelpResolverStrategyStaticProperty("this.Panel.InputQueue.LastKeyChar");
				return strategyStaticProperty;
			}
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			return (template.Category == "2D" || template.Category == "3D" ? true : template.Category == "Console");
		}

		/// <summary>
		/// The argument count is ignored: the result is a property read without parentheses, such
		/// as this.Panel.InputQueue.LastKeyChar outside Console.
		/// </summary>
		public override string GetMethodCall(int argumentCount)
		{
			if (this.CurrentTemplateCategory == "Console")
			{
				return "MELMEREN.XUtility.XConsoleUtility.LastKeyChar";
			}
			return "this.Panel.InputQueue.LastKeyChar";
		}

		/// <summary>
		/// Reported as a static property, which matches the property-style code above.
		/// </summary>
		public override PrototypeType PrototypeType
		{
			get { return PrototypeType.StaticProperty; }
		}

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
