using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The balance between the left and right channel of the video's sound.
	/// </summary>
	[Serializable]
	public class VideoBalanceCommand : MacroCommand
	{
		protected VideoBalanceCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoBalanceCommand()
		{
		}

		/// <summary>
		/// Offered only in templates that report a programming category.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			return template.IsProgrammingCategory;
		}
	}
}
