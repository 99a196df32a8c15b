/*
 * Defines an icon command offered only to templates whose Category is exactly 2D, Console, Windows
 * or 3D; a null template throws.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class FinallyKeywordCommand : IconCommand
	{
		protected FinallyKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public FinallyKeywordCommand()
		{
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			// String == is ordinal and case-sensitive, so "2d" or "console" is not supported.
			return template.Category == "2D"
				|| template.Category == "Console"
				|| template.Category == "Windows"
				|| template.Category == "3D";
		}
	}
}
