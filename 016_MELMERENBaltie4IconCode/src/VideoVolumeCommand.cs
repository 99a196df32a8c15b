using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The volume of the video's sound.
	/// </summary>
	[Serializable]
	public class VideoVolumeCommand : MacroCommand
	{
		protected VideoVolumeCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoVolumeCommand()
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
