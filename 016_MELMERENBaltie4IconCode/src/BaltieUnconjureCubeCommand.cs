/*
 * Unconjure command for a character whose tooltip and tooltip description depend on the current
 * template category. Category "2D" selects ".Tile" keys, any other non-null category selects
 * ".Model" keys, and a null category selects the plain keys. It also holds an Extended flag that
 * is copied on Clone, and it points dynamic help to the Unconjure method of the character's
 * variable name.
 */
using System;
using System.Text;
using System.Windows.Forms;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieUnconjureCubeCommand : CharacterCommand,IExtendableCommand
	{
		protected BooleanValue isExtended;

		protected BaltieUnconjureCubeCommand(XmlLoaderInfo info) : base(info) { }

		#region IToolTipCommand Member
		protected override string CharacterToolTipName
		{
			get
			{
				string cat = CurrentTemplateCategory;
				if (cat == null) { return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip"); }
				// Example: with ToolTipBaseKey K and category "3D" the key becomes
				// K.ToolTip.Model, while with "2D" it is K.ToolTip.Tile.
				string kind = (cat == "2D") ? ".Tile" : ".Model";
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip" + kind);
			}
		}
		public override string ToolTipDescription
		{
			get
			{
				string cat = CurrentTemplateCategory;
				// Same key scheme as CharacterToolTipName, with .ToolTip.Description as the stem
				// for the null, Tile and Model cases.
				if (cat == null) { return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Description", false); }
				string kind = (cat == "2D") ? ".Tile" : ".Model";
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Description" + kind, false);
			}
		}
		#endregion
		#region IHelpPoint Member
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// Both branches build the same help entry, so the result does not depend on the
				// category. A missing character yields null in either case.
				if (this.CurrentTemplateCategory == "2D")
				{
					if (this.Character == null) return null;
					return new HelpResolverStrategy[] {
						new HelpResolverStrategyStaticMethod(
							this.Character.GenerateVariableName()+".Unconjure")
					};
				}
				if (this.Character == null) return null;
				return new HelpResolverStrategy[] {
						new HelpResolverStrategyStaticMethod(
							this.Character.GenerateVariableName()+".Unconjure")
				};
			}
		}
		#endregion

		#region Konstruktoren
		public BaltieUnconjureCubeCommand()
		{
			this.isExtended = new BooleanValue(this, false);
		}
		#endregion
		public override IconCommand Clone()
		{
			BaltieUnconjureCubeCommand clone = (BaltieUnconjureCubeCommand)base.Clone();
			// Only the Extended value is copied here; everything else comes from the base Clone.
			clone.isExtended.Value = this.isExtended.Value;
			return clone;
		}

		/// <summary>
		/// Enthält die erweiterung oder verminderung.
		/// </summary>
		public BooleanValue IsExtended
		{
			get { return this.isExtended; }
		}

	}

}
