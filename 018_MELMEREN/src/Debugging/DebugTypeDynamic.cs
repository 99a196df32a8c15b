/*
 * Presents an ICorDebugType as an IDebugType that refetches itself whenever its accuracy root is
 * invalidated. OnNewDynamicObject classifies each newly fetched type into a category and clears
 * the cached class, type literal and type-argument array. The getters refill these lazily on the
 * debugger's dispatcher after calling CheckDynamicObject. Generic arguments and the base type are
 * further DebugTypeDynamic instances whose providers read this instance and report its root, so an
 * invalidation marks them stale too. Static field values are dynamic values tied to a frame's
 * thread root instead.
 */
using System;
using System.Globalization;

using MELMEREN.CodeCompletion;
using CorElementType = MELMEREN.MetadataApi.CorElementType;
using ICorDebugILFrame = MELMEREN.CorDebugApi.ICorDebugILFrame;
using ICorDebugType = MELMEREN.CorDebugApi.ICorDebugType;
using ICorDebugTypeEnum = MELMEREN.CorDebugApi.ICorDebugTypeEnum;
using ICorDebugValue = MELMEREN.CorDebugApi.ICorDebugValue;

namespace MELMEREN.Debugging
{
    sealed class DebugTypeDynamic: DebugDynamicObject<ICorDebugType,object>, IDebugTypeInternal {
        ICorDebugType icdType;
        /// <summary>
        /// Element type of icdType, or Void when there is none.
        /// </summary>
        CorElementType corType;
        DebugTypeCategory category;
        DebugClass cls;
        /// <summary>
        /// Raw type parameters from the last enumeration; cleared on every refetch, which forces
        /// LoadGenericArguments to enumerate again.
        /// </summary>
        ICorDebugType[] typeArgs;
        /// <summary>
        /// Wrappers for the type parameters, kept across refetches and only ever grown, since each
        /// one refetches its own type by index.
        /// </summary>
        IDebugType[] genericArguments;
        /// <summary>
        /// Created once and never cleared; its provider reads this instance's current type.
        /// </summary>
        DebugTypeDynamic baseType;
        ITypeLiteral dynamicType;

        internal DebugTypeDynamic(Debugger debugger, IDynamicObjectProvider dynamicObjectProvider)
            : base(debugger, dynamicObjectProvider) { }

        public Debugger Debugger {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                return debugger;
            }
        }

