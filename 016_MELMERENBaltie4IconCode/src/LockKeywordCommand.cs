/*
 * Plain icon command for the lock keyword; its only behaviour is being offered in programming
 * templates, and a null template throws.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class LockKeywordCommand : IconCommand
	{
		protected LockKeywordCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public LockKeywordCommand()
		{
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			return template.IsProgrammingCategory;
		}
	}
}
