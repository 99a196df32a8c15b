using System;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Use this class to register character related types which are loaded and used by Baltie.
	/// It provides factory methods for creating instances of the registered characters.
	/// </summary>
	public class CharacterManager 
    {
        /// <summary>
        /// Private constructor: the manager is used only through its static members.
        /// </summary>
        private CharacterManager() {}

		private static Hashtable hashtable;

        /// <summary>
        /// Static constructor initializing Baltie characters.
        /// </summary>
		static CharacterManager() {
			hashtable = new Hashtable();
            AddCharacter("Baltie2D", typeof(Baltie2DCharacter), typeof(VicariousBaltie2DCharacter));
			AddCharacter("Baltie3D", typeof(Baltie3DCharacter), typeof(VicariousBaltie3DCharacter));
		}

		/// <summary>
		/// Returns null for an unregistered name; a null name makes Hashtable throw
		/// ArgumentNullException.
		/// </summary>
		public static CharacterEntry GetCharacterEntry(string name)
		{
			return hashtable[name] as CharacterEntry;
		}
        /// <summary>
		/// Creates a character with the given character information.
		/// </summary>
		/// <param name="characterInfo">The character information.</param>
		/// <param name="owner">The owner of the character, may be null.</param>
        /// <param name="name">The character name.</param>
        /// <param name="readableName">The readable character name.</param>
		/// <returns>The <see cref="AbstractCharacter"/> instance.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="characterInfo"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="characterInfo"/> is not a valid character.</exception>
		public static AbstractCharacter CreateCharacter(string characterInfo, object owner, string name, string readableName) {
			if(characterInfo == null) throw new ArgumentNullException("characterInfo");
			CharacterEntry entry  = GetCharacterEntry(characterInfo);
			if(entry == null)  {
				// An unknown name is reported as out of range rather than returning null.
				throw new ArgumentOutOfRangeException("characterInfo");
			}
			return entry.CreateCharacter(owner, name, readableName);
		}

		/// <summary>
		/// Creates a character with the given character information.
		/// </summary>
		/// <param name="characterInfo">The character information.</param>
        /// <param name="name">The character name.</param>
        /// <param name="readableName">The readable character name.</param>
		/// <returns>The <see cref="AbstractCharacter"/> instance.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="characterInfo"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="characterInfo"/> is not a valid character.</exception>
		public static AbstractCharacter CreateCharacter(string characterInfo, string name, string readableName) {
			return CreateCharacter(characterInfo, null, name, readableName);
		}

        /// <summary>
        /// The object to use for synchronization.
        /// Use this value to globally synchronize the access to <see cref="CharacterManager"/>.
        /// </summary>
		public static object SyncRoot {
			get {
				// All registry access locks on the Hashtable's own SyncRoot, which external
				// callers can also take.
				return hashtable.SyncRoot;
			}
		}
		#region ForceSelectCharacter

        /// <summary>
        /// Gets the character entry whose force select character is the specified character.
        /// </summary>
        /// <param name="character">A <see cref="AbstractCharacter"/> instance.</param>
        /// <returns>The matching <see cref="CharacterEntry"/>, or null if there is none or <paramref name="character"/> is null.</returns>
		public static CharacterEntry IsForceSelectCharacter(AbstractCharacter character)    {
			if (character == null) return null;
			lock(SyncRoot) {
				// Linear search over all entries, comparing by reference.
				foreach(DictionaryEntry e in hashtable) {
					if (((CharacterEntry) e.Value).ForceSelectCharacter == character) return (CharacterEntry)e.Value;
				}
			}
			return null;
		}

        /// <summary>
        /// Gets the character entry whose force select vicarious character is the specified character.
        /// </summary>
        /// <param name="character">A <see cref="AbstractCharacter"/> instance.</param>
        /// <returns>The matching <see cref="CharacterEntry"/>, or null if there is none or <paramref name="character"/> is null.</returns>
		public static CharacterEntry IsForceSelectVicariousCharacter(AbstractCharacter character)    {
			if (character == null) return null;
			lock(SyncRoot) {
				foreach(DictionaryEntry e in hashtable) {
					if (((CharacterEntry) e.Value).ForceSelectVicariosCharacter == character) return (CharacterEntry)e.Value;
				}
			}
			return null;
		}

		#endregion
        #region VicariousCharacter

        /// <summary>
        /// Creates a vicarious character with the given character information.
        /// </summary>
        /// <param name="characterInfo">The character information.</param>
        /// <param name="owner">The owner of the character, may be null.</param>
        /// <param name="name">The character name.</param>
        /// <param name="readableName">The readable character name.</param>
        /// <returns>The <see cref="AbstractCharacter"/> instance.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="characterInfo"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="characterInfo"/> is not a valid character.</exception>
        public static AbstractVicariousCharacter CreateVicariousCharacter(string characterInfo, object owner, string name, string readableName) {
			if(characterInfo == null) throw new ArgumentNullException("characterInfo");
			CharacterEntry entry  = GetCharacterEntry(characterInfo);
			if(entry == null)  {
				throw new ArgumentOutOfRangeException("characterInfo");
			}
			return entry.CreateVicariousCharacter(owner, name, readableName);
		}
        /// <summary>
        /// Creates a vicarious character with the given character information.
        /// </summary>
        /// <param name="characterInfo">The character information.</param>
        /// <param name="name">The character name.</param>
        /// <param name="readableName">The readable character name.</param>
        /// <returns>The <see cref="AbstractVicariousCharacter"/> instance.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="characterInfo"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="characterInfo"/> is not a valid character.</exception>
        public static AbstractVicariousCharacter CreateVicariousCharacter(string characterInfo, string name, string readableName) {
			return CreateVicariousCharacter(characterInfo, null, name, readableName);
		}

		#endregion
		#region CharacterEntry Subclass

        /// <summary>
        /// The character entry class is used to create character instances.
        /// </summary>
        public class CharacterEntry 
        {
            /// <summary>
            /// Constructs a new <see cref="CharacterEntry"/> instance.
            /// </summary>
            /// <param name="name">The character entry name.</param>
            /// <param name="characterType">The character's type.</param>
            /// <param name="vicariousType">The vicarious character's type.</param>
            /// <exception cref="ArgumentNullException">
            /// Thrown if <paramref name="name"/> is null, <paramref name="characterType"/> is null, or <paramref name="vicariousType"/> is null.
            /// </exception>
            /// <exception cref="ArgumentException">
            /// Thrown if <paramref name="characterType"/> is not a subclass of <see cref="AbstractCharacter"/>,
            /// or <paramref name="vicariousType"/> is not a subclass of <see cref="AbstractVicariousCharacter"/>.
            /// </exception>
            public CharacterEntry(string name, Type characterType, Type vicariousType) {
				if(name == null) throw new ArgumentNullException("name");
				if(characterType == null) throw new ArgumentNullException("characterType");
				if(vicariousType == null) throw new ArgumentNullException("vicariousType");
				if(!characterType.IsSubclassOf(typeof(AbstractCharacter))) throw new ArgumentException("CharacterType must be subclass of AbstractCharacter");
                if (!vicariousType.IsSubclassOf(typeof(AbstractVicariousCharacter))) throw new ArgumentException("VicariousType must be subclass of AbstractVicariousCharacter");
				this.name = name;
                this.vicariousType = vicariousType;
                this.characterType = characterType;
                // Each entry creates a prototype character and vicarious character at registration
                // time, so the types need a constructor taking owner, name and readable name, all
                // passed as null here.
                character = CreateCharacter(null, null);
                vicarios = CreateVicariousCharacter(null, null);
            }

			private readonly string name;
            private readonly Type vicariousType;
			private readonly Type characterType;
            private AbstractCharacter character;
			private AbstractCharacter vicarios;

            /// <summary>
            /// Gets the character entry name.
            /// </summary>
            /// <value>The name.</value>
			public string Name {
				get {
					return name;
				}
			}

            /// <summary>
            /// Gets the character type.
            /// </summary>
            /// <value>A <see cref="Type"/> instance.</value>
			public Type CharacterType {
				get {
					return characterType;
				}
			}

            /// <summary>
            /// Gets the vicarios character type.
            /// </summary>
            /// <value>A <see cref="Type"/> instance.</value>
            public Type VicariousType {
                get {
                    return vicariousType;
                }
            }

            /// <summary>
            /// Creates a character.
            /// </summary>
            /// <param name="name">The character name.</param>
            /// <param name="readableName">The readable character name.</param>
            /// <returns>The <see cref="AbstractCharacter"/> instance.</returns>
            public AbstractCharacter CreateCharacter(string name, string readableName) {
                return CreateCharacter(null, name, readableName);
            }
            /// <summary>
            /// Creates a character.
            /// </summary>
            /// <param name="owner">The owner of the character, may be null.</param>
            /// <param name="name">The character name.</param>
            /// <param name="readableName">The readable character name.</param>
            /// <returns>The <see cref="AbstractCharacter"/> instance.</returns>
            public virtual AbstractCharacter CreateCharacter(object owner, string name, string readableName) {
                // Activator picks the constructor by the argument values; the "as" cast yields
                // null if the instance is not an AbstractCharacter.
                return Activator.CreateInstance(characterType, owner, name, readableName) as AbstractCharacter;
            }
            /// <summary>
            /// Creates a vicarios character.
            /// </summary>
            /// <param name="name">The character name.</param>
            /// <param name="readableName">The readable character name.</param>
            /// <returns>The <see cref="AbstractVicariousCharacter"/> instance.</returns>
            public AbstractVicariousCharacter CreateVicariousCharacter(string name, string readableName) {
                return CreateVicariousCharacter(null, name, readableName);
            }
            /// <summary>
            /// Creates a vicarios character.
            /// </summary>
            /// <param name="owner">The owner of the character, may be null.</param>
            /// <param name="name">The character name.</param>
            /// <param name="readableName">The readable character name.</param>
            /// <returns>The <see cref="AbstractVicariousCharacter"/> instance.</returns>
            public virtual AbstractVicariousCharacter CreateVicariousCharacter(object owner, string name, string readableName) {
                return Activator.CreateInstance(vicariousType, owner, name, readableName) as AbstractVicariousCharacter;
            }

            /// <summary>
            /// Gets the force select character given by this character entry.
            /// </summary>
            /// <value>An <see cref="AbstractCharacter"/>.</value>
            public virtual AbstractCharacter ForceSelectCharacter {
				get {
					return character.ForceSelectCharacter;
				}
			}

            /// <summary>
            /// Gets the force select vicarious character given by this character entry.
            /// </summary>
            /// <value>An <see cref="AbstractVicariousCharacter"/>.</value>
            public virtual AbstractVicariousCharacter ForceSelectVicariosCharacter {
                get {
                    // The cast throws InvalidCastException if the prototype returns a
                    // non-vicarious character.
                    return (AbstractVicariousCharacter)vicarios.ForceSelectCharacter;
                }
            }
        }
		#endregion
        #region AddCharacter

        /// <summary>
        /// Adds a character entry ot the character manager.
        /// </summary>
        /// <param name="characterEntry">The <see cref="CharacterEntry"/> to add.</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="characterEntry"/> is invalid.</exception>
        public static void AddCharacter(CharacterEntry characterEntry) {
			// A null entry is reported as out of range, under a parameter name that differs from
			// the actual one.
			if(characterEntry == null) throw new ArgumentOutOfRangeException("characterItem");
			lock(SyncRoot) {
				// Hashtable.Add throws ArgumentException for a name that is already registered.
				hashtable.Add(characterEntry.Name, characterEntry);
			}
		}

        /// <summary>
        /// Adds a character entry to the character manager.
        /// </summary>
        /// <param name="name">The character entry name.</param>
        /// <param name="characterType">The character's type.</param>
        /// <param name="vicariousType">The vicarious character's type.</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if <paramref name="name"/> is null, <paramref name="characterType"/> is null, or <paramref name="vicariousType"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown if <paramref name="characterType"/> is not a subclass of <see cref="AbstractCharacter"/>,
        /// or <paramref name="vicariousType"/> is not a subclass of <see cref="AbstractVicariousCharacter"/>.
        /// </exception>
        public static void AddCharacter(string name, Type characterType, Type vicariousType) {
			AddCharacter(new CharacterEntry(name, characterType, vicariousType));
		}
		#endregion
	}
}
