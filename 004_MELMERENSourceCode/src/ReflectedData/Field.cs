/*
 * Represents a reflected field as a code-completion member that also serves as its own name value.
 * The constructor derives access, class or instance scope, and a constant, readonly or none
 * modifier from the FieldInfo. The type reference is built lazily under SyncRoot. For static
 * primitive fields and string fields, the current value is read by reflection, held weakly and
 * formatted by the current language into InitialExpression. Code-completion flags add static or
 * read-only markers on top of those from the base classes.
 */
using System;
using System.Reflection;

using MELMEREN.CodeCompletion;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// Field (字段)
	/// </summary>
	public class Field : ScopeTypeMember, IField, IStringValue, ICodeCompletionObject, IHasCodeCompletionClassification {
		private FieldInfo info;
		private IStringValue initExpression;
		private System.WeakReference nativeValue;
		private BooleanValue hidingAllowed;
		private TypeReference type;
		/// <summary>
		/// Masks the flags to the access bits and compares them exactly. Assembly and FamANDAssem
		/// both map to Internal, and any unmatched pattern, PrivateScope included, yields Private;
		/// for example, FamORAssem gives ProtectedInternal.
		/// </summary>
		public static MemberAccess GetAccessFor(System.Reflection.FieldAttributes flags) {
			if ((flags & FieldAttributes.FieldAccessMask) == FieldAttributes.Assembly)
				return MemberAccess.Internal;
			if ((flags & FieldAttributes.FieldAccessMask) == FieldAttributes.FamANDAssem)
				return MemberAccess.Internal;
			if ((flags & FieldAttributes.FieldAccessMask) == FieldAttributes.Public)
				return MemberAccess.Public;
			if ((flags & FieldAttributes.FieldAccessMask) == FieldAttributes.Family)
				return MemberAccess.Protected;
			if ((flags & FieldAttributes.FieldAccessMask) == FieldAttributes.FamORAssem)
				return MemberAccess.ProtectedInternal;
			return MemberAccess.Private;
		}

		#region LanguageEntity Members
	
		protected override void DemandAttributes(object attributes) {
			CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.All, attributeProvider.GetCustomAttributes(false));
			// The NotSerialized flag from the field's metadata is added to the same attribute set
			// as a NonSerializedAttribute.
			if ((info.Attributes & FieldAttributes.NotSerialized) != 0)
				CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.All, new object[] { new NonSerializedAttribute() });
		}
		#endregion

		#region IHasUnsafeMember Members

		public override IBooleanValue IsUnsafeMember {
			get {
				return BooleanValue.GetBooleanValue(Type.IsUnsafe);
			}
		}

		#endregion

		private FieldModifierValue category;
		private string name;
		/// <summary>
		/// Static fields get class scope and all other fields get instance scope; the access level
		/// comes from GetAccessFor on the field's attribute flags.
		/// </summary>
		public Field(LanguageEntity parentEntity, System.Reflection.FieldInfo info, bool parentObfuscated) : base(parentEntity, GetAccessFor(info.Attributes), info.IsStatic ? MemberScope.Class : MemberScope.Instance, parentObfuscated && ObfuscationDetector.Detect(info.Name), info) {
			this.name = info.Name;
			this.info = info;
			// IsLiteral is tested first, so a const field becomes Constant; otherwise an initonly
			// field becomes ReadOnly, and any other field becomes None.
			category = FieldModifierValue.GetFieldModifierValue(info.IsLiteral ? FieldModifier.Constant : info.IsInitOnly ? FieldModifier.ReadOnly : FieldModifier.None);
			hidingAllowed = BooleanValue.GetBooleanValue(false);
		}

		[CLSCompliant(false)]
		public ITypeReference Type {
			get {
				// Checked again under SyncRoot so that concurrent readers share one TypeReference,
				// which is built from FieldType on first use.
				if (type == null) {
					lock(SyncRoot) {
						if (type == null)
							type = TypeReference.FromSystemType(this, info.FieldType);
					}
				}
				return type;
			}
		}

		public IFieldModifierValue Modifier {
			get {
				return category;
			}
		}

		public bool IsNativeStaticValue {
			get {
				// An instance field qualifies only when its type is string; a class-scoped field
				// qualifies when its type is any primitive or string.
				return (Scope.Value == MemberScope.Class && info.FieldType.IsPrimitive) || info.FieldType.Equals(typeof(string));
			}
		}

		public object NativeStaticValue {
			get {
				if (IsNativeStaticValue) {
					// The value is held only weakly: once it has been collected, it is read again
					// from the field with a null target on the next call.
					if (nativeValue == null || !nativeValue.IsAlive)
						nativeValue = new WeakReference(info.GetValue(null));
					return nativeValue.Target;
				} else throw new InvalidOperationException("Only primitive type is supported.");
			}
		}

		public IStringValue InitialExpression {
			get {
				if (initExpression == null) {
					lock(SyncRoot) {
						if (initExpression == null) {
							object value;
							try {
								// Only class-scoped native fields are formatted. A null value, a
								// value the formatter cannot handle, or an exception (logged as
								// nonfatal) leaves the expression unset.
								if (Scope.Value == MemberScope.Class && IsNativeStaticValue) {
									value = NativeStaticValue;
									if (value != null && LanguageManager.CurrentLanguage.CreateFormatter().CanFormatValue(value))
										initExpression = new StringValue(this, LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(value));
								}
							} catch (Exception e) {
								ErrorReportingLogger.ReportNonfatalException(e);
							}
							// The empty result is returned without being cached, so the next call
							// tries the lookup again.
							if (initExpression == null)
								return StringValue.Empty;
						}
					}
				}
				return initExpression;
			}
		}

		#region IHiding Members

		public override IBooleanValue IsHiding {
			get {
				return hidingAllowed;
			}
		}

		#endregion

		#region IField Implementations

		public IStringValue Name {
			get {
				return this;
			}
		}

		#endregion

		#region IStringValue Implementations

		string IStringValue.Value {
			get {
				return name;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		#endregion

		#region IGeneralValue Implementations

		event ChangeEventHandler MELMEREN.SourceCode.IGeneralValue.ValueChanged {
			add {
				// nothing
			}
			remove {
				// nothing
			}
		}

		object IGeneralValue.UntypedValue {
			get {
				return name;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		#endregion

		#region ICodeCompletionObject Members

		CodeCompletionClassification IHasCodeCompletionClassification.Classification {
			get {
				return CodeCompletionClassification.Field;
			}
		}

		string ICodeCompletionObject.Name
		{
			get {
				return name;
			}
		}

		ITypeLiteral ICodeCompletionObject.Type {
			get {
				return Type.Value;
			}
		}

		protected override CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
				// Constant adds StaticActuality and ReadOnly adds ReadOnly; None adds nothing
				// beyond the flags from the base classes.
				switch(category.Value) {
					case FieldModifier.Constant :
						result |= CodeCompletionAdditionals.StaticActuality;
						break;
					case FieldModifier.ReadOnly :
						result |= CodeCompletionAdditionals.ReadOnly;
						break;
				}
				return result;
			}
		}

		#endregion
	}
}
