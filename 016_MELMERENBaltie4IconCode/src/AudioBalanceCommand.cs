using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The balance between the left and right channel of the sound.
	/// </summary>
	[Serializable]
	public class AudioBalanceCommand : MacroCommand
	{
		protected AudioBalanceCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioBalanceCommand()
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
