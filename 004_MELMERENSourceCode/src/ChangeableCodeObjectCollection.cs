using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// A collection of code objects that follows their changes: a subclass subscribes
	/// <see cref="OnObjectChanged"/> to each writable object it holds, and a changed object is
	/// taken out and put back, so that whatever the subclass keys it by (such as its name) is
	/// brought up to date.
	/// </summary>
	public abstract class ChangeableCodeObjectCollection
	{
		/// <summary>
		/// Removes every object from the collection.
		/// </summary>
		protected internal abstract void Clear();

		/// <summary>
		/// Returns whether the object is held by the collection.
		/// </summary>
		protected abstract bool Contains(ICodeObject codeObject);

		/// <summary>
		/// Adds the object to the collection.
		/// </summary>
		protected abstract void Add(ICodeObject codeObject);

		/// <summary>
		/// Removes the object from the collection.
		/// </summary>
		protected abstract void Remove(ICodeObject codeObject);

		/// <summary>
		/// Re-adds a changed object that the collection holds; objects it does not hold are
		/// ignored.
		/// </summary>
		protected virtual void OnObjectChanged(object sender, ChangeEventArgs e)
		{
			ICodeObject codeObject = sender as ICodeObject;
			if (codeObject == null || !Contains(codeObject))
				return;
			Remove(codeObject);
			Add(codeObject);
		}
	}
}
