using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// A type of the debuggee: either built from metadata (static) or read from a value (dynamic).
	/// </summary>
	public interface IDebugType
	{
		/// <summary>
		/// Gets the debugger the type belongs to.
		/// </summary>
		Debugger Debugger
		{
			get;
		}

		/// <summary>
		/// Gets the kind of the type.
		/// </summary>
		DebugTypeCategory Category
		{
			get;
		}

		/// <summary>
		/// Gets whether the type is a value type.
		/// </summary>
		bool IsValueType
		{
			get;
		}

		/// <summary>
		/// Gets whether the type is System.Object.
		/// </summary>
		bool IsSystemObject
		{
			get;
		}

		/// <summary>
		/// Gets the class of a class or value type.
		/// </summary>
		DebugClass Class
		{
			get;
		}

		/// <summary>
		/// Gets the base type, or <see langword="null"/> when there is none.
		/// </summary>
		IDebugType BaseType
		{
			get;
		}

		/// <summary>
		/// Gets the rank of an array type.
		/// </summary>
		uint Rank
		{
			get;
		}

		/// <summary>
		/// Gets the number of generic type arguments.
		/// </summary>
		uint GenericArgumentCount
		{
			get;
		}

		/// <summary>
		/// Gets the generic type argument at <paramref name="index"/>.
		/// </summary>
		IDebugType GetGenericArgument(int index);

		/// <summary>
		/// Gets the type as the code completion writes it.
		/// </summary>
		ITypeLiteral CodeCompletionType
		{
			get;
		}

		/// <summary>
		/// Gets the value of a static field of the type, as seen from <paramref name="frame"/>.
		/// </summary>
		IDebugValue GetStaticFieldValue(DebugField field, DebugFrame frame);

		/// <summary>
		/// Gets whether the type is being disposed.
		/// </summary>
		bool IsDisposing
		{
			get;
		}

		/// <summary>
		/// Gets whether the type is disposed.
		/// </summary>
		bool IsDisposed
		{
			get;
		}

		/// <summary>
		/// Raised when the type has been disposed.
		/// </summary>
		event EventHandler Disposed;
	}
}
