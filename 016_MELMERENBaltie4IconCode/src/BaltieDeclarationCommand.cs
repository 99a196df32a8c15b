/*
 * A character command whose character can never be changed; IconMethodHeaderUpdater reads it as a
 * parameter declaration.
 */
using System;
using System.Text;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode {
    [Serializable]
    public class BaltieDeclarationCommand : CharacterCommand {
        protected BaltieDeclarationCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info) {
        }

        /// <summary>
        /// Outside design mode and with a character set, uses the ".ToolTip.Editable" resource
        /// under ToolTipBaseKey, formatted with the character's readable name; otherwise uses the
        /// base tooltip.
        /// </summary>
        public override string ToolTip {
            get {
                if (!DesignMode && Character != null) {
                    return MELMEREN.Localization.LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Editable", Character.ReadableNameValue);
                }
                return base.ToolTip;
            }
        }

        public override bool CanChangeCharacter {
            get {
                return false;
            }
        }

        #region Constructors

        public BaltieDeclarationCommand() {
        }

        #endregion
    }
}
