using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Stops the sound being played.
	/// </summary>
	[Serializable]
	public class AudioStopCommand : MacroCommand
	{
		protected AudioStopCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioStopCommand()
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
