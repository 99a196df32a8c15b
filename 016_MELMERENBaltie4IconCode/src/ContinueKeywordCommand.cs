/*
 * A macro command for the continue keyword, offered only in programming templates. A null template
 * throws ArgumentNullException instead of being treated as unsupported.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class ContinueKeywordCommand : MacroCommand
	{

		protected ContinueKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public ContinueKeywordCommand()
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

			return template.IsProgrammingCategory;
		}
		#endregion
	}
}
