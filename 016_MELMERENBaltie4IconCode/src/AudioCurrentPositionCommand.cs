using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The position reached in the sound being played.
	/// </summary>
	[Serializable]
	public class AudioCurrentPositionCommand : MacroCommand
	{
		protected AudioCurrentPositionCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioCurrentPositionCommand()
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
