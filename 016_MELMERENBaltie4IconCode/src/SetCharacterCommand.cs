using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Command that allows users to switch Baltie's model name.
	/// </summary>
	[Serializable]
	public class SetCharacterCommand : BaltieModelCommand
	{
        /// <summary>
        /// The constructor for deserialization.
        /// </summary>
        /// <param name="info">The XML loader additionals for the DataObject.</param>
        protected SetCharacterCommand(XmlLoaderInfo info) : base(info) {}

        /// <summary>
        /// Gets the command's tool tip name.
        /// </summary>
        /// <value>A string.</value>
        public override string ToolTipName
        {
            get
            {
                // Without a character the tool tip is empty.
                if (Character != null)
                {
                    return Character.ReadableNameValue;
                }
                return "";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetCharacterCommand"/> class.
        /// </summary>
		public SetCharacterCommand() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SetCharacterCommand"/> class.
		/// </summary>
		/// <param name="modelName">The name of the model.</param>
		public SetCharacterCommand(string modelName) : base (modelName) {
		}

		/// <summary>
		/// Gets the dynamic help.
		/// </summary>
		/// <value>The dynamic help.</value>
		public override HelpResolverStrategy[] DynamicHelp {
			get {
				if (Character == null) return null;
				return new HelpResolverStrategy[] {
						new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".SetCharacter"),
				};
			}
        }
	}
}
