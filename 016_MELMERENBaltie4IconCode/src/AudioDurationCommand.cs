using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The length of the sound.
	/// </summary>
	[Serializable]
	public class AudioDurationCommand : MacroCommand
	{
		protected AudioDurationCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioDurationCommand()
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
