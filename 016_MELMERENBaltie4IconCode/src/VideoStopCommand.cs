using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Stops the video being played.
	/// </summary>
	[Serializable]
	public class VideoStopCommand : MacroCommand
	{
		protected VideoStopCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoStopCommand()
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
