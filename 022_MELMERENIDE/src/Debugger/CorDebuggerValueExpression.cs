/*
 * Shows values of a stopped debuggee as a tree of named entries, each with a type, a value text
 * and child entries. CorDebuggerValueExpression loads its IDebugValue lazily from the subclass's
 * GetDebugValue on the first read of Type, Value, HasValueExpressions or ValueExpressions. It then
 * asks ValueProviderFactory for a provider that matches the value's category. The provider formats
 * the text and type name and builds the child entries: array elements, a base-type view, fields
 * and properties. Providers read the value through their owning entry on every call, so the
 * Disposed handlers that clear an entry's references take effect at once. Loading happens only
 * while the debugger is stopped and the frame and its thread are alive; otherwise it is tried
 * again on a later read.
 */
using System;
using MELMEREN.Debugging;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Data;

namespace MELMEREN.IDE.Debugger
{
    using System;
    using System.Collections;
    using System.Text;
    using System.Reflection;
    using System.Diagnostics;
    using System.Threading;
    using System.Runtime.InteropServices;

    using MELMEREN.XUtility;
    using MELMEREN.Tools.Utility;
    using MELMEREN.Localization;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.ReflectedData;
    using MELMEREN.SourceCode.Languages;
    using MELMEREN.Debugging;
    using MELMEREN.CodeCompletion;

    /// <summary>
    /// One node of the value tree. Each subclass supplies only GetDebugValue; this class does the
    /// one-time loading, picks the provider and tracks disposal of the loaded value. The name is
    /// fixed at construction. The type is either a fixed string or comes from the provider.
    /// </summary>
    internal abstract class CorDebuggerValueExpression : ValueExpression
    {
        // ==================================================
        // class AbstractValueProvider
        // ==================================================
        public abstract class AbstractValueProvider
        {
            /// <summary>
            /// The owning entry. A provider keeps no copy of the debug value; DebugValue reads it
            /// through this reference on every call, so when the entry clears its value the
            /// provider sees null at once.
            /// </summary>
            private CorDebuggerValueExpression valueExpression;

            /// <summary>
            /// Null for the shared InvalidValueProvider instance, which belongs to no entry.
            /// </summary>
            public CorDebuggerValueExpression ValueExpression
            {
                get
                {
                    return valueExpression;
                }
            }

            // Construction --------------------------------
            #region Construction

            public AbstractValueProvider(CorDebuggerValueExpression valueExpression)
            {
                // There is no null check here because the shared InvalidValueProvider passes null.
                // The array, atomic, string and object providers reject null in their own
                // constructors, which run after this one.
                this.valueExpression = valueExpression;
            }

            #endregion

            // Value <-> String conversion -----------------
            #region Value <-> String Conversion

            public IDebugValue DebugValue
            {
                get
                {
                    // Without an owner there is no value. The owner's field is also null after its
                    // Dispose or after its value's Disposed handler has run.
                    if (valueExpression == null)
                        return null;
                    return valueExpression.debugValue;
                }
            }

            /// <summary>
            /// Returns false by default. Only the array and object providers override it, so
            /// strings, atomic values and unknown values never show an expander.
            /// </summary>
            public virtual bool HasValueExpressions
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// The order matters. The status check comes first, so a value that could not be read
            /// shows the specific reason even when debugValue is null. Example: resultKind Timeout
            /// gives the timeout text. A null value with an ordinary status gives the generic text.
            /// Only after both checks is the value formatted.
            /// </summary>
            public virtual string GetValueToString()
            {
                try
                {
                    IDebugValue value = DebugValue;
                    string message;
                    // resultKind is the owner's field. _CoreGetValueResult fills it through
                    // GetDebugValue's out parameter, and it stays Undefined until that has run.
                    if (FormatValueResultKind(valueExpression.resultKind, out message))
                        return message;
                    if (DebugValue == null)
                        return InvalidValueProvider.Error_CannotObtainValue;
                    return DebugValue.FormatValue();
                }
                catch (COMException ex)
                {
                    // The debugging layer can fail with COM errors or disposal while the remote
                    // value is read. Both failures are logged as nonfatal, and the entry shows the
                    // generic text instead of throwing into the UI.
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return InvalidValueProvider.Error_CannotObtainValue;
                }
                catch (ObjectDisposedException ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return InvalidValueProvider.Error_CannotObtainValue;
                }
            }

            /// <summary>
            /// Turns a status into the localized reason text. A true result means the caller shows
            /// the message instead of formatting the value. Error maps to the generic text. Every
            /// status not listed, such as Valid, OK, Undefined, Invalid and
            /// NotAvailableInThisContext, reaches the default path and returns false.
            /// </summary>
            public static bool FormatValueResultKind(DebugValueStatus resultKind, out string message)
            {
                switch (resultKind)
                {
                    case DebugValueStatus.ILVariableNotAvailable:
                        message = InvalidValueProvider.Error_CannotObtainValue_ILVarNotAvail;
                        return true;
                    case DebugValueStatus.Suspended:
                        message = InvalidValueProvider.Error_CannotObtainValue_Suspended;
                        return true;
                    case DebugValueStatus.WaitSleepJoin:
                        message = InvalidValueProvider.Error_CannotObtainValue_WaitSleepJoin;
                        return true;
                    case DebugValueStatus.OptimizedCode:
                        message = InvalidValueProvider.Error_CannotObtainValue_OptimizedCode;
                        return true;
                    case DebugValueStatus.NativeCode:
                        message = InvalidValueProvider.Error_CannotObtainValue_NativeCode;
                        return true;
                    case DebugValueStatus.InProlog:
                        message = InvalidValueProvider.Error_CannotObtainValue_InProlog;
                        return true;
                    case DebugValueStatus.UnsafePoint:
                        message = InvalidValueProvider.Error_CannotObtainValue_UnsafePoint;
                        return true;
                    case DebugValueStatus.Timeout:
                        message = InvalidValueProvider.Error_CannotObtainValue_Timeout;
                        return true;
                    case DebugValueStatus.ErrorException:
                        message = InvalidValueProvider.Error_CannotObtainValue_ErrorException;
                        return true;
                    case DebugValueStatus.Error:
                        message = InvalidValueProvider.Error_CannotObtainValue;
                        return true;
                    case DebugValueStatus.OutOfScope:
                        message = InvalidValueProvider.Error_CannotObtainValue_OutOfScope;
                        return true;
                    case DebugValueStatus.NotApplicable:
                        message = InvalidValueProvider.Error_CannotObtainValue_NotApplicable;
                        return true;
                }
                // An out parameter must be assigned on every path. The callers above ignore the
                // message when false is returned.
                message = string.Empty;
                return false;
            }

