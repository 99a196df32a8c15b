/*
 * Read-only list of type references for a data object. Code holding the class type can still
 * append through Add(TypeReference), while the ITypeReferenceCollection Add and Remove throw.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.ReflectedData;

namespace MELMEREN.SourceCode.ReflectedData
{
	public class TypeReferenceCollection : DataObjectCollection, ITypeReferenceCollection
	{
		public TypeReferenceCollection(DataObject owner) : base(owner)
		{
		}

		#region ITypeReferenceCollection

		int ITypeReferenceCollection.Add(ITypeReference value)
		{
			throw BuildReadOnlyException();
		}

		ITypeReference ITypeReferenceCollection.this[int index]
		{
			get
			{
				return (ITypeReference)GetAt(index);
			}
		}

		public TypeReference this[int index]
		{
			get
			{
				return (TypeReference)GetAt(index);
			}
		}

		void ITypeReferenceCollection.Remove(ITypeReference value)
		{
			throw BuildReadOnlyException();
		}

		bool ITypeReferenceCollection.Contains(ITypeReference value)
		{
			return InnerList.Contains(value);
		}

        [CLSCompliant(false)]
        public void CopyTo(ITypeReference[] array, int index)
        {
            // ArrayList.CopyTo throws InvalidCastException if a stored item is not an
            // ITypeReference.
            this.InnerList.CopyTo(array, index);
        }

        public int Add(TypeReference value)
		{
			// Appends straight to InnerList and returns the new item's index; duplicates are not
			// checked.
			return InnerList.Add(value);
		}

		#endregion
	}
}
