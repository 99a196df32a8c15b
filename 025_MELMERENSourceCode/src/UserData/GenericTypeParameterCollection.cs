/*
 * Holds the generic type parameters of a declaration as a typed collection over
 * DataObjectCollection. Changes go through List, while lookups read InnerList directly. The same
 * items are also exposed as code-completion parameters, each cast to ICodeCompletionObject when it
 * is read.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Collection of generic type parameters.
	/// </summary>
	public class GenericTypeParameterCollection: 
				DataObject.DataObjectCollection,
				IGenericTypeParameterCollection, ICodeCompletionParameters
					
	{
		public GenericTypeParameterCollection(DataObject owner)
		:	base(owner)
		{			
		}

		public IGenericTypeParameter this[int index]
		{
			// GetAt returns an untyped item, which is cast to the parameter interface.
			get { return (IGenericTypeParameter)GetAt(index); }
		}

		public int Add(IGenericTypeParameter value)
		{
			return List.Add(value);
		}
		
		public void Remove(IGenericTypeParameter value)
		{
			List.Remove(value);
		}

		public void Insert(int index, IGenericTypeParameter value)
		{
			List.Insert(index, value);
		}

		public bool Contains(IGenericTypeParameter value)
		{
			return InnerList.Contains(value);
		}

		public void CopyTo(IGenericTypeParameter[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		public int IndexOf(IGenericTypeParameter value)
		{
			return InnerList.IndexOf(value);
		}

		#region ICodeCompletionParameters Members

		int ICodeCompletionParameters.Count
		{
			get { return this.Count; }
		}

		ICodeCompletionObject ICodeCompletionParameters.this[int index]
		{
			// The item must also implement ICodeCompletionObject, as GenericTypeParameter does;
			// any other implementation of the parameter interface makes this cast throw.
			get { return (ICodeCompletionObject) this.GetAt(index); }
		}

		#endregion
	}
}