            /// <summary>
            /// Setting a value does nothing by default, so entries stay read-only unless a provider
            /// overrides this.
            /// </summary>
            public virtual void SetValueFromString(string value)
            {
            }
            #endregion

            /// <summary>
            /// Returns the text for the Type column. Each provider decides how to format the name
            /// and what to return when the value is gone.
            /// </summary>
            public abstract string GetTypeName();
            /// <summary>
            /// Returns the child entries. ArrayValueProvider can return null; the other providers
            /// fall back to InvalidValueProvider.Instance when there is nothing to list.
            /// </summary>
            public abstract IValueExpressionCollection GetMembers();
        }
        // ==================================================
        // class InvalidValueProvider
        // ==================================================
        internal class InvalidValueProvider : AbstractValueProvider, IValueExpressionCollection, IEnumerable, IEnumerator
        {
            // Construction -------------------------------
            #region Construction

            public static string Error_CannotObtainValue;
            /// <summary>
            /// Each failure reason has its own field, so FormatValueResultKind and the entries can
            /// pick the text that matches a status. The generic Error_CannotObtainValue serves as
            /// the fallback.
            /// </summary>
            public static string Error_CannotObtainValue_CannotViewIndexer;
            public static string Error_CannotObtainValue_PropertyHasNotGetter;
            public static string Error_CannotObtainValue_ErrorException;
            public static string Error_CannotObtainValue_NotApplicable;
            public static string Error_CannotObtainValue_OutOfScope;
            public static string Error_CannotObtainValue_UnsafePoint;
            public static string Error_CannotObtainValue_Timeout;
            public static string Error_CannotObtainValue_InProlog;
            public static string Error_CannotObtainValue_NativeCode;
            public static string Error_CannotObtainValue_OptimizedCode;
            public static string Error_CannotObtainValue_WaitSleepJoin;
            public static string Error_CannotObtainValue_Suspended;
            public static string Error_CannotObtainValue_ILVarNotAvail;

            /// <summary>
            /// Runs once, before the class is first used. For example, the first
            /// FormatValueResultKind call triggers it, so all message fields hold localized text
            /// before any provider reads them.
            /// </summary>
            static InvalidValueProvider()
            {
                Error_CannotObtainValue =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValue");
                Error_CannotObtainValue_ErrorException =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueErrorException");
                Error_CannotObtainValue_PropertyHasNotGetter =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValuePropertyHasNotGetter");
                Error_CannotObtainValue_CannotViewIndexer =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueCannotViewIndexer");
                Error_CannotObtainValue_NotApplicable =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueNotApplicable");
                Error_CannotObtainValue_OutOfScope =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueOutOfScope");
                Error_CannotObtainValue_UnsafePoint =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueUnsafePoint");
                Error_CannotObtainValue_Timeout =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueTimeout");
                Error_CannotObtainValue_InProlog =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueInProlog");
                Error_CannotObtainValue_NativeCode =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueNativeCode");
                Error_CannotObtainValue_OptimizedCode =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueOptimizedCode");
                Error_CannotObtainValue_WaitSleepJoin =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueWaitSleepJoin");
                Error_CannotObtainValue_Suspended =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueSuspended");
                Error_CannotObtainValue_ILVarNotAvail =
                    LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerValueExpression.CannotObtainValueILVarNotAvail");
            }
            #endregion

            // Read-Only instance of InvalidValueProvider
            private static InvalidValueProvider instance = new InvalidValueProvider();
            /// <summary>
            /// The constructor is private and passes a null owner, so the static instance is the
            /// single object of this class. It holds no debug state, so the same object can be
            /// returned from many places at once.
            /// </summary>
            private InvalidValueProvider() : base(null) { }

            /// <summary>
            /// This shared object is used in three ways: as an empty member list, as the provider
            /// set on an entry after Dispose, and as the result when building members fails.
            /// </summary>
            public static InvalidValueProvider Instance
            {
                get
                {
                    return instance;
                }
            }

            // IEnumerator and IEnumerable interface implementation
            public void Reset() { }
            /// <summary>
            /// The enumerator never gets a current item, so this is always null.
            /// </summary>
            public object Current
            {
                get
                {
                    return null;
                }
            }
            /// <summary>
            /// Nothing is known about the type, so the Type column stays blank.
            /// </summary>
            public override string GetTypeName()
            {
                return string.Empty;
            }

            /// <summary>
            /// The object is its own empty enumerator. MoveNext is false on the first call, so a
            /// foreach over it ends at once.
            /// </summary>
            public bool MoveNext()
            {
                return false;
            }

            /// <summary>
            /// A count of zero makes the array and object HasValueExpressions checks return false
            /// when this instance stands in for the members.
            /// </summary>
            public int Count
            {
                get
                {
                    return 0;
                }
            }

            // Returns IValueExpression element for given index
            public IValueExpression this[int index]
            {
                get
                {
                    // Every index gives null and no range check is made, because the collection is
                    // always empty.
                    return null;
                }
            }

            // IEnumerable interface implementation

            public IEnumerator GetEnumerator()
            {
                // Returns itself. Reset does nothing, because there is no position to rewind.
                return this;
            }

            public override IValueExpressionCollection GetMembers()
            {
                // Returns itself, so this object is both the provider and its own empty member
                // collection.
                return this;
            }

            public override string GetValueToString()
            {
                string message;
                // The shared instance has no owner, so it returns the generic text. The status
                // branch applies only when an owner is attached.
                if (this.ValueExpression != null && FormatValueResultKind(this.ValueExpression.resultKind, out message))
                    return message;
                return Error_CannotObtainValue;
            }

            public override void SetValueFromString(string value)
            {
            }
        }

        // ==================================================
        // class ArrayValueProvider
        // ==================================================
        public sealed class ArrayValueProvider : AbstractValueProvider
        {
            // Construction -------------------------------
            #region Construction

            public ArrayValueProvider(CorDebuggerValueExpression valueExpression)
                : base(valueExpression)
            {
                // Element entries are built against the owner's stack frame, so an owner is
                // required.
                if (valueExpression == null)
                    throw new ArgumentNullException("valueExpression");
            }

            #endregion

            // Members accessing ---------------------------
            #region Members Accessing

            private IValueExpressionCollection members;

