/*
 * Macro command offered only by templates of the 2D category; a null template throws
 * ArgumentNullException. Its dynamic help points at three transparency-related members.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class TransparencyCommand : MacroCommand
	{
		protected TransparencyCommand(XmlLoaderInfo info) : base(info)
		{
		}
		
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			return (template.Category == "2D");
		}

		public TransparencyCommand()
		{ }

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// A new array of help strategies is built on each read.
				return new HelpResolverStrategy[] {
					new HelpResolverStrategyStaticProperty("this.BaltieArea.TransparentMode"),
					new HelpResolverStrategyStaticMethod("this.BaltieArea.SetTransparencySettings"),
					new HelpResolverStrategyStaticMethod("MELMEREN.Baltie2D.TransparencySettings")};
			}
		}
	}
}
