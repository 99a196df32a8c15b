/*
 * A character command for the nearest tile distance, available only in "2D" templates, with a
 * persisted "Extended" flag that Clone copies into the new command.
 */
using System;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;


namespace MELMEREN.Baltie4.IconCode
{	
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieNearestTileDistanceCommand : CharacterCommand,
		IExtendableCommand
	{
		protected BooleanValue isExtended;

		public override bool IsCommandSupported(Template template)
		{
			// A null template throws rather than counting as unsupported.
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			// Only "2D" returns true; any other category, including "3D", is unsupported.
			switch (template.Category)
			{
				case "2D": return true;
			}
			return false;
		}

		protected BaltieNearestTileDistanceCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Constructors
		public BaltieNearestTileDistanceCommand()
		{
			isExtended = new BooleanValue(this, false);
		}
		#endregion

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				switch (CurrentTemplateCategory)
				{
					case "2D": 
						if (Character == null)
							return null;
						return new HelpResolverStrategy[] 
							{ 
								new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".NearestTileDistance"),
							};
				}
				// Reached for every category other than "2D", so help is null there, just as it is
				// when no character is set.
				return null;
			}
		}

		public override IconCommand Clone()
		{
			BaltieNearestTileDistanceCommand result = (BaltieNearestTileDistanceCommand) base.Clone();
			result.isExtended.Value = isExtended.Value;
			return result;
		}

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}
	}
}
