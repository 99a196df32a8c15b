using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The table of the sounds of the program.
	/// </summary>
	[Serializable]
	public class AudioTableCommand : MacroCommand
	{
		protected AudioTableCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public AudioTableCommand()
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
