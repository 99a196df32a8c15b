/*
 * Shows one field of an object as a read-only tree entry. The constructor hooks the Disposed
 * events of both the field description and the owning object; each handler drops its reference,
 * and GetDebugValue then reports Undefined. While both references are alive, a static field is
 * read through the object's type in the entry's frame, and an instance field is read from the
 * object itself.
 */
namespace MELMEREN.IDE.Debugger
{
    using System;
    using System.Reflection;

    using MELMEREN.SourceCode;
    using MELMEREN.Debugging;
    using MELMEREN.CodeCompletion;

    /// <summary>
    /// The code-completion interfaces report fixed answers: the Field classification, read-only, no
    /// change events, and an unspecified modifier.
    /// </summary>
    internal class CorDebuggerValueExpressionField : CorDebuggerValueExpression,
        IHasCodeCompletionClassification,
        IHasMemberAccess, IMemberAccessValue,
        IHasFieldModifier, IFieldModifierValue,
        IHasMemberScope, IMemberScopeValue,
        IGeneralValue, IChangeNotifier, IHasReadOnly
    {
        // Raised when the field is disposed
        private void debugField_Disposed(object sender, EventArgs e)
        {
            // Unhooks before dropping the reference, so the field description no longer holds this
            // entry.
            debugField.Disposed -= new EventHandler(debugField_Disposed);
            debugField = null;
        }

        private void obj_Disposed(object sender, EventArgs e)
        {
            obj.Disposed -= new EventHandler(obj_Disposed);
            obj = null;
        }

        // Holds the member data role
        private DebugField debugField;
        /// <summary>
        /// The object whose field is read; it is normally the parent entry's value.
        /// </summary>
        private IDebugValue obj;

        // Unbinds disposed events and releases references
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first, then both events are unhooked and both references
            // dropped.
            base.Dispose(disposing);
            if (debugField != null)
                debugField.Disposed -= new EventHandler(debugField_Disposed);
            if (obj != null)
                obj.Disposed -= new EventHandler(obj_Disposed);
            debugField = null;
            obj = null;
        }

        public CorDebuggerValueExpressionField(CorDebuggerStackFrame stackFrame,
            IDebugValue obj, DebugField debugField)
            : base(stackFrame, debugField.Name)
        {
            if (debugField == null)
                throw new ArgumentNullException("debugField");
            if (obj == null)
                throw new ArgumentNullException("obj");
            this.debugField = debugField;
            this.debugField.Disposed += new EventHandler(debugField_Disposed);
            this.obj = obj;
            this.obj.Disposed += new EventHandler(obj_Disposed);
        }

        protected override IDebugValue GetDebugValue(out DebugValueStatus resultKind)
        {
            if (disposed)
                throw new ObjectDisposedException("this");

            if (obj == null || debugField == null)
            {
                // A dropped reference gives Undefined, so the shared value-text logic finds no
                // specific message and shows the generic text.
                resultKind = DebugValueStatus.Undefined;
                return null;
            }
            // Valid is set before the read, so a null result appears as the generic message rather
            // than as a status text.
            resultKind = DebugValueStatus.Valid;
            // Static fields are read from the object's type in the frame; instance fields are read
            // from the object.
            if ((debugField.Attributes & FieldAttributes.Static) != 0)
                return obj.ValueType.GetStaticFieldValue(
                    debugField, stackFrame.DebugFrame);
            else
                return obj.GetObjectFieldValue(debugField);
        }

        // IHasCodeCompletionClassification
        public CodeCompletionClassification Classification
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return CodeCompletionClassification.Field;
            }
        }

        // IHasMemberAccess
        public IMemberAccessValue Access
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                return this;
            }
        }

        // IMemberAccessValue
        MemberAccess IMemberAccessValue.Value
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                if (debugField == null)
                    return MemberAccess.Private;
                // Access comes from the field's own attributes. A dropped field reports Private.
                return SourceCode.ReflectedData.Field.GetAccessFor(debugField.Attributes);
            }
            set
            {
                if (disposed)
                    throw new ObjectDisposedException("this");
            }
        }

        // IGeneralValue
        object IGeneralValue.UntypedValue
        {
            get
            {
                if (disposed)
                    throw new ObjectDisposedException("this");

                // No untyped value is exposed through the general interface.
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
            }
            remove
            {
            }
        }

        // IChangeNotifier
        IChangeNotifier IChangeNotifier.Owner
        {
            get
            {
                // The entry has no owner in the change-notification chain.
                return null;
            }
        }
        event ChangeEventHandler IChangeNotifier.Changed
        {
            add
            {
            }
            remove
            {
            }
        }

        // IHasReadOnly
        bool IHasReadOnly.IsReadOnly
        {
            get
            {
                // Always read-only; no setter in the class changes anything.
                return true;
            }
        }

        // IHasFieldModifier
        public IFieldModifierValue Modifier
        {
            get
            {
                return this;
            }
        }

        // IFieldModifierValue
        FieldModifier IFieldModifierValue.Value
        {
            get
            {
                // No modifier is derived from the field's attributes.
                return FieldModifier.Unspecified;
            }
            set
            {
            }
        }

        // IHasMemberScope
        public IMemberScopeValue Scope
        {
            get
            {
                return this;
            }
        }

        // IMemberScopeValue
        MemberScope IMemberScopeValue.Value
        {
            get
            {
                // A static field, or one whose description has been dropped, reports Class;
                // otherwise the scope is Instance.
                if (debugField == null || debugField.IsStatic)
                    return MemberScope.Class;
                else
                    return MemberScope.Instance;
            }
            set
            {
            }
        }
    }
}
