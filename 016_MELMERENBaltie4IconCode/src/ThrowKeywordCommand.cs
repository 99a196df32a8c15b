using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Throw icon, offered only in templates that report a programming category; followed by a
	/// literal it throws an exception with that text.
	/// </summary>
	[Serializable]
	public class ThrowKeywordCommand : MacroCommand
	{
		/// <inheritdoc />
		protected ThrowKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public ThrowKeywordCommand()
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
