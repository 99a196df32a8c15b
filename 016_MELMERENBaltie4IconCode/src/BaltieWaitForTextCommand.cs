/*
 * Icon command that waits for a text, optionally from one given character and with an optional
 * timeout string. It adds the timeout to the inherited text and target. It takes part in character
 * remapping and reference listing under the key "WaitFor". Its tooltip is built from one of four
 * localized templates, chosen by whether a target and a timeout are present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.IDE;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[XMLAttributeAttribute("timeout", "Timeout", Default = "")]
    public class BaltieWaitForTextCommand : BaltieTextCommand
	{
		protected StringValue timeout;
        
		protected BaltieWaitForTextCommand(XmlLoaderInfo info) : base(info)
		{
		}

        public BaltieWaitForTextCommand()
		{
            timeout = new StringValue(this, "");
		}

        public override IconCommand Clone()
		{
			BaltieWaitForTextCommand w = (BaltieWaitForTextCommand)base.Clone();
			w.timeout.Value = this.timeout.Value;
			return w;
		}

		/// <summary>
		/// Locks on the instance, as EnumReferences does. When the map has an entry for the current
		/// target under "WaitFor" and that entry differs, an undo entry is queued first (only if
		/// both notify and list are given), so it records the old target before the swap. The base
		/// remap always runs afterwards.
		/// </summary>
		public override void RemapCharacters(CharacterMap remap, CommandManager notify, CommandManager.CommandCollection list)
        {
            lock (this)
            {
                if (remap == null)
                {
                    throw new ArgumentNullException("remap");
                }
                if (remap.Contains(ForCharacter, "WaitFor"))
                {
                    AbstractCharacter remapped = remap[ForCharacter, "WaitFor"];

                    if (ForCharacter != remapped)
                    {
                        if (notify != null && list != null)
                        {
                            list.Add(new ChangeBaltieTextCommand(notify, this, ForCharacter, remapped));
                        }
                        ForCharacter = remapped;
                    }
                }
                base.RemapCharacters(remap, notify, list);
            }
        }
        
        public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
			{
				return false;
			}
			if (settings.MatchIconTypeOnly)
			{
				return true;
			}
			// Adds the timeout texts to the inherited comparison, using the same case rule.
			return string.Compare(this.timeout.Value, ((BaltieWaitForTextCommand)iconCommand).timeout.Value, !settings.MatchCase) == 0;
		}

		public override void EnumReferences(CharacterReferenceTable table, CharacterCollection[] characterCollections)
        {
            lock (this)
            {
                // A null collection array means no filter, and the target is listed regardless.
                // Otherwise the target is listed only when its Characters collection is one of
                // those given.
                if (characterCollections == null || (this.ForCharacter != null && ((IList)characterCollections).Contains(this.ForCharacter.Characters)))
                {
                    table.Add(ForCharacter, "WaitFor");
                }
                base.EnumReferences(table, characterCollections);
            }
        }

			public StringValue Timeout
			{
				get { return timeout; }
			}

        protected override string CharacterToolTipName
        {
            get
            {
                if (DesignMode || IsExtended.Value)
                {
                    return base.CharacterToolTipName;
                }
                // Non-null text is quoted with a trailing space, so hi becomes "hi" followed by a
                // space; null shows as <null>.
                string quotedText = text.Value;
                if (quotedText != null)
                {
                    quotedText = "\"" + quotedText + "\" ";
                }
                else
                {
                    quotedText = "<null>";
                }
                // A non-empty timeout selects the .Timeout variant of the key. Without a target
                // the ToAny template is used, which takes the text and the timeout but no name.
                string timeoutSuffix = timeout.Value.Length != 0 ? ".Timeout" : string.Empty;
                if (ForCharacter == null)
                {
                    return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Template.ToAny" + timeoutSuffix, new object[] { MakeToolTipSafeString(quotedText), MakeToolTipSafeString(timeout.Value) });
                }
                return LocalizationManager.GetString(ToolTipBaseKey + ".ToolTip.Template" + timeoutSuffix, new object[] { MakeToolTipSafeString(ForCharacter.ReadableNameValueFrom), MakeToolTipSafeString(quotedText), MakeToolTipSafeString(timeout.Value) });
            }
        }

        public override HelpResolverStrategy[] DynamicHelp
        {
            get
            {
                if (Character == null)
                {
                    return null;
                }
                HelpResolverStrategy[] strategyStaticMethod = new HelpResolverStrategy[1];
                strategyStaticMethod[0] = new HelpResolverStrategyStaticMethod(Character.GenerateVariableName() + ".WaitForText");
                return strategyStaticMethod;
            }
        }
    }
}
