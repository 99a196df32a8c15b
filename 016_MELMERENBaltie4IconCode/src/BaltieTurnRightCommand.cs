/*
 * A character turn-right icon command that carries one boolean setting, which the XMLAttribute
 * maps to the isExtended field as "Extended" with a default of false. Its dynamic help names a
 * TurnRight static method on the variable name generated for the command's character, and Clone
 * carries the flag's value over to the copy.
 */
using System;
using System.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents parent rotate command -- object and parent rotate commands.
	/// </summary>
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieTurnRightCommand : CharacterCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;



		/// <inheritdoc />
		protected BaltieTurnRightCommand(XmlLoaderInfo info)
			: base(info)
		{
		}


		/// <inheritdoc />
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// Without a character there is no variable name to build the help target from, so
				// no help is given.
				if (this.Character == null)
					return null;

				return new HelpResolverStrategy[] { 
					new HelpResolverStrategyStaticMethod(this.Character.GenerateVariableName() + ".TurnRight") 
				};
			}
		}

		public BaltieTurnRightCommand()
		{
			isExtended = new BooleanValue(this, false);
		}

		/// <inheritdoc />
		public override IconCommand Clone()
		{
			BaltieTurnRightCommand clone = (BaltieTurnRightCommand) base.Clone();

			clone.isExtended.Value = this.isExtended.Value;
			return clone;
		}

		public BooleanValue IsExtended
		{
			get { return isExtended; }
		}
	}
}
