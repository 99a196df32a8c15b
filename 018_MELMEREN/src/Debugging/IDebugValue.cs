using System;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// A value of the debuggee. The members that read a kind of value (primitive, string, array,
	/// object) apply only when <see cref="Category"/> is that kind.
	/// </summary>
	public interface IDebugValue : IDisposable
	{
		/// <summary>
		/// Gets the debugger the value belongs to.
		/// </summary>
		Debugger Debugger
		{
			get;
		}

		/// <summary>
		/// Gets whether the value could be read.
		/// </summary>
		DebugValueStatus Status
		{
			get;
		}

		/// <summary>
		/// Gets the kind of the value.
		/// </summary>
		DebugTypeCategory Category
		{
			get;
		}

		/// <summary>
		/// Gets whether the value is a null reference.
		/// </summary>
		bool IsNull
		{
			get;
		}

		/// <summary>
		/// Gets the type of the value.
		/// </summary>
		IDebugType ValueType
		{
			get;
		}

		/// <summary>
		/// Formats the value for display.
		/// </summary>
		string FormatValue();

		/// <summary>
		/// Calls ToString on the value in the debuggee, on the thread of <paramref name="frame"/>.
		/// </summary>
		DebugValueResult EvaluateToString(DebugFrame frame);

		/// <summary>
		/// Calls the getter of <paramref name="property"/> on the value in the debuggee.
		/// </summary>
		DebugValueResult EvaluatePropertyGetter(DebugProperty property, DebugFrame frame);

		Type GetPrimitiveType();

		object GetPrimitiveValue();

		T GetPrimitiveValue<T>() where T : struct;

		int GetStringLength();

		string GetStringValue();

		uint GetArrayCount();

		uint GetArrayRank();

		uint GetArrayDimension(uint dim);

		bool HasArrayBaseIndicies
		{
			get;
		}

		uint GetArrayBaseIndex(uint dim);

		IDebugType GetArrayElementType();

		/// <summary>
		/// Gets the element at the row-major position.
		/// </summary>
		IDebugValue GetArrayElement(uint pos);

		/// <summary>
		/// Gets the element at the indices, one a dimension.
		/// </summary>
		IDebugValue GetArrayElement(uint[] indices);

		/// <summary>
		/// Gets the value of a field of an object value.
		/// </summary>
		IDebugValue GetObjectFieldValue(DebugField field);

		/// <summary>
		/// Gets whether the value is being disposed.
		/// </summary>
		bool IsDisposing
		{
			get;
		}

		/// <summary>
		/// Gets whether the value is disposed.
		/// </summary>
		bool IsDisposed
		{
			get;
		}

		/// <summary>
		/// Raised when the value has been disposed.
		/// </summary>
		event EventHandler Disposed;
	}
}