            /// <summary>
            /// Builds one child entry per element across all dimensions and names each one by its
            /// index, such as "[1,1]". The list is built once and cached.
            /// </summary>
            public override IValueExpressionCollection GetMembers()
            {
                try
                {
                    // After the first build, or after a disposal failure, the cached result is
                    // returned without contacting the debuggee again, even if the array has
                    // changed since.
                    if (members != null)
                        return members;

                    IDebugValue dvalue = DebugValue;
                    // Returns null, without caching, when the value is not an array or the
                    // debugger is not stopped, so a later call made while stopped can still build
                    // the list. HasValueExpressions treats null as having no children.
                    if (dvalue == null || dvalue.IsDisposed || dvalue.Category != DebugTypeCategory.Array ||
                        dvalue.Debugger == null || !dvalue.Debugger.IsStopped)
                        return null;

                    if (dvalue == null || dvalue.IsDisposed || dvalue.IsDisposing)
                        return InvalidValueProvider.Instance;

                    // A null array reference, or a status other than Valid, gives the empty
                    // placeholder. This result is not cached either.
                    if (dvalue.Status != DebugValueStatus.Valid || dvalue.IsNull)
                        return InvalidValueProvider.Instance;

                    ValueExpressionCollection arrayItemsCollection = new ValueExpressionCollection();

                    uint i, endi;
                    // GetArrayCount is the total element count over all dimensions. The loop walks
                    // a flat index i, and the inner loop splits it into one index per dimension.
                    for (i = 0, endi = dvalue.GetArrayCount(); i < endi; i++)
                    {
                        // Format index
                        StringBuilder indexString = new StringBuilder();
                        uint ii = i;
                        // Splits the flat index from the last dimension to the first, so the last
                        // dimension varies fastest. Example: dimensions [2,3], i=4. At j=1, 4%3=1
                        // gives "1", ii becomes 1 and a comma is prefixed, giving ",1". At j=0,
                        // 1%2=1 gives "1,1".
                        for (int j = (int)dvalue.GetArrayRank() - 1; j >= 0; j--)
                        {
                            // When the array has lower bounds, the bound for the dimension is
                            // added to the index. Example: a one-dimensional array with base index
                            // 5 names its first element "[5]".
                            indexString.Insert(0, ii % dvalue.GetArrayDimension((uint)j) +
                                (dvalue.HasArrayBaseIndicies ? dvalue.GetArrayBaseIndex((uint)j) : 0));
                            ii /= dvalue.GetArrayDimension((uint)j);
                            if (j > 0)
                                indexString.Insert(0, ',');
                        }
                        // A missing element is replaced by DebugValueNone.Instance because the
                        // ArrayItem constructor throws on null. The element still gets a row.
                        IDebugValue arrayElement = dvalue.GetArrayElement(i);
                        if (arrayElement == null)
                            arrayElement = DebugValueNone.Instance;
                        // The three-argument ArrayItem constructor formats the element's type from
                        // its own value. Every child shares the owner's stack frame.
                        arrayItemsCollection.Add(new CorDebuggerValueExpressionArrayItem(ValueExpression.stackFrame,
                            arrayElement, '[' + indexString.ToString() + ']'));
                        indexString.Length = 0;
                    }
                    // Only a completed build is stored. An early return above leaves members null,
                    // so the next call tries again.
                    members = arrayItemsCollection;
                }
                catch (ObjectDisposedException ex)
                {
                    // The placeholder is cached, so a disposal in the middle of the loop is not
                    // retried. Elements added before the failure are dropped along with the
                    // partial list.
                    members = InvalidValueProvider.Instance;
                    ErrorReportingLogger.ReportNonfatalException(ex);
                }

                return members;
            }

            /// <summary>
            /// Forces the member build so the answer reflects the real element count. An empty
            /// array, a null array or a running debugger gives false.
            /// </summary>
            public override bool HasValueExpressions
            {
                get
                {
                    GetMembers();
                    if (members == null)
                        return false;
                    return members.Count > 0;
                }
            }
            #endregion

            // getting type name
            public override string GetTypeName()
            {
                try
                {
                    // An empty name is returned when the value is gone, instead of reading its
                    // type.
                    if (DebugValue == null || DebugValue.IsDisposed)
                        return string.Empty;
                    // The value type's code-completion type is formatted with the code-completion
                    // helper. AtomicTypeValueProvider does the same.
                    return MELMEREN.CodeCompletion.Utility.Format(DebugValue.ValueType.CodeCompletionType);
                }
                catch (ObjectDisposedException ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return string.Empty;
                }
            }
        }

        // ==================================================
        // class AtomicTypeValueProvider
        // ==================================================
        public sealed class AtomicTypeValueProvider : AbstractValueProvider
        {
            // Construction -------------------------------
            #region Construction

            public AtomicTypeValueProvider(CorDebuggerValueExpression valueExpression)
                : base(valueExpression)
            {
                if (valueExpression == null)
                    throw new ArgumentNullException("valueExpression");
                // Only atomic values are accepted. The factory creates this provider only for that
                // category.
                if (valueExpression.debugValue.Category != DebugTypeCategory.Atomic)
                    throw new ArgumentException("valueExpression");
            }

            #endregion

            // Members accessing---------------------------
            #region Members accessing

            public override IValueExpressionCollection GetMembers()
            {
                // Atomic types has no members
                return InvalidValueProvider.Instance;
            }
            #endregion

            public override string GetTypeName()
            {
                try
                {
                    if (DebugValue == null || DebugValue.IsDisposed)
                        return string.Empty;
                    // Same formatting as the array provider: the code-completion type of the
                    // value, or an empty string once the value is gone.
                    return MELMEREN.CodeCompletion.Utility.Format(DebugValue.ValueType.CodeCompletionType);
                }
                catch (ObjectDisposedException ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return string.Empty;
                }
            }
        }
        // ==================================================
        // class StringTypeValueProvider
        // ==================================================
        public sealed class StringTypeValueProvider : AbstractValueProvider
        {
            // Construction -------------------------------
            #region Construction

            public StringTypeValueProvider(CorDebuggerValueExpression valueExpression)
                : base(valueExpression)
            {
                if (valueExpression == null)
                    throw new ArgumentNullException("valueExpression");
                // Only string values are accepted. The factory creates this provider only for that
                // category.
                if (valueExpression.debugValue.Category != DebugTypeCategory.String)
                    throw new ArgumentException("valueExpression");
            }

            #endregion

            // Members accessing---------------------------
            #region Members accessing

            public override IValueExpressionCollection GetMembers()
            {
                // String types have no members
                return InvalidValueProvider.Instance;
            }
            #endregion

