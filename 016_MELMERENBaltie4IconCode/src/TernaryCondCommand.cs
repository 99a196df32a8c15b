/*
 * Conditional icon command with no state of its own, offered only in templates flagged as
 * programming categories. Outside design mode its tooltip switches to a localized editable
 * variant.
 */
using System;


namespace MELMEREN.Baltie4.IconCode
{
	using MELMEREN.Localization;
	using MELMEREN.SourceCode.UserData;
	using MELMEREN.SourceCode;

	[Serializable]
	public class TernaryCondCommand : MacroCommand
	{


		protected TernaryCondCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public TernaryCondCommand()
		{
		}

		public override string ToolTip
		{
			get
			{
				if (DesignMode)
					return base.ToolTip;
				else
					return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable");
			}
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
		}
   	}
}
