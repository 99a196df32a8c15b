using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Return icon, offered only in templates that report a programming category.
	/// </summary>
	[Serializable]
	public class ReturnKeywordCommand : MacroCommand
	{
		/// <inheritdoc />
		protected ReturnKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public ReturnKeywordCommand()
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