            /// <summary>
            /// Does not read the debug value, so the name still works after the value has been
            /// disposed. If the current language maps System.String to a built-in alias, the alias
            /// is used; otherwise the text is "System.String".
            /// </summary>
            public override string GetTypeName()
            {
                Type stringType = typeof(string);
                SourceCode.ITypeReference builtinType =
                    SourceCode.Languages.LanguageManager.CurrentLanguage.BuiltinTypes.GetBuiltinTypeFromSystemType(stringType);
                if (builtinType == null)
                    return stringType.FullName;
                return MELMEREN.CodeCompletion.Utility.Format(builtinType.Value);
            }
        }
        // ==================================================
        // class UnknownTypeValueProvider
        // ==================================================
        public sealed class UnknownTypeValueProvider : AbstractValueProvider
        {
            // Construction -------------------------------
            #region Construction

            public UnknownTypeValueProvider(CorDebuggerValueExpression valueExpression)
                : base(valueExpression)
            {
            }

            #endregion

            /// <summary>
            /// The factory uses this provider when the value is null, when its category is none of
            /// the four handled, or when reading the category threw ObjectDisposedException. It
            /// inherits GetValueToString, so a status recorded by GetDebugValue still shows its
            /// message.
            /// </summary>
            public override string GetTypeName()
            {
                return string.Empty;
            }

            // Members accessing---------------------------
            #region Members accessing

            public override IValueExpressionCollection GetMembers()
            {
                // Unknown types have no members
                return InvalidValueProvider.Instance;
            }

            #endregion
        }
        // ==================================================
        // class ObjectTypeValueProvider
        // ==================================================
        public sealed class ObjectTypeValueProvider : AbstractValueProvider
        {
            // Construction -------------------------------
            #region Construction

            public ObjectTypeValueProvider(CorDebuggerValueExpression valueExpression, IDebugType baseType)
                : base(valueExpression)
            {
                // This form lists the members declared by a given type instead of the value's own
                // type. CorDebuggerValueExpressionBaseType uses it for its base-type views.
                if (valueExpression == null)
                    throw new ArgumentNullException("valueExpression");
                if (baseType == null)
                    throw new ArgumentNullException("baseType");
                this.baseType = baseType;
            }

            public ObjectTypeValueProvider(CorDebuggerValueExpression valueExpression)
                : base(valueExpression)
            {
                if (valueExpression == null)
                    throw new ArgumentNullException("valueExpression");

                // Falls back to the value's own runtime type. If the value is missing or disposed,
                // baseType stays null, and then GetMembers returns the placeholder and
                // HasValueExpressions returns false.
                if (baseType == null)
                    if ((DebugValue != null) && (!DebugValue.IsDisposed))
                        baseType = DebugValue.ValueType;
            }

            #endregion

            // Members and value acquiring -----------------
            #region Members and value accessing

            private IDebugType baseType;
            /// <summary>
            /// Cached child list, filled by the first successful GetMembers call.
            /// </summary>
            private IValueExpressionCollection members;

            /// <summary>
            /// Builds the children in this order: a base-type entry if the type has a base, then
            /// the fields, then the properties and indexers. The list is built once and cached.
            /// </summary>
            public override IValueExpressionCollection GetMembers()
            {
                try
                {
                    if (members != null)
                        return members;

                    IDebugValue dvalue = DebugValue;
                    // Disposed or missing parts give the placeholder without caching it, so a
                    // later call can retry once the parts are available.
                    if (dvalue == null || dvalue.IsDisposed || baseType == null || baseType.IsDisposed ||
                        ValueExpression.stackFrame == null || ValueExpression.stackFrame.IsDisposed)
                        return InvalidValueProvider.Instance;

                    // A null reference has no members to read, and a failed status means no object
                    // is there.
                    if (dvalue.Status != DebugValueStatus.Valid || dvalue.IsNull)
                        return InvalidValueProvider.Instance;

                    ValueExpressionCollection memberCollection = new ValueExpressionCollection();

                    // Add base type value expression
                    if (baseType.BaseType != null)
                        memberCollection.Add(
                            new CorDebuggerValueExpressionBaseType(
                                ValueExpression.stackFrame, baseType.BaseType, dvalue));

                    // Add fields
                    DebugClass debugClass = baseType.Class;
                    int i, end;
                    DebugField debugField;
                    // Const fields carry the Literal attribute and have no per-object storage, so
                    // they are skipped. Other fields keep their order in the class.
                    for (i = 0, end = debugClass.FieldCount; i < end; i++)
                    {
                        debugField = debugClass.GetField(i);
                        if ((debugField.Attributes & FieldAttributes.Literal) != 0)
                            continue;
                        memberCollection.Add(new CorDebuggerValueExpressionField(
                            ValueExpression.stackFrame, dvalue, debugField));
                    }

                    // Add properties, indexers
                    DebugProperty debugProperty;
                    // Indexers get a separate entry type. Creating an entry evaluates nothing;
                    // each getter runs only when that entry's value is first loaded.
                    for (i = 0, end = debugClass.PropertyCount; i < end; i++)
                    {
                        debugProperty = debugClass.GetProperty(i);
                        if (debugProperty.IsIndexer)
                            memberCollection.Add(new CorDebuggerValueExpressionIndexer(
                                ValueExpression.stackFrame, dvalue, debugProperty));
                        else
                            memberCollection.Add(new CorDebuggerValueExpressionProperty(
                                ValueExpression.stackFrame, dvalue, debugProperty));
                    }

                    this.members = memberCollection;
                }
                catch (ObjectDisposedException ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    // The placeholder is cached, so later calls do not retry after a disposal
                    // error.
                    this.members = InvalidValueProvider.Instance;
                }

                return this.members;
            }

            // Evaluates ToString() of the value in the current frame
            public override string GetValueToString()
            {
                try
                {
                    IDebugValue value = DebugValue;
                    // A missing or disposed value gives the generic text.
                    if (value == null || value.IsDisposed)
                        return InvalidValueProvider.Error_CannotObtainValue;
                    // Without a frame, ToString cannot be evaluated, and the text is left empty
                    // instead of showing an error.
                    if (ValueExpression == null || ValueExpression.stackFrame == null ||
                        ValueExpression.stackFrame.DebugFrame == null)
                        return string.Empty; // unavailable
                    IDebugValue dvalue = DebugValue;
                    // A null reference or a failed read is shown with FormatValue, so no code runs
                    // in the debuggee for it.
                    if (dvalue.Status != DebugValueStatus.Valid || dvalue.IsNull)
                        return dvalue.FormatValue();
                    // Runs ToString on the remote object in the frame, so each read of the value
                    // text can run code in the paused process.
                    DebugValueResult result = DebugValue.EvaluateToString(ValueExpression.stackFrame.DebugFrame);
                    if (result == null || result.IsDisposed)
                        return InvalidValueProvider.Error_CannotObtainValue;
                    string message;
                    // The evaluation's own status takes precedence. Example: if the call timed
                    // out, the timeout text is shown.
                    if (FormatValueResultKind(result.Status, out message))
                        return message;
                    if (result.IsDisposed)
                        return InvalidValueProvider.Error_CannotObtainValue;
                    // Get value as a string
                    if (result.Value == null || result.Value.IsDisposed)
                        return string.Empty;
                    // A string result is read as its raw text; any other kind of result is
                    // formatted.
                    string str = result.Value.Category == DebugTypeCategory.String ?
                        result.Value.GetStringValue() : result.Value.FormatValue();
                    // Wraps the text in braces unless it already starts with '{' and ends with
                    // '}'. Examples: "abc" becomes "{abc}", "{x}" stays as it is, and an empty
                    // string becomes "{}".
                    if (str.Length < 2 || str[0] != '{' || str[str.Length - 1] != '}')
                        str = '{' + str + '}';
                    return str;
                }
                catch (ObjectDisposedException ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return string.Empty;
                }
            }

