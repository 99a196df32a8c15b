/*
 * An icon command tied to a character whose help and tooltip depend on the current template
 * category. In the "2D" category, help points at the character's front-field XY property and the
 * tooltip uses the ".2D" description. Every other category uses the front-cube XYZ property and
 * the ".3D" description.
 */
using System;
using System.Text;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;


namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class BaltieFrontPositionCommand : CharacterCommand
	{
		protected BaltieFrontPositionCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public BaltieFrontPositionCommand()
		{
		}
		#endregion

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// Both branches return null when no character is set, so callers must accept a
				// missing help list.
				if (CurrentTemplateCategory == "2D")
				{
					if (Character == null)
						return null;
					return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticProperty(Character.GenerateVariableName() + ".FrontFieldXY"),
						};
				}
				else
				{
					if (Character == null)
						return null;
					return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticProperty(Character.GenerateVariableName() + ".FrontCubeXYZ"),
						};
				}
			}
		}

		public override string ToolTipDescription
		{
			get
			{
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Description" + (CurrentTemplateCategory == "2D" ? ".2D" : ".3D"), false);
			}
		}
	}
}
