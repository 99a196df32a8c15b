/*
 * Builds a read-only list of generic type parameters for a type or a method by reflecting over its
 * generic arguments once in a constructor. Each kept argument becomes a GenericTypeParameter in
 * the inner list. Add, Remove and Insert always throw the read-only exception. The code-completion
 * interface reads the same inner list, casting its items to code-completion objects.
 */
using System;

using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData
{
	/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection"]/*' />
	public class GenericTypeParameterCollection : DataObjectCollection, IGenericTypeParameterCollection, MELMEREN.CodeCompletion.ICodeCompletionParameters
	{
		#region Constructors (2) 

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.ctor"]/*' />
		public GenericTypeParameterCollection(DataObject	owner, Type subjectType) : base(owner)
		{
			// A non-generic type leaves the list empty; for a generic type the walk starts at the
			// last generic argument.
			if (subjectType.IsGenericType)
			{
				Type[]	ps = subjectType.GetGenericArguments();

				AddClassGenericParameter(ps, subjectType, ps.Length-1);
			}
		}

		/// <summary>
		/// Walks backwards from index and stops at the first argument whose DeclaringType is not
		/// subjectType. It recurses before adding, so the kept parameters end up in their original
		/// left-to-right order.
		/// </summary>
		void AddClassGenericParameter(Type[] genericParams, Type subjectType, int index)
		{
			Type	current = genericParams[index];

			if (current.DeclaringType.Equals(subjectType))
			{
				if (index > 0)
				{
					AddClassGenericParameter(genericParams, subjectType, index-1);
				}
				this.InnerList.Add(new GenericTypeParameter(parent, current));
			}

		}


		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.ctor1"]/*' />
		public GenericTypeParameterCollection(DataObject	owner, MethodInfo subjectMethod) : base(owner)
		{
			// Every generic argument of a generic method is kept, in declaration order, with owner
			// as its owner.
			if (subjectMethod.IsGenericMethod)
			{
				Type[]	ps = subjectMethod.GetGenericArguments();

				for (int i=0, n=ps.Length;	i<n;	i++)
				{
					this.InnerList.Add(new GenericTypeParameter(owner, ps[i]));
				}
			}

		}

		#endregion Constructors 

		#region Properties (1) 

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.Item(int)"]/*' />
		public IGenericTypeParameter this[int index]
		{
			get
			{
				return (IGenericTypeParameter)this.GetAt(index);
			}
		}

		#endregion Properties 

		#region Methods (6) 

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.Add(IGenericTypeParameter)"]/*' />
		public int Add(IGenericTypeParameter value)
		{
			// The list is fixed after construction, so each mutator throws the exception built by
			// BuildReadOnlyException.
			throw this.BuildReadOnlyException();
		}

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.Remove(IGenericTypeParameter)"]/*' />
		public void Remove(IGenericTypeParameter value)
		{
			throw this.BuildReadOnlyException();
		}

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.Insert(int, IGenericTypeParameter)"]/*' />
		public void Insert(int index, IGenericTypeParameter value)
		{
			throw this.BuildReadOnlyException();
		}

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.Contains(IGenericTypeParameter)"]/*' />
		public bool Contains(IGenericTypeParameter value)
		{
			return this.InnerList.Contains(value);
		}

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.CopyTo(IGenericTypeParameter[], int)"]/*' />
		public void CopyTo(IGenericTypeParameter[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}

		/// <include file='doc\GenericTypeParameterCollection.uex' path='docs/doc[@for="GenericTypeParameterCollection.IndexOf(IGenericTypeParameter)"]/*' />
		public int IndexOf(IGenericTypeParameter value)
		{
			return this.InnerList.IndexOf(value);
		}

		#endregion Methods 

		#region ICodeCompletionParameters Members

		int MELMEREN.CodeCompletion.ICodeCompletionParameters.Count
		{
			get
			{
				return this.Count;
			}
		}

		/// <summary>
		/// Items are cast to the code-completion interface, which GenericTypeParameter implements.
		/// </summary>
		MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionParameters.this[int index]
		{
			get
			{
				return (MELMEREN.CodeCompletion.ICodeCompletionObject)this.GetAt(index);
			}
		}


		#endregion
	}
}
