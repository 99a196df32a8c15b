/*
 * An icon command offered only in templates of the programming category; the protected constructor
 * hands loader info through to the IconCommand base.
 */
using System;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class InOutKeywordCommand : IconCommand
	{
		protected InOutKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public InOutKeywordCommand()
		{

		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			return template.IsProgrammingCategory;
		}
	}
}
