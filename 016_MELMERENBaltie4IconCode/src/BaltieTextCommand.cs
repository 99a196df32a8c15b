/*
 * Abstract base for icon commands that carry a text and may name a second character as their
 * target. The target lives in a CharacterControllerImpl. The XML-loading constructor sets it up so
 * that the loaded forCharacter and oldversion_idForCharacter are copied in when LoadFromCommand
 * fires, and ShouldWriteObjectId pushes the controller's current target back into those two
 * fields. Clone, Matchs and ContainsReference all consult the controller, and the nested
 * ChangeBaltieTextCommand makes a target change undoable.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.IDE;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[XMLAttributeAttribute("text", "Text", Default = "")]
    [XMLAttributeAttribute("isExtended", "Extended", Default = false)]
	[XMLAttributeAttribute("oldversion_idForCharacter", "ForCharacter", Default = 0)]
	[XMLAttributeAttribute("forCharacter", "ForCharacterInst", IsReferenceOnly = true, SaveReferenceId = true)]
    public abstract class BaltieTextCommand : CharacterCommand, IExtendableCommand
	{
		protected StringValue text;

		/// <summary>
		/// Numeric reference kept beside forCharacter: ShouldWriteObjectId sets it to the target's
		/// Index, or to -1 when there is no target.
		/// </summary>
		protected int oldversion_idForCharacter;

		protected AbstractCharacter forCharacter;

		private CharacterControllerImpl controller;
        
		protected BooleanValue isExtended;

        /// <summary>
        /// Sets loadRequired and subscribes to LoadFromCommand, so the loaded fields reach the
        /// controller through the handler below.
        /// </summary>
        protected BaltieTextCommand(XmlLoaderInfo info) : base(info)
		{
            controller = new CharacterControllerImpl(this);
            controller.loadRequired = true;
            controller.LoadFromCommand += controller_LoadFromCommand;
        }

        void controller_LoadFromCommand(object sender, EventArgs e)
        {
            controller.character = forCharacter;
            controller.oldversion_idCharacter = oldversion_idForCharacter;
            // The controller is flagged with oldversion_used when the inherited character field is
            // set and the stored id is 0.
            if (character != null && oldversion_idForCharacter == 0)
            {
                controller.oldversion_used = true;
            }
        }

		public CharacterCommand.ICharacterController ForCharacterController
		{
			get { return controller; }
		}

		public StringValue Text
		{
			get { return text; }
		}

		public AbstractCharacter ForCharacter
		{
			get { return controller.Character; }
            set { controller.Character = value; }
		}

		/// <summary>
		/// Returns true when the given character is this command's target; otherwise returns
		/// whatever the base check finds.
		/// </summary>
		public override bool ContainsReference(AbstractCharacter character)
		{
			if (character == controller.Character)
			{
				return true;
			}
			return base.ContainsReference(character);
		}

        public override IconCommand Clone()
		{
			BaltieTextCommand t = (BaltieTextCommand)base.Clone();
			// MergeFrom brings the target over from this command's controller before the text and
			// flag values are copied.
			t.controller.MergeFrom(controller);
			t.text.Value = this.text.Value;
			t.isExtended.Value = this.isExtended.Value;
			return t;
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
			// The texts must agree, with case handled by MatchCase, and the two targets must also
			// agree according to CharacterEquals.
			return string.Compare(this.text.Value, ((BaltieTextCommand)iconCommand).text.Value, !settings.MatchCase) == 0 && ForCharacterController.CharacterEquals(((BaltieTextCommand)iconCommand).ForCharacterController);
		}
        
        /// <summary>
        /// Unlike the XML constructor, this one leaves loadRequired unset and attaches no load
        /// handler; the text starts empty and the flag starts false.
        /// </summary>
        public BaltieTextCommand()
		{
            controller = new CharacterControllerImpl(this);
            text = new StringValue(this, string.Empty);
            isExtended = new BooleanValue(this, false);
        }
        
        /// <summary>
        /// Before the base decision, refreshes forCharacter and oldversion_idForCharacter from the
        /// controller on every call, so both reflect the current target: its Index, or -1 when
        /// there is no target.
        /// </summary>
        public override bool ShouldWriteObjectId(object obj)
        {
            forCharacter = controller.character;
            if (forCharacter != null)
            {
                oldversion_idForCharacter = controller.character.Index;
            }
            else
            {
                oldversion_idForCharacter = -1;
            }
            return base.ShouldWriteObjectId(obj);
        }

        /// <summary>
        /// Linking notifications go to the base first and then to the controller, both here and in
        /// OnLinkingCharacter below.
        /// </summary>
        protected override void OnLinkedCharacter(IconCode iconCode)
        {
            base.OnLinkedCharacter(iconCode);
            controller.OnLinkedCharacter(iconCode);
        }

        protected override void OnLinkingCharacter(IconCode iconCode)
        {
            base.OnLinkingCharacter(iconCode);
            controller.OnLinkingCharacter(iconCode);
        }

        public BooleanValue IsExtended
        {
            get { return isExtended; }
        }

        /// <summary>
        /// Undo/redo entry for a target change: Perform sets newCharacter, Reverse restores
        /// oldCharacter, and disposing drops all three references.
        /// </summary>
        public class ChangeBaltieTextCommand : CommandManager.Command
        {
            private BaltieTextCommand command;
            private AbstractCharacter oldCharacter;
            private AbstractCharacter newCharacter;

            public ChangeBaltieTextCommand(CommandManager manager, BaltieTextCommand command, AbstractCharacter oldCharacter, AbstractCharacter newCharacter) : base(manager)
            {
                this.command = command;
                this.oldCharacter = oldCharacter;
                this.newCharacter = newCharacter;
            }

            public override string Name
            {
                get { return string.Empty; }
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    command = null;
                    newCharacter = null;
                    oldCharacter = null;
                }
            }

            protected internal override void Reverse()
            {
                command.ForCharacter = oldCharacter;
            }

            protected internal override void Perform()
            {
                command.ForCharacter = newCharacter;
            }
        }
    }
}
