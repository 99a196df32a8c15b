/*
 * Icon command for a character's Go step that keeps one Extended flag. It copies that flag when
 * cloned, and it points dynamic help at the Go method of the variable name generated for its
 * character.
 */
using System;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default=false)]
	public class BaltieGoCommand : CharacterCommand, IExtendableCommand
	{
		/// <summary>
		/// Backs IsExtended. It is named in the XMLAttribute above with the XML name Extended and a
		/// default of false.
		/// </summary>
		protected BooleanValue isExtended;

		protected BaltieGoCommand(XmlLoaderInfo info) : base(info) { }

		#region IHelpPoint Member
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// Without an assigned character there is no variable name to build help from, so
				// no help is offered.
				if (this.Character == null) return null;
				return new HelpResolverStrategy[] {
					new HelpResolverStrategyStaticMethod(
						this.Character.GenerateVariableName()+".Go")
				};
			}
		}
		#endregion

		#region Konstruktoren
		public BaltieGoCommand()
		{
			this.isExtended = new BooleanValue(this, false);
		}
		#endregion

		#region Methoden
		public override IconCommand Clone()
		{
			BaltieGoCommand clone = (BaltieGoCommand)base.Clone();
			// Carries the Extended setting over to the copy by value after the base class has
			// produced it.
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
