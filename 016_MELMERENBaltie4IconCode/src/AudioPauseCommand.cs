using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Pauses the sound being played.
	/// </summary>
	[Serializable]
	public class AudioPauseCommand : MacroCommand
	{
		protected AudioPauseCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioPauseCommand()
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
