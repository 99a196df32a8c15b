using System;
using System.Globalization;
using MELMEREN.Localization;
using MELMEREN.SourceCode;

using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Provides an abstract base class for commands that require a parameterized combination of model name and character.
    /// </summary>
	[Serializable]
    [XMLAttribute("isExtended", "Extended", Default = false)]
	[XMLAttribute("modelName", "Model")]
	public abstract class BaltieModelCommand : CharacterCommand, IExtendableCommand
	{
        /// <summary>
		/// The constructor for deserialization.
		/// </summary>
		/// <param name="info">The XML loader additionals for the DataObject.</param>
        protected BaltieModelCommand(XmlLoaderInfo info) : base(info) {}

	    protected StringValue modelName;

        protected BooleanValue isExtended;

		#region Properties
		/// <summary>
		/// Gets the tool tip name of the model.
		/// </summary>
		/// <value>The tool tip name.</value>
		protected override string CharacterToolTipName {
			get {
				// 2D templates describe the model as a tile, others as a model.
				string toolTipId = CurrentTemplateCategory == "2D" ? ".Tile" : ".Model";
				string safeModelName = MakeToolTipSafeString(modelName.Value);
                // Extended commands and design mode show the generic text; otherwise the quoted
                // model name is passed as the argument.
                return IsExtended.Value || DesignMode ? LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip" + toolTipId, "") : LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable" + toolTipId, "'" + safeModelName + "'");
           }
		}
		#endregion
		#region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="BaltieModelCommand"/> class.
        /// </summary>
        public BaltieModelCommand() : this("") {}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaltieModelCommand"/> class.
		/// </summary>
		/// <param name="modelName">The name of the model.</param>
		public BaltieModelCommand(string modelName) {

            this.modelName = new StringValue(this, modelName);
            isExtended = new BooleanValue(this, false);
        }

        /// <summary>
        /// Gets the model name.
        /// </summary>
        /// <value>An <see cref="IStringValue"/>.</value>
        public StringValue ModelName {
            get {
                return modelName;
            }
        }

		/// <summary>
		/// Gets the code representation of the model name.
		/// </summary>
		/// <value>The string representation.</value>
		public virtual string GenerateModelName {
            get {
                // In 2D class methods the model name is emitted unchanged; elsewhere it is
                // formatted as a string literal.
                if (IconCode != null && IconCode.Parent is IconMethod) {
                    IconMethod method = IconCode.Parent as IconMethod;
                    if (method.Parent is IconCodeClass && ((IconCodeClass)method.Parent).TemplateCategory == "2D") {
                        return ModelName.Value;
                    }
                }
                return FormatSafeString(ModelName.Value);
            }
		}

        /// <summary>
        /// Returns whether this icon matches the icon given in <paramref name="iconCommand"/>.
        /// </summary>
        /// <param name="iconCommand">The <see cref="IconCommand"/> to match against.</param>
        /// <param name="settings">The  <see cref="IconCommandMatchSettings"/> used in matching.</param>
        /// <returns>True, if this <see cref="IconCommand"/> matches <paramref name="iconCommand"/>, false otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="iconCommand"/> is null.</exception>
        public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings) {
			if(!base.Matchs(iconCommand, settings)) return false;
			if(settings.MatchIconTypeOnly) return true;
            else return string.Compare(modelName.Value, ((BaltieModelCommand) iconCommand).modelName.Value, !settings.MatchCase) == 0;
		}
		#endregion
		#region IsCommandSupported Method

        /// <summary>
        /// Determines if the command is supported in a template.
        /// A command is supported if the category is valid and the model name match the character's model name.
        /// </summary>
        /// <param name="template">A <see cref="Template"/> instance.</param>
        /// <returns>True, if the <paramref name="template"/> category is valid and the model name matches, false, otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="template"/> is null.</exception>
        public override bool IsCommandSupported(Template template) {
			if (template == null) throw new ArgumentNullException("template");		
			// An empty model name is allowed in any template that supports characters.
			if(modelName.Value == null || modelName.Value.Length == 0)  {
				return template.ProjectTemplate != null && template.ProjectTemplate.SupportsCharacters;
			} else {
				int dummy;
				// A purely numeric model name is taken as a 2D tile, anything else as a 3D model.
				if(!int.TryParse(modelName.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out dummy))  {
					return template.Category == "3D" && template.ProjectTemplate != null && template.ProjectTemplate.SupportsCharacters;
				} else {
					return template.Category == "2D" && template.ProjectTemplate != null && template.ProjectTemplate.SupportsCharacters;
				}
			}
		}
		#endregion
        #region Clone Methods
        /// <summary>
		/// Creates a deep copy of this command.
		/// </summary>
		/// <returns>The cloned <see cref="BaltieModelCommand"/>.</returns>
		public override IconCommand Clone() {
			// Both value objects come from the base clone; only their contents are copied.
			BaltieModelCommand modelCommand = (BaltieModelCommand) base.Clone();
			modelCommand.modelName.Value = modelName.Value;
            modelCommand.isExtended.Value = isExtended.Value;
            return modelCommand;
		}
        #endregion

        public BooleanValue IsExtended
        {
            get { return isExtended; }
        }
    }
}
