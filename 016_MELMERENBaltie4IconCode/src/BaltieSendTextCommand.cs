/*
 * Adds a target character to a text command. The tooltip shows the text and either the recipient
 * or a send-to-all form. Remapping and reference enumeration track that target under the role name
 * "SendTo" and then hand over to the base class for its own references. Dynamic help points at
 * SendText on the sending character's generated variable name.
 */
using System;


using MELMEREN.IDE;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.ReflectedData;

using MELMEREN.Localization;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode {
	public class BaltieSendTextCommand : BaltieTextCommand {

		public BaltieSendTextCommand() : base() {
		}

		protected BaltieSendTextCommand(XmlLoaderInfo info) : base(info) {
		}

		protected override string CharacterToolTipName { get {
			// In design mode or when extended, the base tooltip is used unchanged.
			if(DesignMode || IsExtended.Value) return base.CharacterToolTipName;
			string val = text.Value;
			// Non-null text is quoted and given a trailing space, so hi becomes "hi" followed by a
			// space, while null text is shown as <null>.
			if(val!=null) val = "\"" + MakeToolTipSafeString(val) + "\" ";
				else      val = "<null>"; 
			// A null ForCharacter takes the ToAll template with only the text; otherwise the
			// recipient's readable name is passed first.
			if(ForCharacter==null)
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Template.ToAll", val);
				else
				return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Template", MakeToolTipSafeString(ForCharacter.ReadableNameValueTo), val);
		} }
		public override void RemapCharacters(CharacterMap remap, CommandManager notify, CommandManager.CommandCollection list) {
			lock(this) {
				if(remap == null)
					throw new ArgumentNullException("remap");
				// Only a mapping registered for this character under "SendTo" applies, and a
				// mapping to the same instance changes nothing.
				if(remap.Contains(ForCharacter, "SendTo")) {
					AbstractCharacter newChar = remap[ForCharacter, "SendTo"];
					if( !ReferenceEquals(ForCharacter, newChar) ) {
						// A change command is recorded only when both a manager and a list are
						// supplied; ForCharacter is reassigned either way.
						if(notify!=null && list!=null) list.Add(new ChangeBaltieTextCommand(notify, this, ForCharacter, newChar));
						ForCharacter = newChar;
					}
				}
				base.RemapCharacters(remap, notify, list);
			}
		}
		public override void EnumReferences(CharacterReferenceTable table, CharacterCollection[] characterCollections) {
			lock(this) {
				// A null collection array counts the reference unconditionally; otherwise it is
				// added only when the target's Characters collection is one of those given.
				if((characterCollections==null) || (ForCharacter!=null && Array.IndexOf(characterCollections, ForCharacter.Characters) >= 0))
					table.Add(ForCharacter, "SendTo");
				base.EnumReferences(table, characterCollections);
			}
		}

		public override HelpResolverStrategy[] DynamicHelp { get {
			if(Character==null) return null;
			return new HelpResolverStrategy[] {
						new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".SendText")
				   };
		} }
	}
}
