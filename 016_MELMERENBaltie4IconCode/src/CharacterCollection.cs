/*
 * Owned collection that holds only AbstractCharacter objects and rejects anything else on
 * validation. It tells each character when it is linked into or unlinked from the collection, and
 * it offers a typed indexer and a typed array copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Security;
using System.Security.Permissions;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Windows;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class CharacterCollection : DataObject.DataObjectCollection
	{
		#region Konstruktren
		public CharacterCollection(DataObject owner) : base(owner)
		{
		}
		#endregion
		#region Überladene Owner - Methoden
		protected override void LinkAction(DataObject value)
		{
			// After the base linking, the character is given this collection as its back
			// reference; UnlinkAction clears that reference again with null.
			base.LinkAction(value);
			((AbstractCharacter)value).SetCharacters(this);
		}

		protected override void UnlinkAction(DataObject value)
		{
			base.UnlinkAction(value);
			((AbstractCharacter)value).SetCharacters(null);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
		}

		public override void Remove(IChangeNotifier value)
		{
			base.Remove(value);
		}
		#endregion

		#region Methoden
		/// <summary>
		/// Erstellt ein array welches sämtliche Figuren enthält.
		/// </summary>
		/// <returns>Gibt ein array von allen <see cref="AbstractCharacter" />-Objekten zurück, welches die <see cref="CharacterCollection" /> beinhaltet.</returns>
		public AbstractCharacter[] ToArray()
		{
			// ArrayList.Adapter wraps InnerList so that ToArray can build a typed
			// AbstractCharacter array. The cast holds because OnValidate admits only characters.
			return (AbstractCharacter[])ArrayList.Adapter(this.InnerList).ToArray(typeof(AbstractCharacter));
		}
		#endregion
		protected override void OnValidate(object value)
		{
			// Any non-character, null included, fails here with ArgumentOutOfRangeException before
			// the base validation runs.
			if (!(value is AbstractCharacter))
			{
				throw new ArgumentOutOfRangeException("value", "Character expected.");
			}
			base.OnValidate(value);
		}

		/// <summary>
		/// Enthält einen <see cref="AbstractCharacter" />-Objekt, welches die <see cref="CharacterCollection" /> beinhaltet.
		/// </summary>
		public AbstractCharacter this[int index]
		{
			// The cast relies on OnValidate having admitted only AbstractCharacter objects.
			get { return (AbstractCharacter)this.GetAt(index); }
		}
	}
}