            /// <summary>
            /// Have value expressions (i.e. at least one member property or field).
            /// </summary>
            public override bool HasValueExpressions
            {
                get
                {
                    try
                    {
                        // These checks avoid building the member list just to answer whether an
                        // expander should show.
                        if (baseType == null || DebugValue == null || DebugValue.IsDisposed)
                            return false;

                        // Value of type System.Object never has any user's properties or fields
                        if (baseType.IsSystemObject)
                            return false;

                        // Null object has nothing to show
                        IDebugValue value = DebugValue;
                        if (value == null || value.IsDisposed ||
                            value.Status != DebugValueStatus.Valid || value.IsNull)
                            return false;

                        // Force true if members are not obtained yet
                        return members == null || members.Count > 0;
                    }
                    catch (ObjectDisposedException ex)
                    {
                        ErrorReportingLogger.ReportNonfatalException(ex);
                        return false;
                    }
                }
            }

            #endregion

            // getting type name
            public override string GetTypeName()
            {
                try
                {
                    // A known base type is formatted through the current language's FormatType,
                    // not through the code-completion helper used by the array and atomic
                    // providers.
                    if (baseType != null)
                        return SourceCode.Languages.LanguageManager.CurrentLanguage.FormatType(
                            baseType.CodeCompletionType);
                    // With no base type and a running debugger, the result is null, not an empty
                    // string. Otherwise the value's own type is formatted, with each missing or
                    // disposed step giving an empty string.
                    if (!DebugValue.Debugger.IsStopped)
                        return null;
                    IDebugValue dvalue = DebugValue;
                    if (dvalue == null)
                        return string.Empty;
                    if (dvalue.IsDisposed)
                        return string.Empty;
                    IDebugType dtype = dvalue.ValueType;
                    if (dtype == null)
                        return string.Empty;
                    if (dtype.IsDisposed)
                        return string.Empty;
                    return SourceCode.Languages.LanguageManager.CurrentLanguage.FormatType(dtype.CodeCompletionType);
                }
                catch (ObjectDisposedException ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return string.Empty;
                }
            }
        }
        // ==========================================
        // class ValueProviderFactory
        // ==========================================
        // Static methods for creating new provider
        public class ValueProviderFactory
        {
            // Construction suppression
            private ValueProviderFactory()
            {
            }

            /// <summary>
            /// Chooses the provider from the value's category: String, Array, Object or Atomic. Any
            /// other category, a null value or a disposal error while reading the category gives
            /// UnknownTypeValueProvider.
            /// </summary>
            public static AbstractValueProvider CreateProvider(CorDebuggerValueExpression value)
            {
                try
                {
                    IDebugValue dvalue = value.debugValue;
                    // A null value still gets a provider, so the status message stored in
                    // resultKind can be shown.
                    if (dvalue == null)
                        return new UnknownTypeValueProvider(value);
                    switch (dvalue.Category)
                    {
                        case DebugTypeCategory.String:
                            return new StringTypeValueProvider(value);
                        case DebugTypeCategory.Array:
                            return new ArrayValueProvider(value);
                        case DebugTypeCategory.Object:
                            return new ObjectTypeValueProvider(value);
                        case DebugTypeCategory.Atomic:
                            return new AtomicTypeValueProvider(value);
                        default:
                            return new UnknownTypeValueProvider(value);
                    }
                }
                catch (ObjectDisposedException ex)
                {
                    // The category read can fail if the value was disposed meanwhile; an unknown
                    // provider is returned instead.
                    ErrorReportingLogger.ReportNonfatalException(ex);
                    return new UnknownTypeValueProvider(value);
                }
            }
        }

        /// <summary>
        /// The frame in which this entry and all its children were created. Property getters,
        /// static field reads and ToString evaluation run against its DebugFrame. Dispose clears
        /// it.
        /// </summary>
        protected CorDebuggerStackFrame stackFrame;

        /// <summary>
        /// Either preset by a subclass constructor (array items, base-type views) or filled by
        /// _CoreGetValueResult. The value's Disposed handler and Dispose set it back to null.
        /// </summary>
        protected IDebugValue debugValue;
        protected string name;
        /// <summary>
        /// A null type means the provider supplies the type name. The three-argument constructor
        /// always stores a non-null string, which then takes precedence.
        /// </summary>
        protected string type;

        /// <summary>
        /// Stays null until the first load succeeds. Every public accessor tests for null to
        /// trigger loading. After Dispose it holds the shared InvalidValueProvider.
        /// </summary>
        protected AbstractValueProvider provider;

        /// <summary>
        /// One-shot guard, so GetDebugValue runs at most once per entry, including when it fails.
        /// </summary>
        private bool debugValueLoaded;

        /// <summary>
        /// Contract for subclasses: return the value or null, and report its status in resultKind.
        /// Exceptions are caught by _CoreGetValueResult, except thread aborts and interrupts.
        /// </summary>
        protected abstract IDebugValue GetDebugValue(out DebugValueStatus resultKind);

        protected override void Dispose(bool disposing)
        {
            // The base is disposed first. The value's event is unhooked afterwards so the remote
            // value no longer holds a delegate to this entry. Removing a newly created delegate
            // works because delegates compare equal by target and method.
            base.Dispose(disposing);
            if (debugValue != null)
                debugValue.Disposed -= new EventHandler(debugValue_Disposed);
            debugValue = null;
            // A non-null provider keeps the accessors from trying to load again, although they
            // throw ObjectDisposedException first.
            provider = InvalidValueProvider.Instance;
            stackFrame = null;
        }

