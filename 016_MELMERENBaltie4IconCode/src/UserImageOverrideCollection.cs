using System;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class UserImageOverrideCollection : SourceCode.UserData.DataObject.DataObjectCollection
	{
		public UserImageOverrideCollection(SourceCode.UserData.DataObject owner) : base(owner)
		{}
		/// <summary>
		/// Copies the entire <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" /> to a compatible one-dimensional <see cref="System.Array" />, starting at the specified index of the target array.
		/// </summary>
		/// <param name="index">The zero-based index in <paramref name="array" /> at which copying begins. </param>
		/// <param name="array">The one-dimensional <see cref="System.Array" /> that is the destination of the elements copied from <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />. The <see cref="System.Array" /> must have zero-based indexing. </param>
		public void CopyTo(UserImageOverride[] array, int index)
		{
			this.List.CopyTo(array, index);
		}
		
		/// <summary>
		/// Adds an instance of type <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> to the end of this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />.
		/// </summary>
		/// <param name="value">The <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> to be added to the end of this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />. </param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(UserImageOverride value)
		{
			return this.List.Add(value);
		}
		
		/// <summary>
		/// Determines whether a specfic <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> value is in this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />.
		/// </summary>
		/// <param name="value">The <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> value to locate in this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />. </param>
		/// <returns>true if value is found in this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />; otherwise, false.</returns>
		public bool Contains(UserImageOverride value)
		{
			return this.List.Contains(value);
		}
		
		/// <summary>
		/// Return the zero-based index of the first occurrence of a specific value in this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />
		/// </summary>
		/// <param name="value">The <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> value to locate in the <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />. </param>
		/// <returns>The zero-based index of the first occurrence of the value if found; otherwise, -1.</returns>
		public int IndexOf(UserImageOverride value)
		{
			return this.List.IndexOf(value);
		}
		
		/// <summary>
		/// Inserts an element into the <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" /> at the specified index
		/// </summary>
		/// <param name="index">The index at which the <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> is to be inserted. </param>
		/// <param name="value">The <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> to insert. </param>
		public void Insert(int index, UserImageOverride value)
		{
			this.List.Insert(index, value);
		}
		
		/// <summary>
		/// Removes the first occurrence of a specific <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> from this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />.
		/// </summary>
		/// <param name="value">The <see cref="MELMEREN.Baltie4.IconCode.UserImageOverride" /> value to remove from this <see cref="MELMEREN.Baltie4.IconCode.UserImageOverrideCollection" />. </param>
		public void Remove(UserImageOverride value)
		{
			this.List.Remove(value);
		}

		/// <summary>
		/// Called when [validate].
		/// </summary>
		/// <param name="value">The value.</param>
		protected override void OnValidate(Object value)
		{
			// Rejects anything that is not a UserImageOverride before the base validation runs.
			if (!(value is UserImageOverride))
				throw new ArgumentOutOfRangeException("value", "UserImageOverride expected.");
			
			base.OnValidate(value);
		}

		/// <summary>
		/// Finds the override for.
		/// </summary>
		/// <param name="name">The name.</param>
		public UserImageOverride FindOverrideFor(string name)
		{
			// Returns the first override whose name matches exactly, or null when none matches.
			foreach(UserImageOverride userImageOverride in this)
				if (userImageOverride.Name == name)
					return userImageOverride;
			return null;
		}
	}
}
