/*
 * Icon command that reads input. In the Console template category both the help entry and the
 * generated call use XConsoleUtility.ReadInput; in any other category they use ReadInput on the
 * panel's input queue.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class ReadInputCommand : FunctionalCommand
	{
		protected ReadInputCommand(SourceCode.UserData.XmlLoaderInfo info)
			: base(info)
		{}
		
		public ReadInputCommand()
		{}
		
		public override HelpResolverStrategy []DynamicHelp
		{
			get
			{
				if (CurrentTemplateCategory == "Console")
					return new HelpResolverStrategy []
					{
						new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XConsoleUtility.ReadInput")
					};
				else
					return new HelpResolverStrategy []
					{
						new HelpResolverStrategyStaticMethod("this.Panel.InputQueue.ReadInput")
					};
			}
		}
		
		/// <summary>
		/// Only the 2D, 3D and Console categories are supported; a null template throws
		/// ArgumentNullException.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return template.Category == "2D" || template.Category == "3D" || template.Category == "Console";
		}

		/// <summary>
		/// An argument count of zero gives an empty call. Any other count gives the form containing
		/// {0,} in place of the arguments.
		/// </summary>
		public override string GetMethodCall(int argumentCount)
		{
			if (CurrentTemplateCategory == "Console")
			{
				if (argumentCount == 0)
					return "MELMEREN.XUtility.XConsoleUtility.ReadInput()";
				else
					return "MELMEREN.XUtility.XConsoleUtility.ReadInput({0,})";
			}
			else
			{
				if (argumentCount == 0)
					return "this.Panel.InputQueue.ReadInput()";
				else
					return "this.Panel.InputQueue.ReadInput({0,})";
			}
		}
				
		/// <summary>
		/// Neither an inverse call nor a return type is given; both methods return null.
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
