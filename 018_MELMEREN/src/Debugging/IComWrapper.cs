using System;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// A debugger object that wraps one COM object of the debugging API; <see cref="WeakMapTable{TItem,TCom}"/>
	/// finds the wrapper again by that object.
	/// </summary>
	/// <typeparam name="T">The type of the wrapped COM object.</typeparam>
	[CLSCompliant(false)]
	public interface IComWrapper<T>
	{
		/// <summary>
		/// Gets the wrapped COM object.
		/// </summary>
		T ComObject
		{
			get;
		}
	}
}
