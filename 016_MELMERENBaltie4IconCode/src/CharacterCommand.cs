/*
 * Gives icon commands a target character, held by a nested controller that resolves it lazily from
 * a character collection. The controller finds that collection by walking the command's owner
 * chain to the enclosing class or to the nearest enclosing method. It keeps the character's index
 * so the reference can be rebuilt after loading, linking or a collection change, and it counts
 * occurrences on the character while the command is linked. Loading hands XML-read fields to the
 * controller on first access, and saving copies them back. Remapping swaps the character and can
 * record an undoable change.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace MELMEREN.Baltie4.IconCode
{
	using MELMEREN.SourceCode.UserData;
	using MELMEREN.SourceCode;
	using MELMEREN.Parser;
	using MELMEREN.IDE;
	
	[Serializable]
	[XMLAttribute("oldversion_idCharacter", "Character", Default = 0)]
	[XMLAttribute("character", "CharacterInst", IsReferenceOnly = true, SaveReferenceId = true)]
	public abstract class CharacterCommand : MacroCommand, IXmlSaverObjectId, ICharacterCommand
	{
		public virtual bool CanChangeCharacter { get { return true; } }

		#region ICharacterCommand Member

		public CharacterCommand.ICharacterController CharacterController
		{
			get { return controller; }
		}

		#endregion
		/// <summary>
		/// Only 2D and 3D templates qualify, and only when their project template exists and
		/// reports character support; every other case returns false.
		/// </summary>
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			if (template.Category == "2D" ||
				template.Category == "3D")
			{
				if (template.ProjectTemplate != null)
					return template.ProjectTemplate.SupportsCharacters;
			}

			return false;
		}



		/// <summary>
		/// Owns all character state, and Character and CharacterController both go through it, so
		/// both constructors create it before anything else.
		/// </summary>
		private CharacterCommand.CharacterControllerImpl controller;

		/// <summary>
		/// Round-trip field only: the loader fills it, controller_LoadFromCommand hands it to the
		/// controller, and ShouldWriteObjectId refreshes it before saving.
		/// </summary>
		protected int oldversion_idCharacter;


		public AbstractCharacter Character
		{
			get { return controller.Character; }
			set { controller.Character = value; }
		}


		/// <summary>
		/// Plays the same round-trip role for the character instance; the live value is read
		/// through Character.
		/// </summary>
		protected AbstractCharacter character;

		public override bool Matchs( IconCommand iconCommand, IconCommandMatchSettings settings )
		{			
			if (!base.Matchs(iconCommand, settings))
				return false;

			if (settings.MatchIconTypeOnly)
				return true;

			// Beyond the base checks, a full match needs the same character as judged by
			// CharacterEquals, so an unresolved character can still match by index and scope.
			return ((CharacterCommand)iconCommand).CharacterController.CharacterEquals(this.CharacterController);
		}

		#region IconCode loading and linking

		protected override void OnLinkingIconCode(IconCode iconCode)
		{
			// The character is released before the base handles linking and reacquired in
			// OnLinkedIconCode only after the base finishes, so the occurrence count follows the
			// command from one icon code to the next.
			OnLinkingCharacter(iconCode);
			base.OnLinkingIconCode(iconCode);
		}

		protected virtual void OnLinkingCharacter(IconCode iconCode)
		{
			controller.OnLinkingCharacter(iconCode);
		}

		protected override void OnLinkedIconCode(IconCode iconCode)
		{
			base.OnLinkedIconCode (iconCode);
			OnLinkedCharacter(iconCode);
		}

		protected virtual void OnLinkedCharacter(IconCode iconCode)
		{
			controller.OnLinkedCharacter(iconCode);
		}

		/// <summary>
		/// Raised by the controller the first time it is used after an XML load, and copies the
		/// loaded fields across so it can resolve the character from them.
		/// </summary>
		private void controller_LoadFromCommand(object sender, EventArgs e)
		{
			controller.character = this.character;
			controller.oldversion_idCharacter = this.oldversion_idCharacter;
		}

		#endregion IconCode loading and linking

		#region EnumRefs, Remap and ContainsRef

		public virtual void EnumReferences(CharacterReferenceTable table, CharacterCollection[] characterCollections)
		{
			lock(this)
			{
				// A null collection filter means every reference is reported, a missing character
				// as null. A filter is matched only by a set character.
				if(characterCollections == null || (this.Character != null && ((IList)characterCollections).Contains(this.Character.Characters)))
					table.Add(this.Character, null);
			}
		}

		/// <summary>
		/// Remaps without recording any undo steps.
		/// </summary>
		public void RemapCharacters(CharacterMap remap)
		{
			if(remap == null)
				throw new ArgumentNullException("remap");

			RemapCharacters(remap, null, null);
		}

		public virtual void RemapCharacters(CharacterMap remap, CommandManager notify, CommandManager.CommandCollection list)
		{
			lock(this)
			{
				if(remap == null)
					throw new ArgumentNullException("remap");

				// The current character may be null, so a map entry for null can give a character
				// to a command that had none; a null target leaves the command unchanged.
				if(remap.Contains(this.Character, null))
				{
					AbstractCharacter newCharacter =
						remap[this.Character, null];

					if(newCharacter == null)
						return;

					if(this.Character != newCharacter)
					{
						// The undoable step is recorded only when both a manager and a list are
						// supplied; the assignment below happens either way.
						if(notify != null && list != null)
						{
							list.Add(new ChangeCharacterCommand(notify,
								this, this.Character, newCharacter));
						}

						this.Character = newCharacter;
					}
				}
			}
		}

		public virtual bool ContainsReference(AbstractCharacter character)
		{
			return this.Character == character;
		}
		#endregion EnumRefs, Remap and ContainsRef

		public override IconCommand Clone()
		{
			CharacterCommand command = (CharacterCommand)base.Clone();
			// MergeFrom copies the source's character, scope, loaded index and cached collection
			// as plain fields and bypasses the Character setter, so no change event or occurrence
			// update happens here.
			command.controller.MergeFrom(this.controller);
			return command;
		}


		public CharacterCommand()
		{
			controller = new CharacterControllerImpl(this);
		}

		public override string ToolTipName
		{
			get
			{
				// Prefixes the character's readable name when the character asks for it, e.g.
				// "Baltie: tooltip". With no character, or with the flag off, only
				// CharacterToolTipName is shown.
				if (Character != null && Character.ShowCharacterNameInToolTip)
					return Character.ReadableNameValue + ": " + CharacterToolTipName;

				return CharacterToolTipName;
			}
		}

		/// <summary>
		/// Override point for the text after the optional character prefix; it defaults to the base
		/// tooltip name.
		/// </summary>
		protected virtual string CharacterToolTipName
		{
			get { return base.ToolTipName; }
		}

		public override bool ShouldWriteObjectId(object obj)
		{
			// Before saving, the round-trip fields are refreshed from the controller's raw
			// character field rather than the Character property, so no lookup runs. A missing
			// character or a negative Index is written as 0.
			character = controller.character;
			if (character != null)
				oldversion_idCharacter = controller.character.Index;
			else
				oldversion_idCharacter = 0;

			if (oldversion_idCharacter < 0)
				oldversion_idCharacter = 0;

			return base.ShouldWriteObjectId(obj);
		}

		protected CharacterCommand(XmlLoaderInfo info)
			: base(info)
		{
			controller = new CharacterControllerImpl(this);
			// Loaded fields reach the controller only through this event. Because loadRequired is
			// set, the event fires on the first controller access, after the loader has filled the
			// fields.
			controller.LoadFromCommand += new EventHandler(controller_LoadFromCommand);
			controller.loadRequired = true;
		}

		/// <summary>
		/// Undoable step that swaps a command's character. Perform applies the new character and
		/// Reverse restores the old one, both through the Character setter, so change events and
		/// occurrence counts follow; its Name is empty.
		/// </summary>
		public class ChangeCharacterCommand : MELMEREN.IDE.CommandManager.Command
		{
			public ChangeCharacterCommand(CommandManager manager, CharacterCommand command,
				AbstractCharacter oldCharacter, AbstractCharacter newCharacter)
				: base (manager)
			{
				this.command = command;
				this.oldCharacter = oldCharacter;
				this.newCharacter = newCharacter;
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose (disposing);
				if (disposing)
				{
					// Clears the references so a disposed undo entry no longer holds the command
					// or its characters.
					command = null;
					newCharacter = null;
					oldCharacter = null;
				}
			}

			public override string Name
			{
				get { return string.Empty; }
			}

			protected internal override void Reverse()
			{
				command.Character = oldCharacter;
			}

			protected internal override void Perform()
			{
				command.Character = newCharacter;
			}

			private CharacterCommand command;
			private AbstractCharacter oldCharacter;
			private AbstractCharacter newCharacter;
		}

		/// <summary>
		/// Holds the character either as a live instance or as an index into the collection that
		/// the scope resolves to. idCharacter is the current index, -1 for none.
		/// oldversion_idCharacter is a loaded index read only while idCharacter is -1 and
		/// oldversion_used is false.
		/// </summary>
		internal class CharacterControllerImpl : CharacterCommand.ICharacterController
		{
			#region Methods

			[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
			private void LoadRequired()
			{
				// Runs the load handoff at most once per controller; each path that reads state
				// calls it first so loaded fields are in place before use.
				if (loadRequired)
				{
					OnLoadFromCommand(EventArgs.Empty);
					loadRequired = false;
				}
			}

			#endregion Methods
			public bool CharacterEquals(CharacterCommand.ICharacterController controller)
			{
				CharacterControllerImpl c = controller as CharacterControllerImpl;
				if (c == null)
					return false;
				if (this.Character == c.Character)
					return true;
				// With one side unresolved, equality falls back to indexes and scope, each side
				// using idCharacter or, if that is -1, its unused loaded index. For example, -1
				// with loaded index 2 matches idCharacter 2 if both scopes agree. Two different
				// non-null characters never match.
				if (this.Character == null || c.Character == null)
				{
					int myId = idCharacter;
					if (myId == -1 && !oldversion_used)
						myId = oldversion_idCharacter;

					int otherId = c.idCharacter;
					if (otherId == -1 && !c.oldversion_used)
						otherId = c.oldversion_idCharacter;

					return otherId == myId && scope == c.scope;
				}

				return false;
			}

			/// <summary>
			/// Cached collection the character is resolved in; null means it has to be found again
			/// through the owner chain.
			/// </summary>
			private CharacterCollection characterCollection;

			internal int oldversion_idCharacter;
			internal bool oldversion_used;
			/// <summary>
			/// Defaults to Class, the first enum member, until UpdateScope or MergeFrom sets it.
			/// </summary>
			private CharacterScope scope;
			/// <summary>
			/// Records whether this controller has added to the character's occurrence count, so
			/// increments and decrements stay paired.
			/// </summary>
			private bool characterReferenced = false;
			
			internal AbstractCharacter character;
			internal bool loadRequired = false;

			#region Events
			public event EventHandler LoadFromCommand;
			private void OnLoadFromCommand(EventArgs e)
			{
				// After the handlers have copied the loaded fields, index, collection and scope
				// are rebuilt from the loaded character, if there is one.
				if (LoadFromCommand != null)
					LoadFromCommand(this, e);

				UpdateScope();
			}
			#endregion

			#region Interface CharacterCommand.ICharacterController

			internal int idCharacter = -1;

			public CharacterControllerImpl(IconCommand parentCommand)
			{
				this.parentCommand = parentCommand;
			}

			public AbstractCharacter Character
			{
				get
				{
					lock (this)
					{
						LoadRequired();

						// A lookup runs when there is no character, or when the character lives in
						// a collection other than the one the scope resolves to.
						if (character == null ||
							character.Characters != this.CharacterCollection)
						{
							if (this.CharacterCollection != null)
							{
								// The loaded index is consumed here once: it seeds idCharacter
								// only if that is -1, and is then zeroed and marked used.
								if (idCharacter == -1 && !oldversion_used)
									idCharacter = oldversion_idCharacter;
								oldversion_used = true;
								oldversion_idCharacter = 0;


								// An index past the end clamps to the last slot, e.g. 5 in a
								// collection of 3 becomes 2; in an empty collection any index
								// becomes -1.
								if (idCharacter >= this.CharacterCollection.Count)
									idCharacter = this.CharacterCollection.Count - 1;

								// With no usable index but a character from some other collection,
								// a clone of that character is appended here and its index, the
								// new last one, is used.
								if (idCharacter == -1 && character != null && character.Characters != null)
								{
									this.CharacterCollection.Add((AbstractCharacter)character.Clone());
									idCharacter = this.CharacterCollection.Count - 1;
								}

								if (idCharacter != -1)
								{
									// idCharacter is reset before the assignment, and the setter's
									// UpdateScope then sets it again from the chosen character's
									// Index.
									int id = idCharacter;
									idCharacter = -1;
									Character = this.CharacterCollection[id];
								}
							}
						}

						return character;
					}
				}
				set
				{
					LoadRequired();

					// Checked outside and again inside the lock, so unchanged assignments skip
					// locking and two racing writers can't both swap the character.
					if (value != this.character)
					{
						lock (this)
						{
							if (value != this.character)
							{
								// Any explicit assignment ends the use of the loaded index.
								oldversion_used = true;
								oldversion_idCharacter = 0;
								// The old character loses this command's occurrence before the new
								// one gains it.
								DereferenceCharacter();
								character = value;
								if (value != null)
								{
									// UpdateScope runs first so that the Character getter called
									// inside ReferenceCharacter compares against the new
									// character's own collection.
									UpdateScope();
									ReferenceCharacter();
								}
								else
									idCharacter = -1;

								// Fires on the parent command both for a new character and for a
								// cleared one.
								parentCommand.FireOnChanged(new ChangeEventArgs(character));
							}
						}
					}
				}
			}

			private void UpdateScope()
			{
				if (character != null)
				{
					// Index, collection and scope all come from the character. A collection owned
					// by an IconCodeClass gives class scope; anything else, including no
					// collection, gives nearest scope.
					idCharacter = character.Index;
					characterCollection = character.Characters;
					if (characterCollection != null && characterCollection.Owner is IconCodeClass)
						scope = CharacterScope.Class;
					else
						scope = CharacterScope.Nearest;
				}
			}

			private void DereferenceCharacter()
			{
				LoadRequired();

				// Decrements only if this controller had incremented, passing the parent command
				// along with the new count.
				if (character != null && characterReferenced)
				{
					characterReferenced = false;
					character.UpdateOccurence(character.Occurrence - 1, parentCommand);
				}
			}

			private void ReferenceCharacter()
			{
				LoadRequired();

				// Counting starts only once the command belongs to an icon code and a character
				// resolves; the flag prevents a second increment.
				if (parentCommand.IconCode != null && Character != null && !characterReferenced)
				{
					characterReferenced = true;
					character.UpdateOccurence(character.Occurrence + 1, parentCommand);
				}
			}

			private CharacterCollection CharacterCollection
			{
				get
				{
					LoadRequired();
					
					// Double-checked lazy lookup. A null result is not cached, so the walk repeats
					// on later reads until a matching owner exists.
					if (characterCollection == null)
					{
						lock (this)
						{
							if (characterCollection == null)
							{
								// The walk starts at the command's owner but tests each owner's
								// owner, so the direct owner is never itself chosen. Class scope
								// stops at the first IconCodeClass, nearest scope at the first
								// IconMethod.
								IChangeNotifier owner = parentCommand.Owner;
								switch (scope)
								{
									case CharacterScope.Class:
										{
											IconCodeClass iconCodeClass = null;
											if (owner != null)
											{
												while (owner.Owner != null)
												{
													if (owner.Owner is IconCodeClass)
													{
														iconCodeClass = (IconCodeClass)owner.Owner;
														break;
													}
													owner = owner.Owner;
												}
											}

											if (iconCodeClass != null)
											{
												characterCollection = iconCodeClass.Characters;
											}
										}break;
									case CharacterScope.Nearest:
										{
											IconMethod iconMethod = null;
											if (owner != null)
											{
												while (owner.Owner != null)
												{
													if (owner.Owner is IconMethod)
													{
														iconMethod = (IconMethod)owner.Owner;
														break;
													}
													owner = owner.Owner;
												}
											}

											if (iconMethod != null)
											{
												characterCollection = iconMethod.Characters;
											}
										}break;
								}
							}
						}
					}

					return characterCollection;
				}
			}

			#region IconCode loading and linking

			public void OnLinkedCharacter(IconCode iconCode)
			{
				if (iconCode != null)
				{
					lock (this)
					{
						LoadRequired();
						// After linking, the cached collection is dropped when the character
						// belongs to one, so the next lookup follows the new owner chain; the
						// character is then counted again.
						if (character != null && character.Characters != null)
						{
							characterCollection = null;
						}
						ReferenceCharacter();
					}
				}

			}

			public void OnLinkingCharacter(IconCode iconCode)
			{
				// Acts only when the command moves to a different icon code: it saves the current
				// index so the character can be found again, then removes its occurrence.
				if (iconCode != parentCommand.IconCode)
				{
					lock (this)
					{
						LoadRequired();
						if (Character != null)
						{
							idCharacter = Character.Index;
						}
						DereferenceCharacter();
					}
				}
			}
			#endregion IconCode loading and linking

			[SuppressMessage( "Microsoft.Design", "CA1057:AvoidOutParameters" )]
			public void MergeFrom( CharacterControllerImpl controller )
			{
				// Makes the source finish its own pending load first, so loaded values are copied
				// rather than left pending.
				controller.LoadRequired();

				this.character = controller.character;
				this.scope = controller.scope;
				this.oldversion_idCharacter = controller.oldversion_idCharacter;
				this.oldversion_used = controller.oldversion_used;
				this.characterCollection = controller.characterCollection;
			}

			private IconCommand parentCommand;
			#endregion Interface CharacterCommand.ICharacterController
		}

		/// <summary>
		/// Selects where the controller looks for the character's collection: the enclosing
		/// IconCodeClass or the nearest enclosing IconMethod.
		/// </summary>
		private enum CharacterScope { Class, Nearest }

		#region ICharacterCommand Member

		/// <summary>
		/// Lets callers read or change the character and compare two commands' characters,
		/// including unresolved ones.
		/// </summary>
		public interface ICharacterController
		{
			AbstractCharacter Character
			{
				get;
				set;
			}

			bool CharacterEquals(CharacterCommand.ICharacterController controller);
		}

		#endregion
	}
}
