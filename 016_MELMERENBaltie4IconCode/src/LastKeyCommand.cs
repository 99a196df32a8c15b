/*
 * Icon command that reads the last pressed key as a static property. In the Console template
 * category both the help entry and the generated expression point at XConsoleUtility.LastKey; in
 * any other category they point at the panel's input queue.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class LastKeyCommand : FunctionalCommand
	{
		protected LastKeyCommand(SourceCode.UserData.XmlLoaderInfo info)
			: base(info)
		{}
		
		public LastKeyCommand()
		{}
		
		public override HelpResolverStrategy []DynamicHelp
		{
			get
			{
				if (CurrentTemplateCategory == "Console")
					return new HelpResolverStrategy []
					{
						new HelpResolverStrategyStaticProperty("MELMEREN.XUtility.XConsoleUtility.LastKey")
					};
				else
					return new HelpResolverStrategy []
					{
						new HelpResolverStrategyStaticProperty("this.Panel.InputQueue.LastKey")
					};
			}
		}
		
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			// Only the 2D, 3D and Console categories are supported; any other category returns
			// false, and a null template throws.
			return template.Category == "2D" || template.Category == "3D" || template.Category == "Console";
		}

		/// <summary>
		/// The argument count is ignored, because a property is read without arguments.
		/// </summary>
		public override string GetMethodCall(int argumentCount)
		{
			if (CurrentTemplateCategory == "Console")
				return "MELMEREN.XUtility.XConsoleUtility.LastKey";
			else
				return "this.Panel.InputQueue.LastKey";
		}
		
		public override PrototypeType PrototypeType
		{
			get
			{ 
				return PrototypeType.StaticProperty; 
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
