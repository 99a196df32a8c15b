using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// A module loaded in the debuggee, with its metadata and symbols when they can be read, and the
	/// classes, methods and documents of it that the debugger has met.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class DebugModule : DebugBaseObject, IComWrapper<ICorDebugModule>
	{
		private readonly Debugger debugger;
		private readonly string name;
		private readonly ulong baseAddress;
		private readonly uint size;

		internal ICorDebugModule icdModule;
		internal IMetaDataImport2 mdImport;
		internal ISymUnmanagedReader symReader;

		private readonly WeakMapTable<DebugClass, ICorDebugClass> classes = new WeakMapTable<DebugClass, ICorDebugClass>();
		private readonly WeakMapTable<DebugMethod, ICorDebugFunction> methods = new WeakMapTable<DebugMethod, ICorDebugFunction>();
		private readonly MapTable<DebugDocument, ISymUnmanagedDocument> documents = new MapTable<DebugDocument, ISymUnmanagedDocument>();

		/// <summary>
		/// Reads the module's name, base address and metadata. A module whose metadata the
		/// debugging services cannot give has no <see cref="mdImport"/>; symbols come only with
		/// metadata, and this host has no symbol binder, so <see cref="HasDebugInfo"/> is then false.
		/// </summary>
		internal DebugModule(Debugger debugger, ICorDebugModule icdModule)
		{
			if (debugger == null) throw new ArgumentNullException("debugger");
			if (icdModule == null) throw new ArgumentNullException("icdModule");

			this.debugger = debugger;
			this.icdModule = icdModule;

			uint length;
			icdModule.GetName(0, out length, null);
			StringBuilder sbName = new StringBuilder((int)length);
			icdModule.GetName(length, out length, sbName);
			this.name = sbName.ToString();
			this.baseAddress = icdModule.GetBaseAddress();
			this.size = icdModule.GetSize();

			try
			{
				Guid iid = Guids.IID_IMetaDataImport2;
				this.mdImport = (IMetaDataImport2)icdModule.GetMetaDataInterface(ref iid);
			}
			catch (COMException)
			{
				this.mdImport = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.documents.Dispose();
				this.methods.Dispose();
				this.classes.Dispose();
			}
			this.symReader = null;
			this.mdImport = null;
			this.icdModule = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the <see cref="Debugger"/>.
		/// </summary>
		public Debugger Debugger
		{
			get { return this.debugger; }
		}

		/// <summary>
		/// Gets the module's file name.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Gets the address the module is loaded at.
		/// </summary>
		public ulong BaseAddress
		{
			get { return this.baseAddress; }
		}

		/// <summary>
		/// Gets the size of the module in bytes.
		/// </summary>
		public uint Size
		{
			get { return this.size; }
		}

		/// <summary>
		/// Gets whether the module's symbols were read, so that breakpoints and stepping by source
		/// line work in it.
		/// </summary>
		public bool HasDebugInfo
		{
			get { return this.symReader != null; }
		}

		/// <summary>
		/// Gets the class of a TypeDef token of this module.
		/// </summary>
		public DebugClass GetClass(mdToken typeDef)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

			return GetClass(this.icdModule.GetClassFromToken(typeDef));
		}

		internal DebugClass GetClass(ICorDebugClass icdClass)
		{
			lock (this.classes.SyncRoot)
			{
				DebugClass cls = this.classes[icdClass];
				if (cls == null)
				{
					cls = new DebugClass(this, icdClass);
					this.classes.Add(cls);
				}
				return cls;
			}
		}

		/// <summary>
		/// Gets the method of a function of this module.
		/// </summary>
		public DebugMethod GetMethod(ICorDebugFunction icdFunction)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (icdFunction == null) throw new ArgumentNullException("icdFunction");

			lock (this.methods.SyncRoot)
			{
				DebugMethod method = this.methods[icdFunction];
				if (method == null)
				{
					method = new DebugMethod(this, icdFunction);
					this.methods.Add(method);
				}
				return method;
			}
		}

		/// <summary>
		/// Gets the document of a symbol document of this module; a document met for the first time
		/// is announced through <see cref="MELMEREN.Debugging.Debugger.LoadDebugDocument"/>.
		/// </summary>
		public DebugDocument GetDocument(ISymUnmanagedDocument isuDoc)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (isuDoc == null) throw new ArgumentNullException("isuDoc");

			DebugDocument doc;
			lock (this.documents.SyncRoot)
			{
				if (this.documents.Contains(isuDoc)) return this.documents[isuDoc];
				doc = new DebugDocument(this, isuDoc);
				this.documents.Add(doc);
			}
			this.debugger.OnLoadDebugDocument(doc);
			return doc;
		}

		ICorDebugModule IComWrapper<ICorDebugModule>.ComObject
		{
			get { return this.icdModule; }
		}
	}
}