        // Obtains debug value by GetDebugValue protected method, creates and links
        //  new value provider and returns out parameter with debug value;
        //  had no effect if called twice
        //  must be called within try region
        // If result is null an error is occured (invalid expression or runtime error
        //  of expression evaluation -- unable to call getter method)
        private IDebugValue _CoreGetValueResult()
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            // After the first attempt, the stored result is returned as it is, even if that result
            // is null or DebugValueNone.
            if (debugValueLoaded)
                return debugValue;

            // Returns without setting the flag, so a later read made while the debugger is stopped
            // loads the value.
            if (Debugger == null || !Debugger.IsStopped)
                return null;

            // A disposed frame or thread means the debugger has moved on. The flag stays clear
            // here too.
            if (stackFrame.IsDisposed)
                return null;

            if (stackFrame.Thread.IsDisposed)
                return null;

            // The flag is set before the call, so a GetDebugValue that throws is not repeated on
            // every property read.
            debugValueLoaded = true;
            try
            {
                debugValue = GetDebugValue(out resultKind);
            }
            catch (ThreadAbortException)
            {
                // Thread abort and interruption are rethrown instead of logged, so stopping the
                // thread still proceeds.
                throw;
            }
            catch (ThreadInterruptedException)
            {
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged, and DebugValueNone stands in for the value. Its
                // category then decides the provider.
                ErrorReportingLogger.ReportNonfatalException(ex);
                debugValue = DebugValueNone.Instance;
            }

            // Bind disposed event of obtained value
            if (debugValue != null)
                debugValue.Disposed += new EventHandler(debugValue_Disposed);

            // Create new provider for obtained value
            provider = CreateProvider();
            // The provider is created even when debugValue is null. The factory then picks
            // UnknownTypeValueProvider, which still shows the message for resultKind. Example: a
            // variable that reports OptimizedCode with no value reads as the optimized-code text.
            return debugValue;
        }

        // ========================
        // Construction
        // ========================

        /// <summary>
        /// Constructor
        /// </summary>
        public CorDebuggerValueExpression(CorDebuggerStackFrame stackFrame, string name, string type)
            : this(stackFrame, name)
        {
            // A null type becomes empty, so Type returns this text as it is and never asks the
            // provider.
            if (type == null)
                type = string.Empty;
            this.type = type;
        }

        /// <summary>
        /// Stays Undefined until the first load. It is written through GetDebugValue's out
        /// parameter.
        /// </summary>
        protected DebugValueStatus resultKind = DebugValueStatus.Undefined;

        /// <summary>
        /// Constructor
        /// </summary>
        public CorDebuggerValueExpression(CorDebuggerStackFrame stackFrame, string name)
            : base(stackFrame.Debugger)
        {
            if (stackFrame == null)
                throw new ArgumentNullException("stackFrame");

            // A null name is stored as empty, so Name never returns null.
            if (name == null)
                name = string.Empty;
            this.name = name;
            this.stackFrame = stackFrame;
        }

