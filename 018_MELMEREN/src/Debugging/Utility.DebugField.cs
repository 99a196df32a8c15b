using System;
using System.Reflection;
using System.Text;



namespace MELMEREN.Debugging
{
    /// <summary>
    /// Caches a field's token, owning class, index within that class, attributes and name, read
    /// once from metadata when the object is constructed.
    /// </summary>
    public sealed class DebugField : DebugBaseObject
    {
        internal readonly MetadataApi.mdToken token;

        readonly DebugClass cls;
        readonly uint classIndex;

        readonly FieldAttributes attr;
        readonly string name;

        internal DebugField(DebugClass cls, MetadataApi.mdToken fd, uint index)
        {
            // The owning class must be live, because its module's metadata is read right away in
            // this constructor.
            if (cls == null)
                throw new ArgumentNullException("cls");
            if (cls.IsDisposed)
                throw new ObjectDisposedException("cls");

            this.cls = cls;
            this.token = fd;
            this.classIndex = index;

            MetadataApi.mdToken mdClass;
            IntPtr sigBlob;
            uint cchName, cbSigBlob, cbValue;
            uint dwCPlusTypeFlag;
            IntPtr pValue;

            // First pass: a null buffer with size 0 only reports the name length, so the second
            // call can allocate the exact size.
            this.cls.Module.mdImport.GetFieldProps(
                                token,                      // [IN] The field for which to get props.
                                out mdClass,                // [OUT] Put field's class token here.
                                null,                       // [OUT] Put field's name here.
                                0,                          // [IN] Size of the name buffer.
                                out cchName,                // [OUT] Put actual size of name here.
                                out attr,                   // [OUT] Put flags here.
                                out sigBlob,                // [OUT] Put pointer to signature here.
                                out cbSigBlob,              // [OUT] Put size of signature here.
                                out dwCPlusTypeFlag,        // [OUT] Put CorElementType here.
                                out pValue,                 // [OUT] Put constant value here.
                                out cbValue                 // [OUT] Put size of constant value (string) here.
                            );

            StringBuilder nameTemp = new StringBuilder((int)cchName);
            this.cls.Module.mdImport.GetFieldProps(token, out mdClass, nameTemp, cchName, out cchName,
                    out attr, out sigBlob, out cbSigBlob, out dwCPlusTypeFlag, out pValue, out cbValue);
            this.name = nameTemp.ToString();
        }
        public string Name
        {
            get
            {
                // The values are cached, but every accessor still refuses to answer once this
                // object is disposed.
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

        public FieldAttributes Attributes
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return attr;
            }
        }
        public bool IsStatic
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(GetType().FullName);
                return (attr & FieldAttributes.Static) != 0;
            }
        }
    }
}
