using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The volume of the sound.
	/// </summary>
	[Serializable]
	public class AudioVolumeCommand : MacroCommand
	{
		protected AudioVolumeCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioVolumeCommand()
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