        /// <summary>
        /// Virtual, so a derived entry can supply its own provider. By default the factory decides.
        /// </summary>
        protected virtual AbstractValueProvider CreateProvider()
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            return ValueProviderFactory.CreateProvider(this);
        }

        public override bool HasValueExpressions
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // The first call loads the value. If the debugger is running, provider stays null
                // and the entry shows no children.
                if (provider == null)
                    _CoreGetValueResult();
                if (provider == null)
                    return false;
                return provider.HasValueExpressions;
            }
        }

        /// <summary>
        /// Reports valid whenever the entry is not disposed. Failures appear in the value text
        /// instead.
        /// </summary>
        public override bool IsValidValue
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return true;
            }
        }

        public override string Name
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return name;
            }
        }

        public override string Type
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // A type fixed at construction wins over the provider, so array items and
                // base-type views never format it again.
                if (type != null)
                    return type;
                if (provider == null)
                    _CoreGetValueResult();
                if (provider == null)
                    return string.Empty;
                return provider.GetTypeName();
            }
        }

        public override string Value
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // Loads on demand like HasValueExpressions. If loading cannot happen yet, the text
                // is empty and the next read tries again.
                if (provider == null)
                    _CoreGetValueResult();
                if (provider == null)
                    return string.Empty;
                return provider.GetValueToString();
            }
            set
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                if (provider == null)
                    _CoreGetValueResult();
                // Assignments go to the provider's SetValueFromString, which none of the providers
                // above override, so with them an assignment changes nothing.
                if (provider != null)
                    provider.SetValueFromString(value);
            }
        }

        public override IValueExpressionCollection ValueExpressions
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                if (provider == null)
                    _CoreGetValueResult();
                // When the value cannot be loaded yet, the result is the shared empty collection
                // instead of null.
                if (provider == null)
                    return InvalidValueProvider.Instance;
                // The array provider can return null here when the value is not an array or the
                // debugger is running.
                return provider.GetMembers();
            }
        }

        private void debugValue_Disposed(object sender, EventArgs e)
        {
            // Providers read the value through this field, so after this they see null. Child
            // lists that were already cached stay as they are.
            debugValue.Disposed -= new EventHandler(debugValue_Disposed);
            debugValue = null;
        }
    }

    /// <summary>
    /// Entry for a local variable of the paused frame. It holds the variable's value only until
    /// that value is disposed.
    /// </summary>
    internal class CorDebuggerValueExpressionVariable : CorDebuggerValueExpression, IHasCodeCompletionClassification
    {
        /// <summary>
        /// The variable wrapper, kept separately from the loaded value. It is cleared when the
        /// wrapper is disposed.
        /// </summary>
        private DebugVariableValue variableValue;

        /// <summary>
        /// Exposes the wrapper to callers. It is null after the wrapper or this entry is disposed.
        /// </summary>
        public DebugVariableValue DebugVariableValue { get { return variableValue; } }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detach from the value's Disposed event so the value no longer keeps this entry
            // reachable.
            if (variableValue != null) variableValue.Disposed -= variableValue_Disposed; ;
            variableValue = null;
        }

        /// <summary>
        /// The entry is named after the variable's own name.
        /// </summary>
        public CorDebuggerValueExpressionVariable(CorDebuggerStackFrame stackFrame, DebugVariableValue variableValue)
            : base(stackFrame, variableValue.Variable.Name)
        {
            if (variableValue == null)
            {
                throw new ArgumentNullException("variableValue");
            }
            this.variableValue = variableValue;
            // The handler clears the reference when the value is disposed, so later reads report
            // Invalid instead of touching disposed data.
            this.variableValue.Disposed += new EventHandler(variableValue_Disposed);
        }

        /// <summary>
        /// Virtual, allowing a derived entry to report another classification.
        /// </summary>
        public virtual CodeCompletionClassification Classification
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return CodeCompletionClassification.LocalVariable;
            }
        }

        /// <summary>
        /// Status and value come from the variable value as they stand at each call. Once the value
        /// is gone, the result is Invalid with no value.
        /// </summary>
        protected override IDebugValue GetDebugValue(out DebugValueStatus resKind)
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            if (variableValue == null)
            {
                resKind = DebugValueStatus.Invalid;
                return null;
            }

            // The wrapper's status goes straight into resultKind. Example: OutOfScope then shows
            // the out-of-scope text.
            resKind = variableValue.Status;
            return variableValue.Value;
        }

        /// <summary>
        /// Unsubscribe before dropping the reference. After this, GetDebugValue reports Invalid.
        /// </summary>
        private void variableValue_Disposed(object sender, EventArgs e)
        {
            variableValue.Disposed -= new EventHandler(variableValue_Disposed);
            variableValue = null;
        }
    }

    /// <summary>
    /// Entry for one array element. Its name and type are supplied by the caller, or the type is
    /// formatted from the element value's own type.
    /// </summary>
    internal class CorDebuggerValueExpressionArrayItem : CorDebuggerValueExpression
    {
        public CorDebuggerValueExpressionArrayItem(CorDebuggerStackFrame stackFrame, IDebugValue debugValue, string name,
            string type)
            : base(stackFrame, name, type)
        {
            if (debugValue == null)
            {
                throw new ArgumentNullException("debugValue");
            }
            // The value is preset, so loading only checks it. The base Disposed handler is hooked
            // later, when _CoreGetValueResult runs, so until then GetDebugValue tests for disposal
            // itself.
            this.debugValue = debugValue;
        }

        /// <summary>
        /// The null test only keeps the type formatting from failing. The chained constructor then
        /// throws for a null value.
        /// </summary>
        public CorDebuggerValueExpressionArrayItem(CorDebuggerStackFrame stackFrame, IDebugValue debugValue, string name)
            : this(stackFrame, debugValue, name,
            debugValue != null ? LanguageManager.CurrentLanguage.FormatType(debugValue.ValueType.CodeCompletionType) : null)
        { }

        protected override IDebugValue GetDebugValue(out DebugValueStatus resultKind)
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            // A value that is being disposed or already disposed is dropped for good. From then on
            // every call reports Invalid without touching the value again.
            if (debugValue == null || debugValue.IsDisposing || debugValue.IsDisposed)
            {
                debugValue = null;
                resultKind = DebugValueStatus.Invalid;
                return null;
            }
            // OK is not listed in FormatValueResultKind, so the value is formatted normally.
            resultKind = DebugValueStatus.OK;
            return debugValue;
        }
    }

    /// <summary>
    /// Entry for a property of an object, read by calling its getter in the paused frame. The entry
    /// is read-only: every setter and change-event accessor here ignores its input.
    /// </summary>
    internal class CorDebuggerValueExpressionProperty : CorDebuggerValueExpression, IHasCodeCompletionClassification,
        IHasMemberAccess, IHasMemberScope, IMemberScopeValue, IMemberAccessValue, IGeneralValue, IChangeNotifier, IHasReadOnly
    {
        /// <summary>
        /// Property description. Its IsStatic, HasGetter and GetterAttributes drive the checks
        /// below.
        /// </summary>
        private DebugProperty debugProperty;
        /// <summary>
        /// The object whose getter is called. It is normally the parent entry's value.
        /// </summary>
        private IDebugValue obj;

        public CorDebuggerValueExpressionProperty(CorDebuggerStackFrame stackFrame, IDebugValue obj, DebugProperty debugProperty)
            : base(stackFrame, debugProperty.Name)
        {
            if (debugProperty == null)
            {
                throw new ArgumentNullException("debugProperty");
            }
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            this.debugProperty = debugProperty;
            // Both the property description and the owning object can be disposed independently.
            // Each handler clears its own reference, and GetDebugValue then reports Invalid.
            this.debugProperty.Disposed += new EventHandler(debugProperty_Disposed);
            this.obj = obj;
            this.obj.Disposed += new EventHandler(obj_Disposed);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (this.debugProperty != null)
            {
                this.debugProperty.Disposed -= debugProperty_Disposed;
                this.debugProperty = null;
            }
            if (this.obj != null)
            {
                this.obj.Disposed -= new EventHandler(obj_Disposed);
                this.obj = null;
            }
        }

        protected override IDebugValue GetDebugValue(out DebugValueStatus result)
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            if (stackFrame == null || debugProperty == null || obj == null)
            {
                result = DebugValueStatus.Invalid;
                return null;
            }
            // Only instance getters are evaluated against the object. A static property reports
            // NotAvailableInThisContext instead of a value.
            if (debugProperty.IsStatic)
            {
                result = DebugValueStatus.NotAvailableInThisContext;
                return null;
            }
            // The getter runs in the target process on every call, so repeated reads can return
            // different values or statuses.
            DebugValueResult res = obj.EvaluatePropertyGetter(debugProperty, stackFrame.DebugFrame);
            // A status such as Timeout or ErrorException then selects its message in
            // FormatValueResultKind. The returned value can be null.
            result = res.Status;
            return res.Value;
        }

        public CodeCompletionClassification Classification
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // The reported classification is fixed; disposal is the only check made.
                return CodeCompletionClassification.Property;
            }
        }

        public IMemberAccessValue Access
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return this;
            }
        }

        MemberAccess IMemberAccessValue.Value
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                if (debugProperty == null)
                    return MemberAccess.Private;
                // Access is taken from the getter's attributes, not the setter's, so it reflects
                // how the value can be read.
                return MELMEREN.SourceCode.ReflectedData.Method.GetAccessFor(debugProperty.GetterAttributes);
            }
            // Access cannot be changed for a debugger entry, so assignments are accepted and
            // ignored.
            set
            {
                if (disposed)
                    throw new ObjectDisposedException("this");
            }
        }

        object IGeneralValue.UntypedValue
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // No untyped value is exposed through the general interface; the value text comes
                // from Value.
                return null;
            }
            set
            {
                if (disposed)
                    throw new ObjectDisposedException("this");
            }
        }

        event ChangeEventHandler IGeneralValue.ValueChanged
        {
            add
            {
                // just ignore: value cannot be changed anyway
            }
            remove
            {
                // just ignore: value cannot be changed anyway
            }
        }

        IChangeNotifier IChangeNotifier.Owner
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // The entry has no owner in the change-notification chain.
                return null;
            }
        }

        event ChangeEventHandler IChangeNotifier.Changed
        {
            add
            {
                // just ignore: value cannot be changed anyway
            }
            remove
            {
                // just ignore: value cannot be changed anyway
            }
        }

        bool IHasReadOnly.IsReadOnly
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // Always reported read-only. The Value setter still forwards to the provider,
                // which ignores it.
                return true;
            }
        }

        public IMemberScopeValue Scope
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return this;
            }
        }

        MemberScope IMemberScopeValue.Value
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // A static property, or a dropped description, is told apart so the scope column
                // stays accurate. A dropped description reports Instance.
                return debugProperty != null && debugProperty.IsStatic ? MemberScope.Static : MemberScope.Instance;
            }
            set
            {
                if (disposed)
                    throw new ObjectDisposedException("this");
            }
        }

        public override bool HasValueExpressions
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // A property without a getter has no value to expand, so it shows no children.
                if (debugProperty != null && !debugProperty.HasGetter)
                    return false;
                else
                    return base.HasValueExpressions;
            }
        }

        public override string Type
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // A property without a getter has no evaluated type to show, so the type is left
                // empty.
                if (debugProperty != null && !debugProperty.HasGetter)
                    return string.Empty;
                else
                    return base.Type;
            }
        }

        public override string Value
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // A property without a getter shows an explanatory error text in place of a value.
                if (debugProperty != null && !debugProperty.HasGetter)
                    return CorDebuggerValueExpression.InvalidValueProvider.Error_CannotObtainValue_PropertyHasNotGetter;
                else
                    return base.Value;
            }
            set
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // Forwarded to the base, which passes it to the provider's SetValueFromString.
                base.Value = value;
            }
        }

        private void debugProperty_Disposed(object sender, EventArgs e)
        {
            // Uses method-group syntax, which makes an equal delegate to the one added in the
            // constructor, so the removal succeeds.
            debugProperty.Disposed -= debugProperty_Disposed;
            debugProperty = null;
        }

        private void obj_Disposed(object sender, EventArgs e)
        {
            obj.Disposed -= obj_Disposed;
            obj = null;
        }
    }

    /// <summary>
    /// Entry that shows an object as one of its base types. It is named "[type]", with the
    /// formatted base type inside the brackets. Its children are the members declared by that base
    /// type.
    /// </summary>
    internal sealed class CorDebuggerValueExpressionBaseType : CorDebuggerValueExpression, IHasCodeCompletionClassification
    {
        /// <summary>
        /// The type whose declared members this view lists. Its Disposed handler clears it.
        /// </summary>
        private IDebugType baseType;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooks the handler so the remote type no longer refers to this entry.
            if (baseType != null) baseType.Disposed -= baseType_Disposed;
            baseType = null;
        }

        public CodeCompletionClassification Classification
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // The formatted type name is compared as text. An entry for System.Enum is classed
                // as Enum before the value-type test runs.
                if (type == "System.Enum")
                    return CodeCompletionClassification.Enum;
                else if (IsValueType())
                    return CodeCompletionClassification.Struct;
                else
                    return CodeCompletionClassification.Class;
            }
        }

        private bool IsValueType()
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            // A disposed or dropped type counts as a reference type, so Classification then
            // reports Class.
            return baseType != null && baseType.IsValueType;
        }

        /// <summary>
        /// The private constructor is chained first so the formatted type can be passed to the base
        /// class. The base type is read there before the null checks below.
        /// </summary>
        public CorDebuggerValueExpressionBaseType(CorDebuggerStackFrame stackFrame, IDebugType baseType,
            IDebugValue debugValue)
            : this(stackFrame, LanguageManager.CurrentLanguage.FormatType(baseType.CodeCompletionType))
        {
            if (baseType == null)
            {
                throw new ArgumentNullException("baseType");
            }
            if (debugValue == null)
            {
                throw new ArgumentNullException("debugValue");
            }
            this.baseType = baseType;
            this.baseType.Disposed += new EventHandler(baseType_Disposed);
            // The same remote object as the derived entry, viewed through baseType. Its fields are
            // read from this value using baseType's class.
            this.debugValue = debugValue;
        }

        /// <summary>
        /// Example: a type formatted as "Foo" gives the name "[Foo]" and the fixed type "Foo".
        /// </summary>
        private CorDebuggerValueExpressionBaseType(CorDebuggerStackFrame stackFrame, string type)
            : base(stackFrame, ("[" + type + "]"), type)
        {
        }

        /// <summary>
        /// The preset value is returned with status OK. Once the value is cleared, the status is
        /// Invalid.
        /// </summary>
        protected override IDebugValue GetDebugValue(out DebugValueStatus resKind)
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            if (debugValue == null)
            {
                resKind = DebugValueStatus.Invalid;
                return null;
            }
            resKind = DebugValueStatus.OK;
            return debugValue;
        }

        /// <summary>
        /// The last condition goes through the inherited route. There the factory builds a provider
        /// for the value's own type, not for baseType.
        /// </summary>
        public override bool HasValueExpressions
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // Expansion stops at a base type that has no further base, or once the type has
                // been disposed.
                return baseType != null && !baseType.IsDisposed && baseType.BaseType != null && base.HasValueExpressions;
            }
        }

        public override bool IsValidValue
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // This entry always counts as valid, even when its value is missing.
                return true;
            }
        }

        /// <summary>
        /// Shows FormatValue in braces. It never evaluates ToString, unlike the object provider.
        /// </summary>
        public override string Value
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // The value is shown in braces. With no value, the text is empty.
                return debugValue != null ? "{" + debugValue.FormatValue() + "}" : string.Empty;
            }
            // A base-type view cannot be assigned, so assignments are ignored.
            set { }
        }

        /// <summary>
        /// Cached children, built once from baseType.
        /// </summary>
        IValueExpressionCollection members;
        public override IValueExpressionCollection ValueExpressions
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // Members are built once and cached. After the first build, the cached list is
                // returned even if the base type is disposed later.
                if (members != null)
                    return members;
                else if (baseType != null)
                {
                    // The provider gets this entry as its owner, so it reads this entry's
                    // debugValue. Its first child is the next base-type view, if any, so expanding
                    // continues up the chain.
                    members = new ObjectTypeValueProvider(this, baseType).GetMembers();
                    return members;
                }
                else
                    return InvalidValueProvider.Instance;
            }
        }

        private void baseType_Disposed(object sender, EventArgs e)
        {
            // Drop the reference so that HasValueExpressions turns false and no new member list is
            // built.
            baseType.Disposed -= baseType_Disposed;
            baseType = null;
        }
    }
}
