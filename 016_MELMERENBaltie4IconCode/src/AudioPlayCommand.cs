using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Starts playing a sound file.
	/// </summary>
	[Serializable]
	public class AudioPlayCommand : MacroCommand
	{
		protected AudioPlayCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioPlayCommand()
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
