using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Number icon of the programming templates; the tokenizer gives it the TKNNUMBER symbol.
	/// </summary>
	[Serializable]
	public class NumberCommand : MacroCommand
	{
		protected NumberCommand(XmlLoaderInfo info) : base(info)
		{
		}

		public NumberCommand()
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
