using System;
using System.Collections;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Maps characters to other characters.
	/// </summary>
	public sealed class CharacterMap
	{
		// Dictionary<category, Hashtable<AbstractCharacter, AbstractCharacter>>
		private Hashtable hashtable = new Hashtable(10);
		
		/// <summary>
		/// Hashtable keys cannot be null, so these sentinels stand in for a null category and a
		/// null character.
		/// </summary>
		private static object nullCategory = new object();
		private static object nullObject = new object();
		
		public CharacterMap()
		{}
		
		// null category == all categories go into nullCategory
		private Hashtable GetTable(string category)
		{
			object key = category;
			if (key == null)
				key = nullCategory;
			
			// The table for a category is created on first access, including from reads, so
			// Contains and the indexer also add an empty table.
			Hashtable result = (Hashtable)hashtable[key];
			if (result == null)
			{
				result = new Hashtable();
				hashtable[key] = result;
			}
			return result;
		}
		
		/// <summary>
		/// Maps oldCharacter to newCharacter.
		/// </summary>
		/// <param name="oldCharacter">the old character, use null for null character</param>
		/// <param name="newCharacter">the new character, use null for null character</param>
		public void Add(AbstractCharacter oldCharacter, AbstractCharacter newCharacter, string category)
		{
			// Adding the same old character again in the same category replaces the earlier
			// mapping.
			if (oldCharacter == null)
				GetTable(category)[nullObject] = newCharacter;
			else
				GetTable(category)[oldCharacter] = newCharacter;
		}
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="MELMEREN.Baltie4.IconCode.CharacterMap"/> is empty.
		/// </summary>
		/// <value><c>true</c> if empty; otherwise, <c>false</c>.</value>
		public bool IsEmpty
		{
			// Becomes false after any lookup, because lookups create tables, even when no mapping
			// was added.
			get { return hashtable.Count == 0; }
		}
		
		/// <summary>
		/// Determines whether the specified <see cref="MELMEREN.Baltie4.IconCode.CharacterMap"/> contains the specified character.
		/// </summary>
		/// <param name="character">The character, or null for the null character.</param>
		/// <param name="category">The category name, or null for the null category.</param>
		/// <returns>
		/// 	<c>true</c> if the specified character is contained; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(AbstractCharacter character, string category)
		{
			if (character == null)
				return GetTable(category).Contains(nullObject);

			return GetTable(category).Contains(character);
		}
		
		/// <summary>
		/// Gets the AbstractCharacter with the specified character.
		/// </summary>
		/// <value>The character to map. Use null for null character</value>
		public AbstractCharacter this[AbstractCharacter character, string category]
		{
			get
			{
				// An unmapped character returns null, which looks the same as an explicit mapping
				// to the null character.
				if (character == null)
					return (AbstractCharacter)GetTable(category)[nullObject];
				else
					return (AbstractCharacter)GetTable(category)[character];
			}
		}
	}
}
