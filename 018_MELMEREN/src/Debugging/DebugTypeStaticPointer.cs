using System;

using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	// Static pointer type information. Free from debugging session.
	internal sealed class DebugTypeStaticPointer : DebugTypeStatic
	{
		private readonly IDebugType type;

		internal DebugTypeStaticPointer(
			Debugger debugger,
			IDebugType type
			)
			:
			base(
				debugger,
				DebugTypeCategory.Pointer
				)
		{
			this.type = type;
		}


		public override bool IsValueType
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return true;
			}
		}

		public override DebugClass Class
		{
			get
			{
				if (this.IsDisposed) throw new ObjectDisposedException(this.GetType().FullName);

				return null;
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
					this.ccType = new DefaultTypeLiteralPointer(
						this.type.CodeCompletionType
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

				// The pointer itself has no class; take the app domain from the pointed-to type, or
				// from the runtime library when that is a pointer too.
				var cls = this.type.Class ?? this.debugger.GetClassFromRTL("System.Object");
				var icdAppDomain = cls.icdClass.GetModule().GetAssembly().GetAppDomain();

				return ((ICorDebugAppDomain2)icdAppDomain).GetArrayOrPointerType(
					CorElementType.Ptr,
					0,
					((IDebugTypeInternal)this.type).ICDType
					);
			}
		}
	}
}
