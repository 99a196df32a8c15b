using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Starts playing a video file.
	/// </summary>
	[Serializable]
	public class VideoPlayCommand : MacroCommand
	{
		protected VideoPlayCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoPlayCommand()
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