        public uint GenericArgumentCount {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                LoadGenericArguments();
                // A missing wrapper array, as before any type has been fetched, counts as zero
                // arguments.
                return genericArguments == null ? 0u : (uint)genericArguments.Length;
            }
        }

        public IDebugType GetGenericArgument(int index) {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

            // Value range checking will be done inside
            LoadGenericArguments();
            return genericArguments[index];
        }

        public DebugTypeCategory Category {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                return category;
            }
        }

        public bool IsValueType {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                // Types with no class, such as those in the None category, report false here and
                // in IsSystemObject.
                DebugClass debugClass = Class;
                return debugClass == null ? false : Class.IsValueType;
            }
        }

        public bool IsSystemObject {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                DebugClass debugClass = Class;
                return debugClass == null ? false : Class.IsSystemObject;
            }
        }

        public DebugClass Class {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                // Checked before testing cls because a refetch runs OnNewDynamicObject, which
                // clears cls; it is checked again inside the dispatcher before the class is
                // resolved.
                CheckDynamicObject();
                if (cls == null) {
                    debugger.safeDispatcher.Invoke(delegate {
                        if (IsDisposed) return;
                        CheckDynamicObject();
                        if (icdType != null) {
                            // System.Object gets the runtime's Object class by name, while other
                            // classes and value types ask the COM type for its class. Primitives
                            // and strings map by element type, and every array uses System.Array.
                            // A None category leaves cls null, so each later access dispatches
                            // again.
                            switch (category) {
                                case DebugTypeCategory.Object:
                                    if (corType == CorElementType.Object) {
                                        cls = debugger.GetClassFromRTL(typeof(object).FullName);
                                    } else {
                                        cls = debugger.GetClassFrom(icdType.GetClass());
                                    }
                                    break;
                                case DebugTypeCategory.Primitive:
                                case DebugTypeCategory.String:
                                    cls = Utility.GetPrimitiveClass(corType, debugger);
                                    break;
                                case DebugTypeCategory.Array:
                                    cls = debugger.GetClassFromRTL(typeof(Array).FullName);
                                    break;
                                default:
                                    break;
                            }
                        }
                    });
                }
                return cls;
            }
        }

        public IDebugType BaseType {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                CheckDynamicObject();
                if (baseType == null) {
                    debugger.safeDispatcher.Invoke(
                        delegate { baseType = new DebugTypeDynamic(debugger, new BaseTypeObjectProvider(this)); });
                }
                // The wrapper is created once and kept even when it holds no type; a None category
                // is reported as null.
                return baseType.Category == DebugTypeCategory.None ? null : baseType;
            }
        }

        public uint Rank {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
                return debugger.safeDispatcher.Invoke(delegate {
                    if (!IsDisposed) {
                        CheckDynamicObject();
                        if (icdType != null) {
                            // Only array element types have a rank: Array asks the COM type, so
                            // int[,] gives 2, while SzArray, the single-dimension zero-based form
                            // such as int[], is 1. Anything else, or a disposed or missing type,
                            // gives 0.
                            switch (corType) {
                                case CorElementType.Array:
                                    return icdType.GetRank();
                                case CorElementType.SzArray:
                                    return 1u;
                            }
                        }
                    }
                    return 0u;
                });
            }
        }

        public ITypeLiteral CodeCompletionType {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                CheckDynamicObject();
                if (dynamicType == null) {
                    debugger.safeDispatcher.Invoke(delegate {
                        if (IsDisposed) return;
                        CheckDynamicObject();
                        // A missing type caches DefaultTypeLiteralError.Instance, which stays
                        // until the next refetch clears dynamicType.
                        if (icdType != null) {
                            dynamicType = Utility.BuildTypeLiteral(debugger, icdType);
                        }else{
                            dynamicType = DefaultTypeLiteralError.Instance;
                        }
                    });
                }
                return dynamicType;
            }
        }

        public IDebugValue GetStaticFieldValue(DebugField field, DebugFrame frame) {
            if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
            if (field == null) throw new ArgumentNullException("field");
            if (frame == null) throw new ArgumentNullException("frame");
            if (field.IsDisposed) throw new ObjectDisposedException("field");
            if (frame.IsDisposed) throw new ObjectDisposedException("frame");

            // Each call builds a new dynamic value whose provider reads the static field through
            // the given frame and refreshes with that frame's thread.
            return
                debugger.safeDispatcher.Invoke(
                    delegate {
                        return new DebugValueDynamic(debugger, new ClassStaticFieldValueProvider(this, frame, field));
                    });
        }

        public ICorDebugType ICDType {
            get {
                if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

                CheckDynamicObject();
                return icdType;
            }
        }

        internal override void OnNewDynamicObject(ICorDebugType newDynamicObject, object status) {
            // Called from the base constructor and from every refetch; a null type maps to Void
            // and category None.
            icdType = newDynamicObject;
            if (icdType != null) {
                corType = icdType.GetType();
                // Primitive, string, array and class-like element types get a category; any other
                // element type, such as a pointer, throws InvalidOperationException, which
                // surfaces from the constructor or from CheckDynamicObject.
                switch (corType) {
                    case CorElementType.Boolean:
                    case CorElementType.Char:
                    case CorElementType.I1:
                    case CorElementType.U1:
                    case CorElementType.I2:
                    case CorElementType.U2:
                    case CorElementType.I4:
                    case CorElementType.U4:
                    case CorElementType.I8:
                    case CorElementType.U8:
                    case CorElementType.R4:
                    case CorElementType.R8:
                    case CorElementType.I:
                    case CorElementType.U:
                        category = DebugTypeCategory.Primitive;
                        break;
                    case CorElementType.String:
                        category = DebugTypeCategory.String;
                        break;
                    case CorElementType.Array:
                    case CorElementType.SzArray:
                        category = DebugTypeCategory.Array;
                        break;
                    case CorElementType.ValueType:
                    case CorElementType.Class:
                    case CorElementType.Object:
                        category = DebugTypeCategory.Object;
                        break;
                    default:
                        throw new InvalidOperationException(
                            String.Format(CultureInfo.InvariantCulture, "CorElementType '{0}' not implemented", corType));
                }
            } else {
                corType = CorElementType.Void;
                category = DebugTypeCategory.None;
            }
            // Derived caches are dropped so they are rebuilt for the new type; genericArguments
            // and baseType stay because those wrappers refetch themselves.
            typeArgs = null;
            cls = null;
            dynamicType = null;
        }

        void LoadGenericArguments() {
            // Enumerates the type parameters once per fetched type, since typeArgs is null only
            // until the first load after a refetch.
            CheckDynamicObject();
            if (typeArgs == null) {
                debugger.safeDispatcher.Invoke(delegate {
                    if (IsDisposed) return;
                    CheckDynamicObject();
                    if (icdType != null) {
                        ICorDebugTypeEnum typesEnum = icdType.EnumerateTypeParameters();
                        uint count = typesEnum.GetCount();
                        ICorDebugType[] types = new ICorDebugType[count];
                        // Next writes back the number actually returned, and that count sizes the
                        // wrapper array below.
                        typesEnum.Next(count, types, out count);
                        // Stored before the early return so that existing wrappers read the new
                        // arguments through their providers.
                        typeArgs = types;

                        int index;
                        IDebugType[] debugTypes;
                        // Existing wrappers are reused by index: with 1 old wrapper and 2 new
                        // arguments the array grows to 2 and only index 1 gets a new wrapper. With
                        // fewer arguments the old length is kept, and the surplus wrappers'
                        // providers return null.
                        if (genericArguments != null) {
                            if (count <= genericArguments.Length)
                                return;
                            index = genericArguments.Length;
                            debugTypes = genericArguments;
                            Array.Resize(ref debugTypes, (int)count);
                        } else {
                            index = 0;
                            debugTypes = new IDebugType[count];
                        }
                        // The int index is widened to long to compare with the uint count.
                        for (; index < count; index++)
                            debugTypes[index] = new DebugTypeDynamic(debugger, new GenericTypeObjectProvider(this, index));
                        genericArguments = debugTypes;
                    }
                });
            }
        }

        bool IDebugType.IsDisposing {
            get { return IsDisposing; }
        }

        bool IDebugType.IsDisposed {
            get { return IsDisposed; }
        }

        /// <summary>
        /// Returns the argument at its index from the parent's current typeArgs, loading them
        /// first, or null when the parent has fewer arguments.
        /// </summary>
        class GenericTypeObjectProvider: IDynamicObjectProvider {
            readonly DebugTypeDynamic type;
            readonly int index;
            public GenericTypeObjectProvider(DebugTypeDynamic type, int index) {
                this.type = type;
                this.index = index;
            }

            #region IDynamicObjectProvider Members

            public AccuracyRoot AccuracyRoot {
                get { return type.AccuracyRoot; }
            }

            public ICorDebugType GetObject(out object status) {
                status = null;
                type.LoadGenericArguments();
                ICorDebugType[] typeArgs = type.typeArgs;
                return typeArgs == null || index >= typeArgs.Length ? null : typeArgs[index];
            }

            #endregion
        }

        /// <summary>
        /// Refreshes the parent before asking its COM type for the base, and yields null when the
        /// parent has no type.
        /// </summary>
        class BaseTypeObjectProvider: IDynamicObjectProvider {
            readonly DebugTypeDynamic type;
            public BaseTypeObjectProvider(DebugTypeDynamic type) {
                this.type = type;
            }

            #region IDynamicObjectProvider Members

            public AccuracyRoot AccuracyRoot {
                get { return type.AccuracyRoot; }
            }

            public ICorDebugType GetObject(out object status) {
                status = null;
                type.CheckDynamicObject();
                return type.icdType == null ? null : type.icdType.GetBase();
            }

            #endregion
        }

        /// <summary>
        /// Ties the value to the frame's thread root rather than to this type's root, so
        /// invalidating that thread refreshes it.
        /// </summary>
        class ClassStaticFieldValueProvider: DebugDynamicObject<ICorDebugValue,DebugValueStatus>.IDynamicObjectProvider {
            readonly DebugTypeDynamic type;
            readonly DebugFrame frame;
            readonly DebugField field;

            public ClassStaticFieldValueProvider(DebugTypeDynamic type, DebugFrame frame, DebugField field) {
                this.type = type;
                this.frame = frame;
                this.field = field;
            }

            #region IDynamicObjectProvider<ICorDebugValue,DebugValueStatus> Members

            public AccuracyRoot AccuracyRoot {
                get { return frame.thread.accuracyRoot; }
            }

            public ICorDebugValue GetObject(out DebugValueStatus status) {
                // A timed-out debugger short-circuits with ErrorTimeout; otherwise a missing type
                // or IL frame reports NotApplicable, and only a completed lookup reports OK.
                if (type.debugger.evalTimeOut) {
                    status = DebugValueStatus.ErrorTimeout;
                    return null;
                }
                status = DebugValueStatus.NotApplicable;
                type.CheckDynamicObject();
                ICorDebugType icdType = type.icdType;
                if (icdType == null) return null;
                ICorDebugILFrame icdILFrame = frame.ICDFrame;
                if (icdILFrame == null) return null;
                status = DebugValueStatus.OK;
                return icdType.GetStaticFieldValue(field.token, icdILFrame);
            }

            #endregion
        }
    }
}
