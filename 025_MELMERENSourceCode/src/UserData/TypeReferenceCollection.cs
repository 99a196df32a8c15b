/*
 * A list of TypeReference items owned by a DataObject, offered through two faces. The explicit
 * ITypeReferenceCollection members take ITypeReference, the public members take TypeReference, and
 * both forward to the inner List. OnValidate admits only TypeReference instances.
 */
using System;
using System.ComponentModel;

namespace MELMEREN.SourceCode.UserData
{
	public class TypeReferenceCollection: 
		DataObject.DataObjectCollection, ITypeReferenceCollection
	{
		public TypeReferenceCollection(DataObject owner): base(owner) {}

		ITypeReference ITypeReferenceCollection.this[int index] {
			get {
				// Both indexers cast GetAt's result; this one widens it to the interface type.
				return (ITypeReference)GetAt(index);
			}
		}

		public TypeReference this[int index] {
			get {
				return (TypeReference)GetAt(index);
			}
		}

		void ITypeReferenceCollection.CopyTo(ITypeReference[] array, int index) {
			List.CopyTo(array, index);
		}

		int ITypeReferenceCollection.Add(ITypeReference value) {
			// Although typed as ITypeReference, an argument that is not a TypeReference is refused
			// by OnValidate when the list validates it.
			return List.Add(value);
		}

		void ITypeReferenceCollection.Remove(ITypeReference value) {
			List.Remove(value);
		}

		bool ITypeReferenceCollection.Contains(ITypeReference value) {
			return List.Contains(value);
		}

		public void CopyTo(TypeReference[] array, int index) {
			List.CopyTo(array, index);
		}

		public int Add(TypeReference value) {
			return List.Add(value);
		}

		public bool Contains(TypeReference value) {
			return List.Contains(value);
		}

		public int IndexOf(TypeReference value) {
			return List.IndexOf(value);
		}

		public void Insert(int index, TypeReference value) {
			List.Insert(index, value);
		}

		public void Remove(TypeReference value) {
			List.Remove(value);
		}

		protected  override void OnValidate(object value) {
			if(!(value is TypeReference)) {
				// A wrong type surfaces as ArgumentOutOfRangeException, a subclass of
				// ArgumentException.
				throw new ArgumentOutOfRangeException("value", "TypeReference expected.");
			}
			base.OnValidate(value);
		}
	}
}
