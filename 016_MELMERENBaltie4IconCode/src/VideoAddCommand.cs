using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Adds a video to the animation panel.
	/// </summary>
	[Serializable]
	public class VideoAddCommand : MacroCommand
	{
		protected VideoAddCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoAddCommand()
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
