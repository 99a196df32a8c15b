using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// For icon (the C# for loop), offered only in templates that report a programming category.
	/// </summary>
	[Serializable]
	public class ForKeywordCommand : IconCommand
	{
		/// <inheritdoc />
		protected ForKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public ForKeywordCommand()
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
