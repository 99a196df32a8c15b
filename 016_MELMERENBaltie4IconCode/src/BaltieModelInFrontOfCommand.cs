/*
 * A model-test command for the character that can be built from a model name handed to the base
 * class. Its help points at a tile test in the "2D" category, and at two model tests (in front of
 * the character, and inside a cube) in every other category.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;


namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class BaltieModelInFrontOfCommand : BaltieModelCommand
	{
		protected BaltieModelInFrontOfCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public BaltieModelInFrontOfCommand()
		{
		}

		public BaltieModelInFrontOfCommand(string modelName)
			: base(modelName)
		{
		}
		#endregion

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (CurrentTemplateCategory == "2D")
				{
					// Null when no character is set, in either branch.
					if (Character == null)
						return null;
					return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".IsTileInFrontOfBaltie"),
						};
				}
				else
				{
					if (Character == null)
						return null;
					return new HelpResolverStrategy[] 
						{ 
							new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".IsModelInFrontOfBaltie"),
							new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".IsModelInCube"),
						};
				}
			}
		}
	}
}
