/*
 * Describes a primitive or built-in type by its CorElementType. The category is derived from the
 * element type in the constructor, and the matching runtime class is found lazily. The
 * code-completion literal and the runtime debugger type come from that element type or that class.
 */
using System;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	// Static simple type information (such as int, bool, char, etc.).
	// Free from debugging session.
	internal sealed class DebugTypeStaticSimple : DebugTypeStatic
	{
		private readonly CorElementType corType;

		internal DebugTypeStaticSimple(
			Debugger debugger,
			CorElementType corType
			)
			:
			base(
				debugger,
				corType.ToDebugTypeCategory()
				)
		{
			this.corType = corType;
		}


		public override bool IsValueType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				// String and Object are reference types; every other element type that reaches
				// here is reported as a value type.
				switch (this.corType)
				{
				case CorElementType.String:
				case CorElementType.Object:
					return false;

				default:
					return true;
				}
			}
		}

		public override bool IsSystemObject
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return ((this.category == DebugTypeCategory.Object)
					&& (this.corType == CorElementType.Object));
			}
		}

		private DebugClass cls = null;
		public override DebugClass Class
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				if (this.cls == null)
				{
					this.debugger.safeDispatcher.Invoke(delegate
					{
						if (!this.IsDisposed)
						{
							// Resolved once through the dispatcher from the element type; it stays
							// null if the instance was disposed first.
							this.cls = (this.corType.GetPrimitiveClass(this.debugger));
						}
					}
					);
				}

				return this.cls;
			}
		}

		private ITypeLiteral ccType = null;
		public override ITypeLiteral CodeCompletionType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				if (this.ccType == null)
				{
					this.debugger.safeDispatcher.Invoke(delegate
					{
						if (!this.IsDisposed)
						{
							this.ccType = this.corType.BuildTypeLiteral();
							// When the element type has no built-in literal, the name of its
							// runtime class is used, with no generic arguments.
							if (this.ccType == null)
							{
								this.ccType = new DefaultTypeLiteralName(
									this.Class.GetTypeName(null)
									);
							}
						}
					}
					);
				}

				return this.ccType;
			}
		}

		public override ICorDebugType ICDType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				var cls = this.Class;
				// A simple type has no generic arguments, so the parameterized type is requested
				// with a count of 0 and a null array.
				return ((ICorDebugClass2)cls.icdClass).GetParameterizedType(
					(cls.IsValueType
						? CorElementType.ValueType
						: CorElementType.Class),
					0,
					null
					);
			}
		}
	}
}
