/*
 * Character command whose tooltip picks a ".Tile" key in the "2D" template category and a ".Model"
 * key otherwise.
 */
using System;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class BaltieUnconjureLastModelCommand : CharacterCommand
	{
		protected BaltieUnconjureLastModelCommand(XmlLoaderInfo info) : base(info) { }

		#region IToolTipCommand Member
		protected override string CharacterToolTipName
		{
			get
			{
				// A null category also falls to ".Model" here, because null does not equal "2D".
				string kind = (this.CurrentTemplateCategory == "2D") ? ".Tile" : ".Model";
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip" + kind);
			}
		}
		#endregion
		
		#region Konstruktoren
		public BaltieUnconjureLastModelCommand()
		{
		}
		#endregion

	}
}
