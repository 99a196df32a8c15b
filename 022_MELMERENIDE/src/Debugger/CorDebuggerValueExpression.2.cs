using System;
using MELMEREN.Debugging;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Data.ObjectDescriptions;
using MELMEREN.SourceCode.SyntaxItems;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Languages.CSharp;
using MELMEREN.Utility;
using MELMEREN.IDE.Properties;
using MELMEREN.SourceCode.Data;

namespace MELMEREN.IDE.Debugger
{
    /// <summary>
    /// Entry for a local variable of the paused frame. It holds the variable's value only until
    /// that value is disposed.
    /// </summary>
    internal class CorDebuggerValueExpressionVariable : CorDebuggerValueExpression, IHasCodeCompletionClassification
    {
        private DebugVariableValue variableValue;

        public DebugVariableValue DebugVariableValue { get { return variableValue; } }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detach from the value's Disposed event so the value no longer keeps this entry
            // reachable.
            if (variableValue != null) variableValue.Disposed -= variableValue_Disposed; ;
            variableValue = null;
        }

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
        private DebugProperty debugProperty;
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
            result = res.Status;
            return res.Value;
        }

        public CodeCompletionClassification Classification
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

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

                // Access is taken from the getter's attributes, not the setter's, so it reflects
                // how the value can be read.
                return ReflectedData.Method.GetAccessFor(debugProperty.GetterAttributes);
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

                base.Value = value;
            }
        }

        private void debugProperty_Disposed(object sender, EventArgs e)
        {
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
        private IDebugType baseType;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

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

            return baseType.IsValueType;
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
            this.debugValue = debugValue;
        }

        private CorDebuggerValueExpressionBaseType(CorDebuggerStackFrame stackFrame, string type)
            : base(stackFrame, ("[" + type + "]"), type)
        {
        }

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
