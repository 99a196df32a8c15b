/*
 * Commands that stand for a bundle of other icon commands, described by a #-separated list of
 * command names. The list is split when set. The provider view lazily resolves each name through
 * IconCode.FromName and caches the result until SetTypes runs again. The base command is rejected
 * by every template. Two concrete bundles differ only in their default name lists. Each also holds
 * a character, which CharacterEquals compares by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public abstract class FakeUnionCommand : IconCommand, ICommandsProvider
	{
		protected FakeUnionCommand(XmlLoaderInfo info) : base(info)
		{
		}
		
		public override IconCommand Clone()
		{
			FakeUnionCommand result = (FakeUnionCommand)base.Clone();
			result.types = (string[])this.types.Clone();
			return result;
		}

		protected FakeUnionCommand() : this(string.Empty)
		{
		}

		public FakeUnionCommand(string value)
		{
			SetTypes(value);
		}
		
		public void SetTypes(string value)
		{
			// Null is treated as empty, and splitting it gives one empty entry, which the Commands
			// getter skips.
			if (value == null)
				value = string.Empty;
			// For example, "A#B#_NewLine" becomes three entries. Clearing commands forces the next
			// Commands read to rebuild from the new names.
			this.types = value.Split('#');
			this.commands = null;
		}
		
		public string[] Type
		{
			// Returns a copy, so callers can't change the stored names.
			get { return (string[])this.types.Clone(); }
		}
		
		private string[] types;
		private IconCommand[] commands;
		
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			// Every non-null template is rejected.
			return false;
		}

		#region ICommandsProvider Members

		bool ICommandsProvider.RealCommandItself
		{
			get { return true; }
		}

		IEnumerable ICommandsProvider.Commands
		{
			get
			{
				// The list is built on first read and reused until SetTypes clears it.
				if (this.commands == null)
				{
					FastArray<IconCommand> comms = new FastArray<IconCommand>();
					// Null or empty entries and the _NewLine marker are skipped, so
					// "A##_NewLine#B" yields commands for A and B only.
					for (int i = 0; i < types.Length; i++)
						if (types[i] != null && types[i].Length != 0 &&
							types[i] != "_NewLine")
							comms.Add(IconCode.FromName(types[i]));
					this.commands = comms.ToArray();
				}
				return this.commands;
			}
		}

		#endregion
	}
	
	[Serializable]
	public class MoreBaltie2DCommandsFakeUnionCommand : FakeUnionCommand, ICharacterCommand,
		CharacterCommand.ICharacterController
	{
		public override IconCommand Clone()
		{
			MoreBaltie2DCommandsFakeUnionCommand result =
				(MoreBaltie2DCommandsFakeUnionCommand)base.Clone();
			// The clone shares the same character reference rather than a copy.
			result.character = this.character;
			return result;
		}
		public AbstractCharacter Character
		{
			get
			{
				return this.character;
			}
			set
			{
				// Assigning the same reference again raises no change event.
				if (this.character != value)
				{
					this.character = value;
					OnChanged(new SourceCode.ChangeEventArgs(this));
				}
			}
		}
		
		/// <summary>
		/// Default bundle of eight command names, ending with SetCharacter.
		/// </summary>
		public MoreBaltie2DCommandsFakeUnionCommand() : this("LittleBaltie#BaltieDirection#BaltieSprite#ModelInFrontOf#GetModelInFrontOf#FrontPosition#NearestTileDistance#SetCharacter")
		{}
		
		public MoreBaltie2DCommandsFakeUnionCommand(string value) : base(value)
		{}
		
		private AbstractCharacter character;

		bool CharacterCommand.ICharacterController.CharacterEquals(
			CharacterCommand.ICharacterController controller)
		{
			// Compares the two controllers' characters by reference.
			return (this.Character == controller.Character);
		}
	}
	
	[Serializable]
	public class MoreBaltie3DCommandsFakeUnionCommand : FakeUnionCommand, ICharacterCommand,
		CharacterCommand.ICharacterController
	{
		public override IconCommand Clone()
		{
			MoreBaltie3DCommandsFakeUnionCommand result =
				(MoreBaltie3DCommandsFakeUnionCommand)base.Clone();
			// The clone shares the same character reference rather than a copy.
			result.character = this.character;
			return result;
		}
		public AbstractCharacter Character
		{
			get
			{
				return this.character;
			}
			set
			{
				// Assigning the same reference again raises no change event.
				if (this.character != value)
				{
					this.character = value;
					OnChanged(new SourceCode.ChangeEventArgs(this));
				}
			}
		}
		
		/// <summary>
		/// Same list as the 2D bundle, except that SetColors takes the place of
		/// NearestTileDistance.
		/// </summary>
		public MoreBaltie3DCommandsFakeUnionCommand() : this("LittleBaltie#BaltieDirection#BaltieSprite#ModelInFrontOf#GetModelInFrontOf#FrontPosition#SetColors#SetCharacter")
		{}
		
		public MoreBaltie3DCommandsFakeUnionCommand(string value) : base(value)
		{}
		
		private AbstractCharacter character;

		bool CharacterCommand.ICharacterController.CharacterEquals(
			CharacterCommand.ICharacterController controller)
		{
			return (this.Character == controller.Character);
		}
	}
}
