/*
 * An icon command with no settings of its own, offered only when the template is in a programming
 * category; a null template throws ArgumentNullException.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class UncheckedKeywordCommand : IconCommand
	{
		/// <inheritdoc />
		protected UncheckedKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public UncheckedKeywordCommand()
		{
		}

		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
		}
	}
}
