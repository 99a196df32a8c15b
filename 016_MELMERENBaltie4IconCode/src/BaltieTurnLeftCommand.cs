using System;
using MELMEREN.Collections;
using MELMEREN.SourceCode;

using MELMEREN.Tools.Utility.CustomTypeDescriptors;

using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// This class represents a turn left command.
	/// </summary>
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieTurnLeftCommand : CharacterCommand, IExtendableCommand
	{
        /// <summary>
        /// The constructor for deserialization.
        /// </summary>
        /// <param name="info">The XML loader additionals for the DataObject.</param>
        protected BaltieTurnLeftCommand(XmlLoaderInfo info) : base(info) {}

        protected BooleanValue isExtended;

        /// <summary>
        /// Gets the dynamic help.
        /// </summary>
        /// <value>The dynamic help.</value>
        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                // No help is offered until the command is bound to a character.
                if (Character == null) return null;
                return new HelpResolverStrategy[]
                       {
						new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".TurnLeft"),
                       };
            }
        }



        /// <summary>
        /// Initializes a new instance of the <see cref="BaltieTurnLeftCommand"/> class.
        /// </summary>
		public BaltieTurnLeftCommand() {
		    isExtended = new BooleanValue(this, false);
		}

		/// <summary>
		/// Creates a deep copy of this command.
		/// </summary>
		/// <returns>The cloned <see cref="BaltieTurnLeftCommand"/>.</returns>
		public override IconCommand Clone() {
			// The base clone creates isExtended; only its value is copied so the clone keeps its
			// own BooleanValue.
			BaltieTurnLeftCommand turnLeftCommand = (BaltieTurnLeftCommand) base.Clone();
            turnLeftCommand.isExtended.Value = isExtended.Value;
		    return turnLeftCommand;
        }

        public BooleanValue IsExtended
        {
            get { return isExtended; }
        }
	}
}
