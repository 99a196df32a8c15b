/*
 * Describes an array type by its rank and its element description. The class is always
 * System.Array from the runtime library, fetched once. The code-completion literal and the runtime
 * debugger type are built from the rank and from the element's own counterparts.
 */
using System;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	// Static array type information. Free from debugging session.
	internal sealed class DebugTypeStaticArray : DebugTypeStatic
	{
		private readonly uint rank;
		private readonly IDebugType elementType;

		internal DebugTypeStaticArray(
			Debugger debugger,
			uint rank,
			IDebugType elementType
			) : base(
				debugger,
				DebugTypeCategory.Array
				)
		{
			this.rank = rank;
			this.elementType = elementType;
		}


		public override bool IsValueType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return false;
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
					// Resolved once through the dispatcher and cached for later reads.
					this.debugger.safeDispatcher.Invoke(delegate
					{
						this.cls = this.debugger.GetClassFromRTL("System.Array");
					}
					);
				}

				return this.cls;
			}
		}

		public override uint Rank
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return this.rank;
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
					this.ccType = new DefaultTypeLiteralArray(
						(int)this.rank,
						this.elementType.CodeCompletionType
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
				// The app domain comes from the module of System.Array, and the runtime type
				// request is made against it.
				var icdAppDomain = cls.icdClass.GetModule().GetAssembly().GetAppDomain();

				// Rank 1 requests a single-dimensional, zero-based array type, and any other rank
				// a general array; the element's runtime type is built recursively.
				return ((ICorDebugAppDomain2)icdAppDomain).GetArrayOrPointerType(
					(this.rank == 1
						? CorElementType.SzArray
						: CorElementType.Array),
					this.rank,
					((IDebugTypeInternal)this.elementType).ICDType
					);
			}
		}
	}
}
