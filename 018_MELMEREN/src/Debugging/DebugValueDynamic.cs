/*
 * Presents a debuggee value as an IDebugValue. When a raw ICorDebugValue arrives, the class keeps
 * it, follows references and unwraps boxes to reach the inner value, and picks a Wrapper subclass
 * by element type to answer primitive, string, array or object queries. Public members check
 * disposal, refresh through CheckDynamicObject and delegate to the current wrapper. Derived values
 * such as the value's type, array element type, array elements and instance fields are created
 * lazily as new dynamic objects whose providers read back through the owner's current wrapper.
 * ToString and property getters run in the debuggee through EvaluateFunctionCall, with the raw
 * value as the instance.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Text;
using System.Runtime.InteropServices;
using MELMEREN.MetadataApi;
using MELMEREN.CorDebugApi;

namespace MELMEREN.Debugging
{
    // IDebugValueXXX

    internal class DebugValueDynamic : DebugDynamicObject<ICorDebugValue, DebugValueStatus>, IDebugValue
    {

        /// <summary>
        /// The value exactly as received, before any dereferencing or unboxing. It is passed as the
        /// instance argument to function evaluation, and it supplies the element type and exact
        /// type when icdValue is null, as for a null reference.
        /// </summary>
        private ICorDebugValue icdValue0;

        /// <summary>
        /// The value after following all references and unwrapping all boxes. It is null when
        /// nothing was received, when a reference was null, or when dereferencing failed.
        /// </summary>
        private ICorDebugValue icdValue;

        /// <summary>
        /// Status handed in with the latest value. It is stored as given and is not derived from
        /// the value.
        /// </summary>
        private DebugValueStatus status;

        /// <summary>
        /// Category-specific view of icdValue. It is null only when no value was received at all,
        /// which is the case where CheckWrapper(true) throws. A null reference still gets a wrapper
        /// whose inner value is null.
        /// </summary>
        private Wrapper wrapper;

        /// <summary>
        /// Created on first use of ValueType and then reused. Its provider reads the exact type
        /// from this object on each request, so the cached type object does not pin one particular
        /// value.
        /// </summary>
        private DebugTypeDynamic valueType;

        // may return false and set value to null if value was invalidated

        protected static bool Dereference(ref ICorDebugValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            ICorDebugReferenceValue refValue;
            // A reference can point to another reference, so each pass removes one level until a
            // non-reference value remains. A null reference ends the loop with value set to null
            // and still returns true. False is returned only when Dereference throws a
            // COMException.
            while ((refValue = value as ICorDebugReferenceValue) != null)
            {
                if (refValue.IsNull())
                {
                    value = null;
                    break;
                }
                try
                {
                    value = refValue.Dereference();
                }
                catch (COMException)
                {
                    // The failed reference is treated like a null one. OnNewDynamicObject ignores
                    // the return value, so both cases lead to a wrapper with a null inner value.
                    value = null;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the base is initialized here. All value fields stay null and are set only in
        /// OnNewDynamicObject.
        /// </summary>
        internal DebugValueDynamic(Debugger debugger, IDynamicObjectProvider dynamicObjectProvider)
            : base(debugger, dynamicObjectProvider)
        {
        }

        /// <summary>
        /// Throws after disposal instead of returning the shared debugger reference.
        /// </summary>
        public Debugger Debugger
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }
                return debugger;
            }
        }

        /// <summary>
        /// CheckWrapper(false) runs the disposal check and CheckDynamicObject first, so the
        /// returned status belongs to the current value. A missing wrapper is not treated as an
        /// error here.
        /// </summary>
        public DebugValueStatus Status
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }
                CheckWrapper(false);
                return status;
            }
        }

        /// <summary>
        /// None means no value was received at all. A null string, array or object still reports
        /// its category, because CreateWrapper builds the matching wrapper from the raw value's
        /// element type even when the inner value is null.
        /// </summary>
        public virtual DebugTypeCategory Category
        {
            get
            {
                Wrapper wrapper = CheckWrapper(false);
                if (wrapper == null)
                {
                    return DebugTypeCategory.None;
                }
                return wrapper.Category;
            }
        }

        /// <summary>
        /// Throws DebugStateException when no wrapper exists. Primitive wrappers always report
        /// false because they keep the base default.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return CheckWrapper(true).IsNull;
            }
        }

        /// <summary>
        /// The null check runs outside the dispatched delegate, so the type object is built on the
        /// first call and returned from the cache afterwards. CheckDynamicObject runs before the
        /// check, matching the other accessors.
        /// </summary>
        public IDebugType ValueType
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }
                CheckDynamicObject();
                if (valueType == null)
                {
                    this.debugger.safeDispatcher.Invoke(delegate()
                    {
                        this.valueType = new DebugTypeDynamic(debugger, new ValueTypeObjectProvider(this));
                    });
                }
                return valueType;
            }
        }

        public virtual string FormatValue()
        {
            Wrapper wrapper = CheckWrapper(false);
            if (wrapper == null)
            {
                return "<none>";
            }
            string text = wrapper.FormatValue();
            if (text != null)
            {
                return text;
            }
            if (wrapper.IsNull)
            {
                return "null";
            }
            IDebugType type = this.ValueType;
            return debugger.FormatTypeLiteral(type.CodeCompletionType);
        }

        /// <summary>
        /// Starts at the exact type and walks through BaseType until some class declares ToString
        /// with toStringSig, stopping before System.Object. A match is invoked through the frame's
        /// thread with the raw value as the instance. Without a match, the formatted type literal
        /// is returned as a static string value, so the result is never an evaluation of
        /// Object.ToString.
        /// </summary>
        public DebugValueResult EvaluateToString(DebugFrame frame)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            if (frame == null)
            {
                throw new ArgumentNullException("frame");
            }
            if (frame.IsDisposed)
            {
                throw new ObjectDisposedException("frame");
            }
            // Without a debugger there is nothing to dispatch to, so null is returned instead of a
            // DebugValueResult.
            if (debugger == null)
            {
                return null;
            }
            return debugger.safeDispatcher.Invoke(delegate()
            {
                // The frame is checked again inside the delegate, so the state seen by the
                // evaluation is the one current when the delegate runs.
                if (frame.IsDisposed)
                {
                    throw new ObjectDisposedException("frame");
                }
                CheckDynamicObject();
                // Only non-null values in the Object category can have ToString evaluated.
                // Primitives, strings, arrays and null references get NotApplicable without any
                // debuggee call.
                if (this.Category != DebugTypeCategory.Object || this.IsNull)
                {
                    return new DebugValueResult(DebugValueStatus.NotApplicable);
                }
                IDebugType type = this.ValueType;
                mdToken mdmethod = mdToken.mdMethodDefNil;
                for (; type != null; type = type.BaseType)
                {
                    // Reaching System.Object clears type, so the check below fails and the
                    // type-literal fallback runs instead of an evaluation.
                    if (type.IsSystemObject)
                    {
                        type = null;
                        break;
                    }
                    // A missing method is reported as a COMException, and the catch moves on to
                    // the base type. The first class in the chain that declares a match wins. For
                    // example, if Derived extends Base and only Base overrides ToString, the
                    // lookup on Derived throws and Base's token is used.
                    try
                    {
                        DebugClass cls = type.Class;
                        mdToken ptkMethod;
                        cls.Module.mdImport.FindMethod(
                            cls.token,
                            "ToString",
                            DebugValueDynamic.toStringSig,
                            (uint)DebugValueDynamic.toStringSig.Length,
                            out ptkMethod);
                        mdmethod = ptkMethod;
                        break;
                    }
                    catch (COMException)
                    {
                        continue; // no such method
                    }
                }
                // type is null when the chain was exhausted or System.Object was reached. The
                // token check also rejects a nil token returned without an exception.
                if (type != null && mdmethod.IsNonNil(CorTokenType.mdtMethodDef))
                {
                    ICorDebugFunction icdFunction = type.Class.Module.icdModule.GetFunctionFromToken(mdmethod);

                    // explicit generic parameters

                    ICorDebugType[] icdTypeArgs;
                    // Type arguments come from the type where ToString was found, not necessarily
                    // the value's exact type. A class with two generic arguments gives a
                    // two-element array of their ICDType values, and a non-generic class passes
                    // null.
                    uint argCount = type.GenericArgumentCount;
                    if (argCount > 0)
                    {
                        icdTypeArgs = new ICorDebugType[argCount];
                        for (int i = 0; i < argCount; i++)
                        {
                            icdTypeArgs[i] = ((IDebugTypeInternal)type.GetGenericArgument(i)).ICDType;
                        }
                    }
                    else
                    {
                        icdTypeArgs = null;
                    }
                    // The raw value, before dereferencing or unboxing, is passed as the instance,
                    // so the evaluation receives the reference or box as it was held.
                    ICorDebugValue icdValueThis = icdValue0;
                    return frame.thread.EvaluateFunctionCall(icdFunction, icdTypeArgs, false, new ICorDebugValue[] { icdValueThis });
                }

                // Used when no override was found. The type literal is wrapped as a static string
                // result, so callers still get an OK-style value rather than NotApplicable.
                return new DebugValueResult(new DebugValueStatic(debugger, typeof(string), debugger.FormatTypeLiteral(this.ValueType.CodeCompletionType)));
            });

        }

        /// <summary>
        /// Searches the base chain, starting at the value's exact type, for the type whose class is
        /// the property's declaring class. It then calls the getter with that type's generic
        /// arguments and the raw value as the only argument. Argument checks run both before and
        /// inside the dispatched delegate.
        /// </summary>
        public DebugValueResult EvaluatePropertyGetter(DebugProperty property, DebugFrame frame)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }
            if (frame == null)
            {
                throw new ArgumentNullException("frame");
            }
            if (property.IsDisposed)
            {
                throw new ObjectDisposedException("property");
            }
            if (frame.IsDisposed)
            {
                throw new ObjectDisposedException("frame");
            }
            return debugger.safeDispatcher.Invoke(delegate()
            {
                if (property.IsDisposed)
                {
                    throw new ObjectDisposedException("property");
                }
                // The call below passes exactly one argument, the instance. For that reason static
                // properties, indexers and properties without a getter are rejected with
                // ArgumentException.
                if (property.IsStatic)
                {
                    throw new ArgumentException("property must be an instance property", "property");
                }
                if (property.IsIndexer)
                {
                    throw new ArgumentException("property must not be an indexer", "property");
                }
                if (!property.HasGetter)
                {
                    throw new ArgumentException("property must have a getter", "property");
                }
                if (frame.IsDisposed)
                {
                    throw new ObjectDisposedException("frame");
                }
                CheckDynamicObject();
                if (this.Category != DebugTypeCategory.Object || this.IsNull)
                {
                    return new DebugValueResult(DebugValueStatus.NotApplicable);
                }
                DebugClass cls = property.Class;
                IDebugType type = this.ValueType;
                // Classes are matched by reference identity. If the property's class never appears
                // in the chain, for example a property of an unrelated type, the loop ends with
                // null and NotApplicable is returned.
                while (type != null)
                {
                    if (type.Class == cls)
                    {
                        break;
                    }
                    type = type.BaseType;
                }
                if (type == null)
                {
                    return new DebugValueResult(DebugValueStatus.NotApplicable);
                }

                // explicit generic parameters

                ICorDebugType[] icdTypeArgs;
                // As in EvaluateToString, the generic arguments come from the matched declaring
                // type. A non-generic declaring type passes null.
                uint argCount = type.GenericArgumentCount;
                if (argCount > 0)
                {
                    icdTypeArgs = new ICorDebugType[argCount];
                    for (int i = 0; i < argCount; i++)
                    {
                        icdTypeArgs[i] = ((IDebugTypeInternal)type.GetGenericArgument(i)).ICDType;
                    }
                }
                else
                {
                    icdTypeArgs = null;
                }

                ICorDebugValue icdValueThis = this.icdValue0;
                return frame.thread.EvaluateFunctionCall(property.GetGetter(), icdTypeArgs, false, new ICorDebugValue[] { icdValueThis });
            });
        }

        /// <summary>
        /// These accessors all go through CheckWrapper(true) and forward to the current wrapper. A
        /// wrapper of the wrong category throws InvalidOperationException from the Wrapper
        /// defaults, for example asking a string for its array rank. A null string or array wrapper
        /// also throws for data queries.
        /// </summary>
        public Type GetPrimitiveType()
        {
            return CheckWrapper(true).GetPrimitiveType();
        }

        public object GetPrimitiveValue()
        {
            return CheckWrapper(true).GetPrimitiveValue();
        }

        /// <summary>
        /// T must be exactly the wrapper's primitive type, with no widening. For example, asking
        /// for long on an Int32 value throws InvalidOperationException. When the types match, the
        /// boxed snapshot is unboxed directly.
        /// </summary>
        public T GetPrimitiveValue<T>() where T : struct
        {
            Wrapper wrapper = CheckWrapper(true);
            if (typeof(T) != wrapper.GetPrimitiveType())
            {
                throw new InvalidOperationException();

            }
            return (T)wrapper.GetPrimitiveValue();
        }

        public int GetStringLength()
        {
            return CheckWrapper(true).GetStringLength();
        }

        public string GetStringValue()
        {
            return CheckWrapper(true).GetStringValue();
        }

        public UInt32 GetArrayCount()
        {
            return CheckWrapper(true).GetArrayCount();
        }

        public UInt32 GetArrayRank()
        {
            return CheckWrapper(true).GetArrayRank();
        }

        public UInt32 GetArrayDimension(UInt32 dim)
        {
            return CheckWrapper(true).GetArrayDimension(dim);
        }

        public bool HasArrayBaseIndicies
        {
            get
            {
                return CheckWrapper(true).HasArrayBaseIndicies;
            }
        }

        public UInt32 GetArrayBaseIndex(UInt32 dim)
        {
            return CheckWrapper(true).GetArrayBaseIndex(dim);
        }

        public IDebugType GetArrayElementType()
        {
            return CheckWrapper(true).GetArrayElementType();
        }

        public IDebugValue GetArrayElement(UInt32 pos)
        {
            return CheckWrapper(true).GetArrayElement(pos);
        }

        public IDebugValue GetArrayElement(UInt32[] indices)
        {
            return CheckWrapper(true).GetArrayElement(indices);
        }

        public IDebugValue GetObjectFieldValue(DebugField field)
        {
            return CheckWrapper(true).GetObjectFieldValue(field);
        }

        /// <summary>
        /// Stores the raw value and status first, then strips references and boxes. There are three
        /// outcomes: a null input clears both the value and the wrapper; a null or failed reference
        /// keeps a wrapper of the raw value's kind with a null inner value; otherwise the wrapper
        /// is built over the fully unwrapped value.
        /// </summary>
        internal override void OnNewDynamicObject(ICorDebugValue newDynamicObject, DebugValueStatus status)
        {
            this.icdValue0 = newDynamicObject;
            this.status = status;
            if (newDynamicObject != null)
            {
                Dereference(ref newDynamicObject);
                if (newDynamicObject != null)
                {
                    // box

                    ICorDebugBoxValue box;
                    // Boxes are unwrapped in a loop until a non-box remains. For example, an int
                    // held in an object variable ends up as its generic value and gets a primitive
                    // wrapper rather than an object wrapper.
                    while ((box = newDynamicObject as ICorDebugBoxValue) != null)
                    {
                        newDynamicObject = box.GetObject();
                    }

                    this.icdValue = newDynamicObject;
                    this.wrapper = CreateWrapper(newDynamicObject);
                    return;
                }
                icdValue = null;
                wrapper = CreateWrapper(null);
            }
            else
            {
                icdValue = null;
                wrapper = null;
            }
        }

        /// <summary>
        /// The element type comes from the unwrapped value, or from icdValue0 when that is null, so
        /// a null reference still selects the wrapper of its declared kind. Each case casts to the
        /// interface its wrapper reads. Element types without a case throw
        /// InvalidOperationException with the type in the message.
        /// </summary>
        private Wrapper CreateWrapper(ICorDebugValue icdValue)
        {
            CorElementType type = (icdValue ?? this.icdValue0).GetType();
            switch (type)
            {
                case CorElementType.Boolean:
                    {
                        return new WrapperPrimitive<bool>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.Char:
                    {
                        return new WrapperPrimitive<Char>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.I1:
                    {
                        return new WrapperPrimitive<sbyte>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.U1:
                    {
                        return new WrapperPrimitive<byte>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.I2:
                    {
                        return new WrapperPrimitive<short>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.U2:
                    {
                        return new WrapperPrimitive<ushort>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.I4:
                    {
                        return new WrapperPrimitive<Int32>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.U4:
                    {
                        return new WrapperPrimitive<UInt32>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.I8:
                    {
                        return new WrapperPrimitive<Int64>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.U8:
                    {
                        return new WrapperPrimitive<UInt64>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.I:
                    {
                        return new WrapperPrimitive<IntPtr>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.U:
                    {
                        return new WrapperPrimitive<UIntPtr>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.R4:
                    {
                        return new WrapperPrimitive<Single>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.R8:
                    {
                        return new WrapperPrimitive<Double>(this, (ICorDebugGenericValue)icdValue);
                    }
                case CorElementType.String:
                    {
                        return new WrapperString(this, (ICorDebugStringValue)icdValue);
                    }
                case CorElementType.Array:
                case CorElementType.SzArray:
                    {
                        return new WrapperArray(this, (ICorDebugArrayValue)icdValue);
                    }
                // Structs, classes and Object share WrapperObject, so value types also get
                // ToString evaluation, property getters and instance field access.
                case CorElementType.ValueType:
                case CorElementType.Class:
                case CorElementType.Object:
                    {
                        return new WrapperObject(this, (ICorDebugObjectValue)icdValue);
                    }
                default:
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "CorElementType '{0}' not implemented", type));
            }
        }

        /// <summary>
        /// The order matters: disposal is checked first, then CheckDynamicObject refreshes the
        /// value, then the wrapper is tested. With throwIfNoWrapper false, a null return means no
        /// value was received, and callers must handle it themselves.
        /// </summary>
        private Wrapper CheckWrapper(bool throwIfNoWrapper)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
            CheckDynamicObject();
            if (wrapper == null)
            {
                if (throwIfNoWrapper)
                {
                    throw new DebugStateException("No object wrapper present.");
                }
            }
            return wrapper;
        }

        bool IDebugValue.IsDisposing
        {
            get { return IsDisposing; }
        }

        bool IDebugValue.IsDisposed
        {
            get { return IsDisposed; }
        }

        /// <summary>
        /// Metadata signature that FindMethod matches when looking up ToString; its length is
        /// passed alongside it.
        /// </summary>
        private static readonly byte[] toStringSig = new byte[]
        {
            0x20, 0x00, 0x0E
        };

        /// <summary>
        /// Each query's base behavior either throws InvalidOperationException or returns a neutral
        /// value. A subclass overrides only the operations of its own category, so category
        /// mismatches surface as InvalidOperationException.
        /// </summary>
        private abstract class Wrapper
        {

            // IDebugValueXXX

            public abstract DebugTypeCategory Category { get; }

            // Object

            public virtual ICorDebugType ICDType
            {
                get
                {
                    return null;
                }
            }

            // ValueType
            // Reference

            public virtual bool IsNull
            {
                get
                {
                    return false;
                }
            }

            // Primitive

            public virtual Type GetPrimitiveType()
            {
                throw new InvalidOperationException();
            }

            public virtual object GetPrimitiveValue()
            {
                throw new InvalidOperationException();
            }

            public virtual int GetStringLength()
            {
                throw new InvalidOperationException();
            }

            public virtual string GetStringValue()
            {
                throw new InvalidOperationException();
            }

            public virtual uint GetArrayCount()
            {
                throw new InvalidOperationException();
            }

            public virtual uint GetArrayRank()
            {
                throw new InvalidOperationException();
            }

            public virtual uint GetArrayDimension(uint dim)
            {
                throw new InvalidOperationException();
            }

            public virtual bool HasArrayBaseIndicies
            {
                get
                {
                    throw new InvalidOperationException();
                }
            }

            public virtual uint GetArrayBaseIndex(uint dim)
            {
                throw new InvalidOperationException();
            }

            public virtual IDebugType GetArrayElementType()
            {
                throw new InvalidOperationException();
            }

            public virtual IDebugValue GetArrayElement(uint pos)
            {
                throw new InvalidOperationException();
            }

            public virtual IDebugValue GetArrayElement(uint[] indices)
            {
                throw new InvalidOperationException();
            }

            public virtual IDebugValue GetObjectFieldValue(DebugField field)
            {
                throw new InvalidOperationException();
            }

            /// <summary>
            /// A null result tells DebugValueDynamic.FormatValue to apply its own fallbacks.
            /// </summary>
            public virtual string FormatValue()
            {
                return null;
            }
        }

        private abstract class WrapperBase : Wrapper
        {
            protected readonly DebugValueDynamic Owner;

            public WrapperBase(DebugValueDynamic owner)
            {
                this.Owner = owner;
            }
        }

        /// <summary>
        /// The value is read once at construction, and later calls return this snapshot. GetValue
        /// copies raw bytes to an address, so a one-element array is pinned to keep its address
        /// fixed during the copy and freed in finally. For T of Int32, four bytes land in
        /// values[0].
        /// </summary>
        private class WrapperPrimitive<T> : WrapperBase where T : struct
        {

            private readonly ICorDebugGenericValue icdValue;

            private readonly T value;

            public WrapperPrimitive(DebugValueDynamic owner, ICorDebugGenericValue icdValue)
                : base(owner)
            {
                this.icdValue = icdValue;
                T[] values = new T[1];
                GCHandle handle = GCHandle.Alloc(values, GCHandleType.Pinned);
                try
                {
                    this.icdValue.GetValue(handle.AddrOfPinnedObject());
                }
                finally
                {
                    handle.Free();
                }
                this.value = values[0];
            }

            public override DebugTypeCategory Category
            {
                get
                {
                    return DebugTypeCategory.Primitive;
                }
            }

            public override Type GetPrimitiveType()
            {
                return typeof(T);
            }

            public override object GetPrimitiveValue()
            {
                return value;
            }

            public override string FormatValue()
            {
                // Formatting goes through the debugger, so the display rules for primitive values
                // live there.
                return Owner.debugger.FormatValue(value);
            }
        }

        private class WrapperString : WrapperBase
        {
            private readonly ICorDebugStringValue icdValue;

            private readonly string value;

            /// <summary>
            /// A null inner value leaves value unset and IsNull true. Otherwise one extra character
            /// is allowed for the terminator written by GetString. For example, a three-character
            /// string reports length 3 and gets a buffer of capacity 4; the returned length is
            /// written back into the local and not used again.
            /// </summary>
            public WrapperString(DebugValueDynamic owner, ICorDebugStringValue icdValue)
                : base(owner)
            {
                this.icdValue = icdValue;
                if (icdValue != null)
                {
                    uint lengthPlusZeroTerminator = this.icdValue.GetLength() + 1;
                    StringBuilder builder = new StringBuilder((int)lengthPlusZeroTerminator);
                    this.icdValue.GetString(lengthPlusZeroTerminator, out lengthPlusZeroTerminator, builder);
                    this.value = builder.ToString();
                }
            }

            public override DebugTypeCategory Category
            {
                get
                {
                    return DebugTypeCategory.String;
                }
            }

            public override bool IsNull
            {
                get
                {
                    return icdValue == null;
                }
            }

            /// <summary>
            /// Returns the length of the cached managed string, read at construction, without
            /// calling into the debuggee again.
            /// </summary>
            public override int GetStringLength()
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                return value.Length;
            }

            public override string GetStringValue()
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                return value;
            }

            /// <summary>
            /// A null string is shown as the literal "null". Other strings go through the
            /// debugger's formatter.
            /// </summary>
            public override string FormatValue()
            {
                if (icdValue == null)
                {
                    return "null";
                }
                return Owner.debugger.FormatValue(value);
            }
        }

        private class WrapperArray : WrapperBase
        {
            private readonly ICorDebugArrayValue icdValue;

            private readonly uint count;

            private readonly uint rank;

            private readonly uint[] dims;

            private readonly bool hasBaseIndicies;

            private readonly uint[] baseIndicies;

            private IDebugType elementType;

            /// <summary>
            /// Caches count, rank, dimensions and base indices at construction. Count is the total
            /// number of elements: a 2 by 3 array gives count 6, rank 2 and dims {2, 3}. Without
            /// base indices the cached array is the shared empty array.
            /// </summary>
            public WrapperArray(DebugValueDynamic owner, ICorDebugArrayValue icdValue)
                : base(owner)
            {
                this.icdValue = icdValue;
                if (this.icdValue != null)
                {
                    this.count = this.icdValue.GetCount();
                    this.rank = this.icdValue.GetRank();
                    this.dims = new uint[this.rank];
                    this.icdValue.GetDimensions(this.rank, this.dims);
                    this.hasBaseIndicies = this.icdValue.HasBaseIndicies();
                    if (this.hasBaseIndicies)
                    {
                        this.baseIndicies = new uint[this.rank];
                        this.icdValue.GetBaseIndicies(this.rank, this.baseIndicies);
                    }
                    else
                    {
                        baseIndicies = EmptyUInt32Array;
                    }
                }
            }

            private static readonly uint[] EmptyUInt32Array = new uint[0];

            public override DebugTypeCategory Category
            {
                get
                {
                    return DebugTypeCategory.Array;
                }
            }

            public override bool IsNull
            {
                get
                {
                    return icdValue == null;
                }
            }

            public override uint GetArrayCount()
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                return count;
            }

            public override uint GetArrayRank()
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                return rank;
            }

            public override uint GetArrayDimension(uint dim)
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                // dim is used as an index directly, so values at or above rank raise the array's
                // own IndexOutOfRangeException.
                return dims[dim];
            }

            public override bool HasArrayBaseIndicies
            {
                get
                {
                    if (icdValue == null)
                    {
                        throw new InvalidOperationException();
                    }
                    return hasBaseIndicies;
                }
            }

            public override uint GetArrayBaseIndex(uint dim)
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                return baseIndicies[dim];
            }

            /// <summary>
            /// Reads through the owner's current wrapper on every request, so the element type
            /// follows the owner's value. It returns null when the owner no longer holds a non-null
            /// array. The element type is the first type parameter of the array's exact type.
            /// </summary>
            private class ArrayElementTypeObjectProvider : DebugDynamicObject<ICorDebugType, object>.IDynamicObjectProvider
            {
                private readonly DebugValueDynamic value;

                public ArrayElementTypeObjectProvider(DebugValueDynamic value)
                {
                    this.value = value;
                }

                public AccuracyRoot AccuracyRoot
                {
                    get
                    {
                        return value.AccuracyRoot;
                    }
                }
                
                public ICorDebugType GetObject(out object status)
                {
                    status = null;
                    value.CheckDynamicObject();
                    WrapperArray wrapper = value.wrapper as WrapperArray;
                    if (wrapper == null)
                    {
                        return null;
                    }
                    ICorDebugValue icdValue = wrapper.icdValue;
                    if (icdValue == null)
                    {
                        return null;
                    }
                    // The element type is taken from the array's exact type.
                    return ((ICorDebugValue2)icdValue).GetExactType().GetFirstTypeParameter();
                }
            }

            /// <summary>
            /// Built once and cached in this wrapper. Because each new value gets a new wrapper,
            /// the cached element type lasts only as long as the wrapper that created it.
            /// </summary>
            public override IDebugType GetArrayElementType()
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                if (elementType == null)
                {
                    this.Owner.debugger.safeDispatcher.Invoke(delegate()
                    {
                        elementType = new DebugTypeDynamic(Owner.debugger, new ArrayElementTypeObjectProvider(Owner));
                    });
                }
                return elementType;
            }

            /// <summary>
            /// Reads one element from the owner's current array on each request. Status starts as
            /// Error and becomes OK only after GetElement returns, so the early null returns report
            /// Error. The wrapper's cached rank is passed with the indices.
            /// </summary>
            private class ArrayGetElementObjectProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
            {
                private readonly DebugValueDynamic value;

                private readonly uint[] indices;

                public ArrayGetElementObjectProvider(DebugValueDynamic value, uint[] indices)
                {
                    this.value = value;
                    this.indices = indices;
                }

                public AccuracyRoot AccuracyRoot
                {
                    get
                    {
                        return value.AccuracyRoot;
                    }
                }

                public ICorDebugValue GetObject(out DebugValueStatus status)
                {
                    status = DebugValueStatus.Error;
                    value.CheckDynamicObject();
                    WrapperArray wrapper = value.wrapper as WrapperArray;
                    if (wrapper == null)
                    {
                        return null;
                    }
                    ICorDebugArrayValue icdValue = wrapper.icdValue;
                    if (icdValue == null)
                    {
                        return null;
                    }
                    ICorDebugValue icdElement = icdValue.GetElement(wrapper.rank, indices);
                    status = DebugValueStatus.OK;
                    return icdElement;
                }
            }

            /// <summary>
            /// The number of indices must equal the rank; for example, a rank 2 array needs {i, j}.
            /// The indices are copied so that later changes by the caller do not change which
            /// element the returned value reads.
            /// </summary>
            public override IDebugValue GetArrayElement(UInt32[] indices)
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                if (indices == null)
                {
                    throw new ArgumentNullException("indices");
                }
                if (indices.Length != rank)
                {
                    throw new ArgumentException(String.Empty, "indices");
                }
                return Owner.debugger.safeDispatcher.Invoke(delegate()
                {
                    uint[] indices2 = (uint[])indices.Clone();

                    return new DebugValueDynamic(Owner.debugger, new ArrayGetElementObjectProvider(Owner, indices2));
                });
            }

            /// <summary>
            /// Like ArrayGetElementObjectProvider, but addresses the element by a single flat
            /// position instead of one index per dimension.
            /// </summary>
            private class ArrayGetElementAtPositionObjectProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
            {
                private readonly DebugValueDynamic value;

                private readonly uint position;

                public ArrayGetElementAtPositionObjectProvider(DebugValueDynamic value, uint position)
                {
                    this.value = value;
                    this.position = position;
                }

                public AccuracyRoot AccuracyRoot
                {
                    get
                    {
                        return value.AccuracyRoot;
                    }
                }

                public ICorDebugValue GetObject(out DebugValueStatus status)
                {
                    status = DebugValueStatus.Error;
                    value.CheckDynamicObject();
                    WrapperArray wrapper = value.wrapper as WrapperArray;
                    if (wrapper == null)
                    {
                        return null;
                    }
                    ICorDebugArrayValue icdValue = wrapper.icdValue;
                    if (icdValue == null)
                    {
                        return null;
                    }
                    ICorDebugValue icdElement = icdValue.GetElementAtPosition(position);
                    status = DebugValueStatus.OK;
                    return icdElement;
                }
            }

            /// <summary>
            /// pos is a flat position over all elements, unlike the per-dimension overload, and it
            /// is not checked against count here.
            /// </summary>
            public override IDebugValue GetArrayElement(uint pos)
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                return Owner.debugger.safeDispatcher.Invoke(delegate()
                {
                    return new DebugValueDynamic(Owner.debugger, new ArrayGetElementAtPositionObjectProvider(Owner, pos));
                });
            }

            /// <summary>
            /// Only dimensions are shown. A rank 2 array with dims {2, 3} and zero bases gives
            /// "{array[2,3]}". If any base index is nonzero, every dimension becomes a range: bases
            /// {1, 0} with dims {2, 3} give "{array[1..2,0..2]}". The doubled braces in the format
            /// string produce literal braces.
            /// </summary>
            public override string FormatValue()
            {
                if (icdValue == null)
                {
                    return "null";
                }
                StringBuilder builder = new StringBuilder();

                bool ranges = false;
                for (uint i = 0; i < rank; i++)
                {
                    if (hasBaseIndicies && baseIndicies[i] != 0)
                    {
                        ranges = true;
                        break;
                    }
                }
                for (uint i = 0; i < rank; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    if (ranges)
                    {
                        uint baseIndex = baseIndicies[i];
                        builder.AppendFormat(CultureInfo.InvariantCulture, "{0}..{1}", baseIndex, baseIndex + dims[i] - 1);
                    }
                    else
                    {
                        builder.Append(dims[i]);
                    }
                }

                return String.Format(CultureInfo.InvariantCulture, "{{array[{0}]}}", builder);
            }
        }

        private class WrapperObject : WrapperBase
        {
            private readonly ICorDebugObjectValue icdValue;

            public WrapperObject(DebugValueDynamic owner, ICorDebugObjectValue icdValue)
                : base(owner)
            {
                this.icdValue = icdValue;
            }

            public override DebugTypeCategory Category
            {
                get
                {
                    return DebugTypeCategory.Object;
                }
            }

            public override bool IsNull
            {
                get
                {
                    return icdValue == null;
                }
            }

            /// <summary>
            /// Reads one instance field from the owner's current object on each request. The status
            /// records how far it got: Error if the field or owner is disposed, NotApplicable if
            /// the owner no longer holds an object, ErrorException if the read throws, and OK on
            /// success.
            /// </summary>
            private class ClassInstanceFieldValueProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
            {
                private readonly DebugValueDynamic value;

                private readonly DebugField field;

                public ClassInstanceFieldValueProvider(DebugValueDynamic value, DebugField field)
                {
                    this.value = value;
                    this.field = field;
                }

                public AccuracyRoot AccuracyRoot
                {
                    get
                    {
                        return value.AccuracyRoot;
                    }
                }

                public ICorDebugValue GetObject(out DebugValueStatus status)
                {
                    status = DebugValueStatus.Error;
                    if (field.IsDisposed)
                    {
                        return null;
                    }
                    if (value.IsDisposed)
                    {
                        return null;
                    }
                    status = DebugValueStatus.NotApplicable;
                    value.CheckDynamicObject();
                    WrapperObject wrapper = value.wrapper as WrapperObject;
                    if (wrapper == null)
                    {
                        return null;
                    }
                    status = DebugValueStatus.ErrorException;
                    ICorDebugObjectValue icdValue = wrapper.icdValue;
                    try
                    {
                        ICorDebugValue icdFieldValue = icdValue.GetFieldValue(field.Class.icdClass, field.token);
                        status = DebugValueStatus.OK;
                        return icdFieldValue;
                    }
                    catch (COMException e)
                    {
                        // Both branches return null with the status still at ErrorException.
                        // Exceptions other than COMException propagate to the caller.
                        const int FieldUnavailableErrorCode = unchecked((int)0x80131334);
                        if (e.ErrorCode == FieldUnavailableErrorCode) // '{0}' is unavailable
                        {
                            return null;
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Only instance fields are accepted, since the read needs an object. The returned
            /// value reads the field through ClassInstanceFieldValueProvider each time it is
            /// refreshed, not at this call.
            /// </summary>
            public override IDebugValue GetObjectFieldValue(DebugField field)
            {
                if (icdValue == null)
                {
                    throw new InvalidOperationException();
                }
                if (field == null)
                {
                    throw new ArgumentNullException("field");
                }
                if (field.IsDisposed)
                {
                    throw new ObjectDisposedException("field");
                }
                if (field.IsStatic)
                {
                    throw new ArgumentException("field");
                }

                return Owner.debugger.safeDispatcher.Invoke(delegate()
                {
                    return new DebugValueDynamic(Owner.debugger, new ClassInstanceFieldValueProvider(Owner, field));
                });
            }

            /// <summary>
            /// Runs ToString only while the debugger is stopped and has a stopped thread, using
            /// that thread's current frame. Any non-OK status, missing value, non-string result or
            /// null string yields null, so the outer FormatValue falls back to the type literal.
            /// </summary>
            public override string FormatValue()
            {
                Debugger debugger = Owner.debugger;
                if (!debugger.IsStopped)
                {
                    return null;
                }
                DebugThread thread = debugger.StoppedThread;
                if (thread == null)
                {
                    return null;
                }
                DebugValueResult result = Owner.EvaluateToString(thread.CurrentFrame);
                if (result.Status != DebugValueStatus.OK)
                {
                    return null;
                }
                IDebugValue value = result.Value;
                if (value == null || value.Category != DebugTypeCategory.String || value.IsNull)
                {
                    return null;
                }
                return value.GetStringValue();
            }

        }

        /// <summary>
        /// Prefers the unwrapped value, so a boxed or referenced value reports its inner type. It
        /// falls back to the raw value, so a null reference still reports the exact type of the
        /// reference itself.
        /// </summary>
        private class ValueTypeObjectProvider : DebugDynamicObject<ICorDebugType, object>.IDynamicObjectProvider
        {
            private readonly DebugValueDynamic value;

            public ValueTypeObjectProvider(DebugValueDynamic value)
            {
                this.value = value;
            }

            public AccuracyRoot AccuracyRoot
            {
                get
                {
                    return value.AccuracyRoot;
                }
            }
            public ICorDebugType GetObject(out object status)
            {
                status = null;
                value.CheckDynamicObject();
                ICorDebugValue icdValue = value.icdValue;
                if (icdValue == null)
                {
                    icdValue = value.icdValue0;
                }
                if (icdValue == null)
                {
                    return null;
                }
                return ((ICorDebugValue2)icdValue).GetExactType();
            }
        }

        /// <summary>
        /// Returns the same fixed value with status OK on every request, so values built from it
        /// never change.
        /// </summary>
        internal class StaticValueProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
        {
            private readonly ICorDebugValue icdValue;

            public StaticValueProvider(ICorDebugValue icdValue)
            {
                this.icdValue = icdValue;
            }

            public AccuracyRoot AccuracyRoot
            {
                get
                {
                    return MELMEREN.Debugging.AccuracyRoot.Null;
                }
            }

            public ICorDebugValue GetObject(out DebugValueStatus status)
            {
                status = DebugValueStatus.OK;
                return icdValue;
            }
        }

        /// <summary>
        /// The checks run in order: a pending evaluation timeout gives ErrorTimeout, then a missing
        /// class or frame gives NotApplicable, and otherwise the static field is read relative to
        /// the frame. Its AccuracyRoot comes from the frame's thread.
        /// </summary>
        public class NongenericClassStaticFieldValueProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
        {
            private readonly DebugClass cls;

            private readonly DebugFrame frame;

            private readonly DebugField field;

            public NongenericClassStaticFieldValueProvider(DebugClass cls, DebugFrame frame, DebugField field)
            {
                this.cls = cls;
                this.frame = frame;
                this.field = field;
            }

            public AccuracyRoot AccuracyRoot
            {
                get
                {
                    return frame.thread.accuracyRoot;
                }
            }

            public ICorDebugValue GetObject(out DebugValueStatus status)
            {
                if (cls.Module.Debugger.evalTimeOut)
                {
                    status = DebugValueStatus.ErrorTimeout;
                    return null;
                }
                status = DebugValueStatus.NotApplicable;
                ICorDebugClass icdClass = cls.icdClass;
                if (icdClass == null)
                {
                    return null;
                }
                ICorDebugFrame icdFrame = frame.ICDFrame;
                if (icdFrame == null)
                {
                    return null;
                }
                status = DebugValueStatus.OK;
                return icdClass.GetStaticFieldValue(field.token, icdFrame);
            }
        }

        /// <summary>
        /// Same order of checks as the non-generic provider, but the field is read through the
        /// instantiated type's ICDType, so the static field of that particular instantiation is
        /// returned.
        /// </summary>
        public class GenericClassStaticFieldValueProvider : DebugDynamicObject<ICorDebugValue, DebugValueStatus>.IDynamicObjectProvider
        {
            private readonly DebugTypeDynamic type;

            private readonly DebugFrame frame;

            private readonly DebugField field;

            public GenericClassStaticFieldValueProvider(DebugTypeDynamic type, DebugFrame frame, DebugField field)
            {
                this.type = type;
                this.frame = frame;
                this.field = field;
            }

            public AccuracyRoot AccuracyRoot
            {
                get
                {
                    return frame.thread.accuracyRoot;
                }
            }

            public ICorDebugValue GetObject(out DebugValueStatus status)
            {
                if (type.debugger.evalTimeOut)
                {
                    status = DebugValueStatus.ErrorTimeout;
                    return null;
                }
                status = DebugValueStatus.NotApplicable;
                ICorDebugType icdType = type.ICDType;
                if (icdType == null)
                {
                    return null;
                }
                ICorDebugFrame icdFrame = frame.ICDFrame;
                if (icdFrame == null)
                {
                    return null;
                }
                status = DebugValueStatus.OK;
                return icdType.GetStaticFieldValue(field.token, icdFrame);
            }
        }
    }
}
