using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The table of the videos of the program.
	/// </summary>
	[Serializable]
	public class VideoTableCommand : MacroCommand
	{
		protected VideoTableCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public VideoTableCommand()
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
