/*
 * Abstract base for type descriptions built from metadata or reflection rather than from a live
 * value. Create converts a reflection Type recursively into array, pointer, object or simple
 * descriptions. Subclasses supply the class, the value-type flag, the code-completion literal and
 * the runtime debugger type. Shared members throw once the object is disposed, and BaseType is
 * computed lazily through the debugger's safeDispatcher.
 */
using System;
using ComTypes = System.Runtime.InteropServices.ComTypes;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.Debugging.CorBlobParsers;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	// Static type information. Free from debugging session.
	internal abstract class DebugTypeStatic : DebugBaseObject, IDebugTypeInternal
	{
		internal readonly Debugger debugger;

		internal readonly DebugTypeCategory category;


		internal static IDebugType Create(
			Debugger debugger,
			Type type
			)
		{
			// Arrays and pointers recurse on their element type. For a two-dimensional array, the
			// result is an array description of rank 2 that wraps the element's description.
			if (type.IsArray)
			{
				return new DebugTypeStaticArray(
					debugger,
					(uint)type.GetArrayRank(),
					DebugTypeStatic.Create(
						debugger,
						type.GetElementType()
						)
					);
			}

			if (type.IsPointer)
			{
				return new DebugTypeStaticPointer(
					debugger,
					DebugTypeStatic.Create(
						debugger,
						type.GetElementType()
						)
					);
			}

			CorElementType corType = type.ToCorElementType();
			switch (corType)
			{
			// Classes and value types are resolved through the module found by its file path and
			// through the type's metadata token, with no generic arguments.
			case CorElementType.ValueType:
			case CorElementType.Class:
				DebugModule module = debugger.GetModule(type.Module.FullyQualifiedName);
				mdToken typeDefRef = new mdToken((uint) type.MetadataToken);
				return DebugTypeStaticObject.Create(
					module,
					typeDefRef,
					null
					);

			// Every other element type becomes a simple description keyed by that element type.
			default:
				return new DebugTypeStaticSimple(
					debugger,
					corType
					);
			}
		}


		/// <summary>
		/// Shared placeholder whose class and runtime type are null and whose code-completion type
		/// is the error literal.
		/// </summary>
		public static readonly IDebugType None = new DebugTypeStaticNone();

		/// <summary>
		/// Used by the None placeholder, which needs no debugger, so the debugger field stays null.
		/// </summary>
		internal DebugTypeStatic()
			:
			base()
		{
			this.category = DebugTypeCategory.None;
		}

		internal DebugTypeStatic(
			Debugger debugger,
			DebugTypeCategory category
			)
			:
			base()
		{
			this.debugger = debugger;
			this.category = category;
		}


		public Debugger Debugger
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.debugger;
			}
		}

		public virtual uint GenericArgumentCount
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return 0;
			}
		}
		public virtual IDebugType GetGenericArgument(int index)
		{
			if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

			throw new ArgumentOutOfRangeException("index");
		}

		public DebugTypeCategory Category
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.category;
			}
		}

		public virtual bool IsSystemObject
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return false;
			}
		}

		private IDebugType baseType = null;
		public IDebugType BaseType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				// A type without a base class leaves the field null, so every read repeats the
				// lookup.
				if (this.baseType == null)
				{
					this.debugger.safeDispatcher.Invoke(delegate
					{
						if (!this.IsDisposed)
						{
							DebugClass baseCls = this.Class.BaseClass;
							if (baseCls != null)
							{
								IDebugType[] genArgsBase;
								// The base type is built with this type's own generic arguments,
								// in the same order, or with null when there are none.
								uint genArgsBaseCount = this.GenericArgumentCount;
								if (genArgsBaseCount == 0)
								{
									genArgsBase = null;
								}
								else
								{
									genArgsBase = new IDebugType[(int)genArgsBaseCount];
									for (int i = 0; i < genArgsBaseCount; i++)
									{
										genArgsBase[i] = this.GetGenericArgument(i);
									}
								}

								this.baseType = DebugTypeStaticObject.Create(
									baseCls.Module,
									baseCls.token,
									genArgsBase
									);
							}
						}
					}
					);
				}

				return this.baseType;
			}
		}

		public abstract bool IsValueType
		{
			get;
		}

		public abstract DebugClass Class
		{
			get;
		}

		public virtual uint Rank
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return 0;
			}
		}

		public abstract ITypeLiteral CodeCompletionType
		{
			get;
		}

		public abstract ICorDebugType ICDType
		{
			get;
		}


		public IDebugValue GetStaticFieldValue(
			DebugField field,
			DebugFrame frame
			)
		{
			if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

			var cls = this.Class; // Use the cached version.
			// Only non-generic classes yield a dynamic value bound to the class, frame and field;
			// for a generic class the method returns null.
			if (cls.GenericParameterCount == 0)
			{
				return new DebugValueDynamic(
					this.debugger,
					new DebugValueDynamic.NongenericClassStaticFieldValueProvider(
						this.Class,
						frame,
						field
						)
					);
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// These explicit interface members forward the disposal state from the base object.
		/// </summary>
		bool IDebugType.IsDisposing
		{
			get { return base.IsDisposing; }
		}

		bool IDebugType.IsDisposed
		{
			get { return base.IsDisposed; }
		}


		private class DebugTypeStaticNone : DebugTypeStatic
		{
			protected override void Dispose(bool disposing) {}

			public override bool IsValueType
			{
				get { return false; }
			}

			public override DebugClass Class
			{
				get { return null; }
			}

			public override ITypeLiteral CodeCompletionType
			{
				get { return DefaultTypeLiteralError.Instance; }
			}

			public override ICorDebugType ICDType
			{
				get { return null; }
			}
		}
	}
}
