using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The length of the video.
	/// </summary>
	[Serializable]
	public class VideoDurationCommand : MacroCommand
	{
		protected VideoDurationCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoDurationCommand()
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
