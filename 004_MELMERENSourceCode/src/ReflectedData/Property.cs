/*
 * Represents a reflected property as a code-completion member that also serves as its own name
 * value. The constructor takes access, scope and linkage from the getter, or from the setter when
 * there is no getter. It also resolves the explicitly implemented interface and the name, builds
 * the type reference and wraps both accessors. Code-completion flags report which accessors are
 * declared, and the property acts as a container whose listing methods add nothing to a result.
 */
using System;
using System.Reflection;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// Property (属性)
	/// </summary>
	public class Property : LinkageTypeMember, IProperty, IStringValue, IExplicitInterfaceImplementation, IImplicitInterfaceImplementation, ICodeCompletionObject, IHasCodeCompletionClassification, ICodeCompletionContainer {
		/// <summary>
		/// Non-public accessors count here; a property with only a setter, for example, takes its
		/// access, scope and linkage from that setter.
		/// </summary>
		public static MethodInfo GetDirectiveMethod(PropertyInfo info) {
			MethodInfo getMethod = info.GetGetMethod(true);
			if (getMethod != null)
				return getMethod;
			return info.GetSetMethod(true);
		}

		#region LanguageEntity Members
	
		protected override void DemandAttributes(object attributes) {
			CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.All, attributeProvider.GetCustomAttributes(false));
		}
		#endregion

		#region IExplicitInterfaceImplementation Members

		public bool ExplicitImplementingInterface {
			get { return interfaceType.IsAssigned; }
		}

		public ITypeReference ExplicitInterface {
			get { return interfaceType; }
		}

		#endregion

		#region IImplicitInterfaceImplementation Members

		/// <summary>
		/// _implicitInterface is internal and is not set in this class; while it is null,
		/// ImplicitImplementingInterface is false and both ImplicitInterface getters return null.
		/// </summary>
		internal TypeReference _implicitInterface;

		public bool ImplicitImplementingInterface {
			get { return _implicitInterface != null && _implicitInterface.IsAssigned; }
		}

		ITypeReference IImplicitInterfaceImplementation.ImplicitInterface {
			get { return _implicitInterface; }
		}

		public TypeReference ImplicitInterface {
			get { return _implicitInterface; }
		}

		#endregion

		#region IHasUnsafeMember Members

		public override IBooleanValue IsUnsafeMember {
			get {
				return BooleanValue.GetBooleanValue(_type.IsUnsafe);
			}
		}

		#endregion

		string name;
		private TypeReference _type;
		Accessor getAccessor;
		Accessor setAccessor;
		public Property(LanguageEntity parentEntity, System.Reflection.PropertyInfo info, bool parentObfuscated) : base(parentEntity, Method.GetAccessFor(GetDirectiveMethod(info).Attributes), GetDirectiveMethod(info).IsStatic ? MemberScope.Class : MemberScope.Instance, Method.GetVirtualityFor(GetDirectiveMethod(info)), parentObfuscated && ObfuscationDetector.Detect(info.Name), info) {
			// GetExplicitInterface fills name through its out parameter and returns the interface
			// reference. ExplicitImplementingInterface and the completion
			// ExplicitlyImplementedInterface both test it through IsAssigned.
			interfaceType = Method.GetExplicitInterface(this, info, out name);
			this._type = TypeReference.FromSystemType(this, info.PropertyType);
			// The accessors use the public-only GetGetMethod and GetSetMethod, while declared
			// comes from CanRead and CanWrite. A non-public accessor is therefore declared with a
			// null MethodInfo and yields no attributes and no IL.
			this.getAccessor = new Accessor(this, info.CanRead, info.GetGetMethod());
			this.setAccessor = new Accessor(this, info.CanWrite, info.GetSetMethod());
			hidingAllowed = BooleanValue.GetBooleanValue(false);
		}

		/// <summary>
		/// Calls the getter, including a non-public one, on obj, passing parameters as index
		/// arguments; a property with no getter at all throws InvalidCastException.
		/// </summary>
		public object Invoke(object obj, params object[] parameters) {
			MethodInfo info = ((PropertyInfo)attributeProvider).GetGetMethod(true);
			if (info == null) throw new InvalidCastException("Property has no public get method");
			return info.Invoke(obj, parameters);
		}

		#region IStringValue Members

		string IStringValue.Value {
			get {
				return name;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		#endregion
		
		#region IGeneralValue 成员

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

		private BooleanValue hidingAllowed;

		public override IBooleanValue IsHiding {
			get {
				return hidingAllowed;
			}
		}

		[CLSCompliant(false)]
		public ITypeReference Type {
			get {
				return _type;
			}
		}

		public IAccessor GetAccessor {
			get {
				return getAccessor;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public IAccessor SetAccessor {
			get {
				return setAccessor;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public event ChangeEventHandler GetAccessorChanged {
			add {
				// nothing
			}
			remove {
				// nothing
			}
		}

		public event ChangeEventHandler SetAccessorChanged {
			add {
				// nothing
			}
			remove {
				// nothing
			}
		}

		public IStringValue Name {
			get {
				return this;
			}
		}

		private TypeReference interfaceType;
		/// <summary>
		/// attributeProvider is the PropertyInfo passed to the constructor, so this as-cast returns
		/// it.
		/// </summary>
		public System.Reflection.PropertyInfo PropertyInfo {
			get {
				return attributeProvider as PropertyInfo;
			}
		}

		#region ICodeCompletionObject Members

		CodeCompletionClassification IHasCodeCompletionClassification.Classification {
			get {
				return CodeCompletionClassification.Property;
			}
		}

		string ICodeCompletionObject.Name
		{
			get {
				return name;
			}
		}

		GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface {
			get {
				// Returns null both when no interface was resolved and when the reference holds no
				// type literal.
				if (!interfaceType.IsAssigned)
					return null;
				ITypeLiteral implementedInterfaceType = interfaceType.Value;
				if (implementedInterfaceType == null)
					return null;
				return implementedInterfaceType.Name;
			}
		}

		/// <summary>
		/// The property serves as its own container, and each listing method below leaves the
		/// result untouched.
		/// </summary>
		ICodeCompletionContainer ICodeCompletionObject.Container {
			get { return this; }
		}

		ITypeLiteral ICodeCompletionObject.Type {
			get {
				return _type.Value;
			}
		}

		protected override CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
				// Each flag follows IsDeclared, so a property with both accessors gets
				// HasGetAccessor and HasSetAccessor alongside the access, scope and linkage flags
				// from the base classes.
				if (setAccessor.IsDeclared.Value)
					result |= CodeCompletionAdditionals.HasSetAccessor;
				if (getAccessor.IsDeclared.Value)
					result |= CodeCompletionAdditionals.HasGetAccessor;
				return result;
			}
		}

		#endregion

		#region ICodeCompletionContainer Members

		void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {
		}

		void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {
		}

		void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {
		}

		void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {
		}

		void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {
		}

		void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {
		}

		void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
		}

		#endregion
	}
}
