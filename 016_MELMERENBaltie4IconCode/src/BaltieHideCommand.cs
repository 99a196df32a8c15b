/*
 * Hides the character chosen through the CharacterCommand base, and carries an "extended" flag in
 * a BooleanValue. Its help entry is built from the character's generated variable name plus
 * ".Hide", and it is null while no character is set. Clone copies the flag onto the clone that the
 * base produced.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	using MELMEREN.SourceCode.UserData;

	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieHideCommand : CharacterCommand, IExtendableCommand
	{
		#region Valueholder

		protected BooleanValue isExtended;

		#endregion // Valueholder

		protected BaltieHideCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public BaltieHideCommand()
			: base()
		{
			isExtended = new BooleanValue(this, false);
		}

		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (this.Character == null)
					return null;

				return new HelpResolverStrategy[] { new HelpResolverStrategyStaticMethod
					(Character.GenerateVariableName() + ".Hide") };
			}
		}

		public override IconCommand Clone()
		{
			BaltieHideCommand clone = (BaltieHideCommand)base.Clone();

			clone.isExtended.Value = this.isExtended.Value;

			return clone;
		}

		#region IExtendableCommand Member

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}

		#endregion
	}
}
