/*
 * A character icon command that gets whatever lies in front of the character, with a persisted
 * "Extended" flag. In the "2D" category, help lists two methods, one on the character and one on
 * the area, and the tooltips use ".Tile" keys. Any other category lists the front cube's sprites
 * and uses ".Model" keys. Clone carries the flag over, so copies keep the extended state.
 */
using System;
using System.Text;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieGetModelInFrontOfCommand : CharacterCommand,
		IExtendableCommand
	{
		protected BooleanValue isExtended;

		protected BaltieGetModelInFrontOfCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public BaltieGetModelInFrontOfCommand()
		{
			// Starts as false, matching the Default of the "Extended" XML attribute declared on
			// the class.
			isExtended = new BooleanValue(this, false);
		}
		#endregion

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (CurrentTemplateCategory == "2D")
				{
					if (Character == null)
						return null;
					return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".GetTileInFrontOfBaltie"),
							new HelpResolverStrategyStaticMethod("this.BaltieArea.GetTileAt"),
						};
				}
				else
				{
					if (Character == null)
						return null;
					return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticProperty(Character.GenerateVariableName() + ".FrontCube.Sprites"),
						};
				}
			}
		}

		protected override string CharacterToolTipName
		{
			get
			{
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip" +
					(CurrentTemplateCategory == "2D" ? ".Tile" : ".Model"), "");
			}
		}

		public override string ToolTipDescription
		{
			get
			{
				return LocalizationManager.GetString(ToolTipBaseKey +
					".ToolTip.Description" + (CurrentTemplateCategory == "2D" ? ".Tile" : ".Model"), false);
			}
		}

		public override IconCommand Clone()
		{
			BaltieGetModelInFrontOfCommand result = (BaltieGetModelInFrontOfCommand) base.Clone();
			// Carries the extended state over to the clone; the base Clone handles the inherited
			// state.
			result.isExtended.Value = isExtended.Value;
			return result;
		}

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}
	}
}
