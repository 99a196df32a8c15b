/*
 * A while-keyword icon command available only in the "2D", "Console", "Windows" and "3D" template
 * categories. Any other category, such as "HTML", is unsupported, and a null template throws.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class WhileKeywordCommand : IconCommand
	{
		protected WhileKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public WhileKeywordCommand()
		{
		}
		#endregion

		#region IIconCommand Members
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			Boolean check = false;
			switch (template.Category)
			{
				case "2D": check = true; break;
				case "Console": check = true; break;
				case "Windows": check = true; break;
				case "3D": check = true; break;
			}
			return check;
		}
		#endregion
	}
}
