/*
 * A keyword command with no state of its own, supported in the 2D, Console, Windows and 3D
 * template categories; a null template throws.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class DoKeywordCommand : IconCommand
	{
		protected DoKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}


		public DoKeywordCommand()
		{
		}


		public override bool IsCommandSupported(Template template)
		{ 
			if (template == null)
				throw new ArgumentNullException("template");

			return template.Category == "2D" || template.Category == "Console" || template.Category == "Windows" || template.Category == "3D";
		}
	}
}
