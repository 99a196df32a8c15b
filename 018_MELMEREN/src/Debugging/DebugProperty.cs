using System;
using System.Reflection;
using System.Text;
using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;

namespace MELMEREN.Debugging
{
    /// <summary>
    /// A property declared by a class of the debuggee, read from the module's metadata: its name,
    /// its getter, and whether it is static or an indexer.
    /// </summary>
    [CLSCompliant(false)]
    public sealed class DebugProperty : DebugBaseObject
    {
        internal readonly mdToken token;

        readonly DebugClass cls;
        readonly uint classIndex;
        readonly string name;
        readonly mdToken getter;
        readonly bool isStatic;
        readonly bool isIndexer;

        internal DebugProperty(DebugClass cls, mdToken property, uint index)
        {
            if (cls == null)
                throw new ArgumentNullException("cls");
            if (cls.IsDisposed)
                throw new ObjectDisposedException("cls");

            this.cls = cls;
            this.token = property;
            this.classIndex = index;

            IMetaDataImport2 mdImport = cls.Module.mdImport;
            mdToken mdClass, setter;
            PropertyAttributes attr;
            IntPtr sigBlob, pValue;
            uint cchName, cbSigBlob, cchValue, cOther;
            CorElementType valueType;

            // First pass: a null buffer with size 0 only reports the name length.
            mdImport.GetPropertyProps(property, out mdClass, null, 0, out cchName, out attr,
                out sigBlob, out cbSigBlob, out valueType, out pValue, out cchValue,
                out setter, out this.getter, null, 0, out cOther);
            StringBuilder nameTemp = new StringBuilder((int)cchName);
            mdImport.GetPropertyProps(property, out mdClass, nameTemp, cchName, out cchName, out attr,
                out sigBlob, out cbSigBlob, out valueType, out pValue, out cchValue,
                out setter, out this.getter, null, 0, out cOther);
            this.name = nameTemp.ToString();

            // The property signature is its calling convention byte (HASTHIS for instance
            // properties) followed by the parameter count: an indexer has parameters.
            CorBlobReader reader = new CorBlobReader(sigBlob, cbSigBlob);
            const int HASTHIS = 0x20;
            this.isStatic = (reader.ReadByte() & HASTHIS) == 0;
            this.isIndexer = reader.ReadCompressed() > 0;
        }

        public string Name
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return name;
            }
        }

        public DebugClass Class
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return cls;
            }
        }

        public bool IsStatic
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return isStatic;
            }
        }

        /// <summary>
        /// Gets whether the property takes parameters (an indexer).
        /// </summary>
        public bool IsIndexer
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return isIndexer;
            }
        }

        public bool HasGetter
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return getter.RID != 0;
            }
        }

        /// <summary>
        /// Gets the metadata attributes of the getter (its accessibility among them), read from
        /// the module's metadata.
        /// </summary>
        public MethodAttributes GetterAttributes
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                if (!HasGetter)
                    throw new InvalidOperationException("The property has no getter.");
                mdToken mdClass;
                uint cchName, cbSigBlob, codeRVA, implFlags;
                MethodAttributes attributes;
                IntPtr sigBlob;
                cls.Module.mdImport.GetMethodProps(getter, out mdClass, null, 0, out cchName, out attributes,
                    out sigBlob, out cbSigBlob, out codeRVA, out implFlags);
                return attributes;
            }
        }

        /// <summary>
        /// Gets the getter's function of the debugging services.
        /// </summary>
        internal ICorDebugFunction GetGetter()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().FullName);
            if (!HasGetter)
                throw new InvalidOperationException("The property has no getter.");
            return cls.Module.icdModule.GetFunctionFromToken(getter);
        }
    }
}
