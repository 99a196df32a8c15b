using System;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// A value the debugger made itself (not read from the debuggee): a primitive value or a
	/// string, e.g. a type name shown in place of an evaluation.
	/// </summary>
	public class DebugValueStatic : DebugBaseObject, IDebugValue
	{
		private readonly Debugger debugger;
		private readonly Type type;
		private readonly object value;
		private IDebugType valueType;

		/// <param name="debugger">The <see cref="Debugger"/> the value is shown in.</param>
		/// <param name="type">The value's type: a primitive type or <see cref="string"/>.</param>
		/// <param name="value">The value, or <see langword="null"/> for a null string.</param>
		public DebugValueStatic(Debugger debugger, Type type, object value)
		{
			if (debugger == null) throw new ArgumentNullException("debugger");
			if (type == null) throw new ArgumentNullException("type");
			if (type != typeof(string) && !type.IsPrimitive) throw new ArgumentException("A primitive type or string is needed.", "type");
			if (value != null && !type.IsInstanceOfType(value)) throw new ArgumentException("The value is not of the type.", "value");

			this.debugger = debugger;
			this.type = type;
			this.value = value;
		}

		public Debugger Debugger
		{
			get { return this.debugger; }
		}

		public DebugValueStatus Status
		{
			get { return DebugValueStatus.OK; }
		}

		public DebugTypeCategory Category
		{
			get { return this.type == typeof(string) ? DebugTypeCategory.String : DebugTypeCategory.Primitive; }
		}

		public bool IsNull
		{
			get { return this.value == null; }
		}

		public IDebugType ValueType
		{
			get
			{
				if (this.valueType == null)
					this.valueType = DebugTypeStatic.Create(this.debugger, this.type);
				return this.valueType;
			}
		}

		public string FormatValue()
		{
			return this.debugger.FormatValue(this.value);
		}

		/// <summary>
		/// A string's ToString is the string itself; a primitive's is its invariant form.
		/// </summary>
		public DebugValueResult EvaluateToString(DebugFrame frame)
		{
			if (this.type == typeof(string)) return new DebugValueResult(this);
			return new DebugValueResult(new DebugValueStatic(this.debugger, typeof(string),
				Convert.ToString(this.value, System.Globalization.CultureInfo.InvariantCulture)));
		}

		public DebugValueResult EvaluatePropertyGetter(DebugProperty property, DebugFrame frame)
		{
			return new DebugValueResult(DebugValueStatus.NotApplicable);
		}

		public Type GetPrimitiveType()
		{
			if (this.type == typeof(string)) throw new DebugStateException();
			return this.type;
		}

		public object GetPrimitiveValue()
		{
			if (this.type == typeof(string)) throw new DebugStateException();
			return this.value;
		}

		public T GetPrimitiveValue<T>() where T : struct
		{
			return (T)GetPrimitiveValue();
		}

		public int GetStringLength()
		{
			return GetStringValue().Length;
		}

		public string GetStringValue()
		{
			if (this.type != typeof(string) || this.value == null) throw new DebugStateException();
			return (string)this.value;
		}

		public uint GetArrayCount()
		{
			throw new DebugStateException();
		}

		public uint GetArrayRank()
		{
			throw new DebugStateException();
		}

		public uint GetArrayDimension(uint dim)
		{
			throw new DebugStateException();
		}

		public bool HasArrayBaseIndicies
		{
			get { throw new DebugStateException(); }
		}

		public uint GetArrayBaseIndex(uint dim)
		{
			throw new DebugStateException();
		}

		public IDebugType GetArrayElementType()
		{
			throw new DebugStateException();
		}

		public IDebugValue GetArrayElement(uint pos)
		{
			throw new DebugStateException();
		}

		public IDebugValue GetArrayElement(uint[] indices)
		{
			throw new DebugStateException();
		}

		public IDebugValue GetObjectFieldValue(DebugField field)
		{
			throw new DebugStateException();
		}
	}
}
