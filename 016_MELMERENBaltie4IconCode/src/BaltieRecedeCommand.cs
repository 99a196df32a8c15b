/*
 * Icon command for a character's Recede step with one Extended flag. The flag is copied on Clone,
 * and dynamic help points at the Recede method of the variable name generated for the character.
 */
using System;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieRecedeCommand : CharacterCommand, IExtendableCommand
	{
		/// <summary>
		/// Backs IsExtended and is listed in the XMLAttribute above under the name Extended with a
		/// default of false.
		/// </summary>
		protected BooleanValue isExtended;

		protected BaltieRecedeCommand(XmlLoaderInfo info) : base(info) { }
		
		#region IHelpPoint Member
		public override HelpResolverStrategy[] DynamicHelp
		{
			get 
			{
				// A command without a character returns no help at all rather than an empty array.
				if (this.Character == null) return null;
				return new HelpResolverStrategy[] {
					new HelpResolverStrategyStaticMethod(
					this.Character.GenerateVariableName() + ".Recede")
				};
			}
		}
		#endregion
		
		#region Konstruktoren
		public BaltieRecedeCommand()
		{
			this.isExtended = new BooleanValue(this, false);
		}
		#endregion

		#region Methoden
		public override IconCommand Clone()
		{
			BaltieRecedeCommand clone = (BaltieRecedeCommand)base.Clone();
			// Copies the flag value onto the clone returned by the base Clone.
			clone.isExtended.Value = this.isExtended.Value;
			return clone;
		}
		#endregion

		#region Eigenschaften
		/// <summary>
		/// Enthält die erweiterung oder verminderung.
		/// </summary>
		public BooleanValue IsExtended
		{
			get { return this.isExtended; }
		}
		#endregion
	}
}
