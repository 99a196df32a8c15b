/*
 * Wraps attributes read through reflection as read-only model objects for code completion.
 * AttributeCollection.LoadContent takes a list of LanguageEntity.AttributeInfo, sorts it by
 * attribute class name, records each full type name for IsDefined, and wraps each entry in an
 * Attribute. On first access to its ParameterList, an Attribute builds an AttributeParameterList.
 * That list reads the live attribute's public properties and fields, formats each value with the
 * current language's formatter and files it as a NamedParameter or PositionalParameter. The
 * interface-facing add, remove and set members throw read-only exceptions; only the public Add
 * methods change the collections.
 */
namespace MELMEREN.SourceCode.ReflectedData
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using MELMEREN.CodeCompletion;
	
	using RF = System.Reflection;

	public class Attribute : LanguageEntity, IAttribute, ICodeCompletionAttribute
	{
		private System.Attribute attr;
		private Type attrType;
		private IAttributeParameterList parameterList;
		private IAttributeTargetValue target;
		private TypeReference attributeType;

		public System.Attribute InternalAttributte { get { return this.attr; } }

		public Attribute (LanguageEntity creator, Type attrType, AttributeTarget target, System.Attribute attr)
			: base (creator)
		{
			// The type reference is created with this attribute as its creator, and the target is
			// mapped through GetAttributeTargetValue so common targets share one value object.
			this.attributeType = 
				TypeReference.FromSystemType (this, attrType);
			this.attr = attr;
			this.attrType = attrType;
			this.target = AttributeTargetValue.GetAttributeTargetValue (target);
		}

		public ITypeReference AttributeType { get { return this.attributeType; } }

		/// <summary>
		/// Empty, so no attributes are loaded for an attribute itself.
		/// </summary>
		protected override void DemandAttributes (object attributes) { }

		public IAttributeParameterList ParameterList
		{
			get
			{
				// Checked again inside the lock so two threads reading at once build only one
				// list; reflection over the live instance happens only on first access.
				if (this.parameterList == null)
				{
					lock (this.SyncRoot)
					{
						if (this.parameterList == null)
							this.parameterList =
								new AttributeParameterList (this, this.attr);
					}
				}
				return this.parameterList;
			}
		}

		public IAttributeTargetValue Target { get { return this.target; } }

		GeneralName ICodeCompletionAttribute.TypeName {
			get {
				ITypeLiteral lit = this.attributeType.Value;
				return lit.Name;
			}
		}

		/// <summary>
		/// Yields positional parameters before named ones, so callers see entries with a null Name
		/// first.
		/// </summary>
		IEnumerable<ICodeCompletionAttributeParameter> ICodeCompletionAttribute.Parameters {
			get {
				IAttributeParameterList parms = this.ParameterList;
				foreach (ICodeCompletionAttributeParameter parm 
				         in parms.PositionalParameters)
				{
					yield return parm;
				}
				foreach (ICodeCompletionAttributeParameter parm
				         in parms.NamedParameters)
				{
					yield return parm;
				}
			}
		}

		AttributeTarget ICodeCompletionAttribute.Target {
			get { return this.target.Value; }
		}
		
		bool ICodeCompletionAttribute.HasProperty(string propertyName) {
			if (propertyName == null)
				throw new ArgumentNullException ("propertyName");
			
			// Type.GetProperty matches public properties, including inherited ones, by exact
			// case-sensitive name.
			return this.attrType.GetProperty(propertyName) != null;
		}
		
		object ICodeCompletionAttribute.GetValue (string propertyName) {
			if (propertyName == null)
				throw new ArgumentNullException ("propertyName");
			
			// Returns null both when the property is missing and when its getter throws, so a null
			// result cannot be told apart from a property whose value is null.
			PropertyInfo info = this.attrType.GetProperty(propertyName);
			try {
				return info != null ? info.GetValue(this.attr, null) : null;
			}
			catch {
				return null;
			}
		}
	}

	/// <summary>
	/// Value that can be used ambiguously to represent a variety of types, as
	/// well as not having limititations on internal type representation (with
	/// some caveats, namely string values can be stored uniquely in the design-time
	/// model).
	/// 
	/// This abstract class basically just defines an interface that a subclass of
	/// a specific <see cref="MELMEREN.SourceCode.Languages.DataType" />s is required
	/// to implement.
	/// </summary>
	public abstract class GeneralValue
		: DataObject, IGeneralValue
	{
		public GeneralValue (DataObject creator) : base (creator) { /* EMPTY BODY */ }

		/// <summary>
		/// Raised when <c>Value</c> is altered.
		/// </summary>
		public event ChangeEventHandler ValueChanged {
			// Subscriptions are ignored in this class, so handlers added here are never called.
			add { /* EMPTY BODY */ }
			remove { /* EMPTY BODY */ }
		}

		/// <summary>
		/// Alters or retrieves the internal value represented by the object (direct
		/// type not specified).
		/// </summary>
		/// <remarks>
		/// <para>
		/// Setting via this property is generally only useful internally, within the
		/// class/namespace. This is useful, for example, when taking a value from one <c>GeneralValue</c>
		/// class, and stuffing it into another, or doing ad-hoc serialization.
		/// </para>
		/// </remarks>
		public abstract object UntypedValue { get; set; }
	}

	public class AttributeTargetValue
		: GeneralValue, IAttributeTargetValue
	{
		/// <summary>
		/// Shared instances with no creator for the five common targets; GetAttributeTargetValue
		/// hands these out instead of allocating.
		/// </summary>
		public static readonly AttributeTargetValue UnspecifiedValue =
			new AttributeTargetValue (null, AttributeTarget.Unspecified);
		
		public static readonly AttributeTargetValue ReturnValue =
			new AttributeTargetValue (null, AttributeTarget.Return);
		
		public static readonly AttributeTargetValue ParamValue =
			new AttributeTargetValue (null, AttributeTarget.Parameter);
		
		public static readonly AttributeTargetValue AssemblyValue =
			new AttributeTargetValue (null, AttributeTarget.Assembly);
		
		public static readonly AttributeTargetValue ModuleValue =
			new AttributeTargetValue (null, AttributeTarget.Module);

		private AttributeTarget val;
		
		public static AttributeTargetValue GetAttributeTargetValue (AttributeTarget value) {
			switch (value) {
			case AttributeTarget.Unspecified:
				return UnspecifiedValue;
			case AttributeTarget.Return:
				return ReturnValue;
			case AttributeTarget.Assembly:
				return AssemblyValue;
			case AttributeTarget.Module:
				return ModuleValue;
			case AttributeTarget.Parameter:
				return ParamValue;
			default:
				// Any other target gets a fresh instance on each call, so reference equality holds
				// only for the five shared values.
				return new AttributeTargetValue (null, value);
			}
		}
		
		protected AttributeTargetValue (DataObject creator, AttributeTarget value)
			: base (creator)
		{
			this.val = value;
		}
		
		/// <summary>
		/// The target is fixed at construction; both setters throw.
		/// </summary>
		public AttributeTarget Value {
			get { return this.val; }
			set { throw this.BuildReadOnlyException (); }
		}
		
		public override object UntypedValue {
			get { return this.val; }
			set { throw this.BuildReadOnlyException (); }
		}
	}

	public class AttributeCollection
		: DataObjectCollection, IAttributeCollection
	{
		public AttributeCollection (DataObject owner) : base (owner) { /* EMPTY BODY */ }

		/// <summary>
		/// Loads the given list immediately; a null or empty list leaves the collection empty and
		/// its name hash null.
		/// </summary>
		public AttributeCollection (DataObject owner, ArrayList attribs)
			: this (owner) 
		{
			LoadContent (attribs);
		}
		
		IAttribute IAttributeCollection.this [int index] {
			get { return (IAttribute) GetAt (index); }
		}
		
		public Attribute this[int index] {
			get { return (Attribute) GetAt (index); }
		}
		
		/// <summary>
		/// Through the interface the collection is read-only; the public Add below still appends.
		/// </summary>
		int IAttributeCollection.Add (IAttribute value) {
			throw BuildReadOnlyException ();
		}

		void IAttributeCollection.Remove (IAttribute value) {
			throw BuildReadOnlyException ();
		}

		bool IAttributeCollection.Contains (IAttribute value) {
			return this.InnerList.Contains (value);
		}

		[CLSCompliant(false)]
		public void CopyTo (IAttribute[] array, int index) {
			this.InnerList.CopyTo (array, index);
		}
		
		/// <summary>
		/// Matches against the full type names recorded by LoadContent, so it succeeds only when
		/// Utility.Format of the name equals such a full name. Attributes appended with Add are not
		/// recorded in the hash, and a collection loaded empty returns false.
		/// </summary>
		public bool IsDefined (GeneralName name) {
			if (name == null)
				throw new ArgumentNullException ("name");
			
			if (this.hash == null)
				return false;
			return this.hash.Contains (Utility.Format (name));
		}
		
		/// <summary>
		/// A null name yields every attribute; otherwise each attribute's type literal is formatted
		/// and compared as text. The filtering runs lazily, as the result is enumerated.
		/// </summary>
		public IEnumerable<ICodeCompletionAttribute> FilterAttributes (GeneralName name) {
			string nameStr = name != null ? Utility.Format (name) : null;
			foreach (Attribute attr in this) {
				if (nameStr == null || Utility.Format (attr.AttributeType.Value) == nameStr)
					yield return attr;
			}
		}
		
		System.Collections.IEnumerable IAttributeCollection.FilterAttributes (GeneralName name) {
			return this.FilterAttributes (name);
		}
		
		/// <summary>
		/// A null name returns every entry as an array; otherwise null entries are skipped and the
		/// rest are compared as formatted text, as in FilterAttributes.
		/// </summary>
		public IAttribute[] GetAttributes (GeneralName name) {
			if (name == null)
				return (IAttribute[]) this.InnerList.ToArray (typeof (IAttribute));
			
			string nameStr = Utility.Format(name);
			List<IAttribute> matches = new List<IAttribute>(2);
			foreach (IAttribute attr in this) {
				if (attr != null && Utility.Format(attr.AttributeType.Value) == nameStr)
					matches.Add (attr);
			}
			
			return matches.ToArray();
		}

		public void Add (Attribute value)
		{
			this.InnerList.Add (value);
		}

		/// <summary>
		/// Orders by short class name with String.Compare, so e.g. ObsoleteAttribute sorts before
		/// SerializableAttribute whatever their namespaces.
		/// </summary>
		private class AttributeComparer : System.Collections.IComparer {
			public int Compare (object x, object y)
			{
				return String.Compare (
					((LanguageEntity.AttributeInfo) x).Attribute.GetType ().Name, 
					((LanguageEntity.AttributeInfo) y).Attribute.GetType ().Name);
			}
		}
		
		/// <summary>
		/// Set of full attribute type names, created when the first attribute is loaded; null means
		/// nothing was loaded.
		/// </summary>
		private Hashtable hash;
		
		private void LoadContent (ArrayList attribs) {
			if (attribs != null && attribs.Count > 0) {
				// Sorts the caller's list in place, so the caller sees the new order too.
				attribs.Sort (new AttributeComparer());
				
				foreach (object obj in attribs) {
					if (this.hash == null)
						this.hash = new Hashtable();
					
					LanguageEntity.AttributeInfo info = (LanguageEntity.AttributeInfo) obj;
					// Each full name is recorded once, but repeated attributes of the same class
					// still get their own Attribute entries.
					if (!this.hash.Contains (info.Attribute.GetType().FullName))
						this.hash.Add (info.Attribute.GetType().FullName, true);
					
					// The owner is cast with as, so an owner that is not a LanguageEntity is
					// passed on as a null creator.
					InnerList.Add (new Attribute (this.parent as LanguageEntity,
					               info.Attribute.GetType(), info.Target,
	                               info.Attribute));
				}
			}
		}
	}

	public class AttributeParameterList : DataObject, IAttributeParameterList
	{
		internal PositionalParameterCollection positionalParameters;
		internal NamedParameterCollection namedParameters;
		
		/// <summary>
		/// Both collections must exist before LoadContent, which fills them.
		/// </summary>
		public AttributeParameterList (
			LanguageEntity creator, System.Attribute instance) : base (creator)
		{
			this.namedParameters = new NamedParameterCollection (this);
			this.positionalParameters  = new PositionalParameterCollection (this);
			this.LoadContent (instance);
		}
		
		/// <summary>
		/// Public properties are read first, in the order reflection returns them, then public
		/// fields. Each member is tried on its own, so a failing getter or formatter only skips
		/// that member.
		/// </summary>
		private void LoadContent (System.Attribute instance) {
			Type instanceType = instance.GetType();
			PropertyInfo[] props = instanceType.GetProperties();
			int i = 0, length = props.Length;
			while (i < length) {
				PropertyInfo info = props[i++];
				try {
					// GetGetMethod returns only a public getter, so a property whose getter is not
					// public throws here and is skipped by the catch.
					if (info.CanRead && info.GetGetMethod().IsPublic) {
						object value = info.GetValue (instance, null);
						// Null values, and values the current language's formatter cannot format,
						// produce no parameter.
						if (value != null && 
						    MELMEREN.SourceCode.Languages.LanguageManager
						      .CurrentLanguage.CreateFormatter().CanFormatValue(value)) {
							string text =
								MELMEREN.SourceCode.Languages.LanguageManager.CurrentLanguage
								  .CreateFormatter().FormatValue(value);
							
							// If the value is 0, don't bother with this - this is
							// typically the default for most attributes.  Note that
							// this isn't specific to attributes, necessarily, but
							// it is the mother of all "magic" numbers.
							if (text == "0") continue;
							
							// A settable property becomes a named parameter pairing its name with
							// the text; a get-only property becomes a positional parameter holding
							// only the text.
							if (info.CanWrite) {
								namedParameters.Add (new NamedParameter (this, info.Name, text));
							} else {
								positionalParameters.Add (new PositionalParameter (this, text));
							}
						}
					}	
				}
				catch (Exception) {}
			}
			
			FieldInfo[] fields = instanceType.GetFields();
			for (int fieldIndex = 0, numFields = fields.Length; fieldIndex < numFields;
			     ++fieldIndex)
			{
				FieldInfo field = fields[fieldIndex];
				
				try {
					// Static fields are skipped.
					if (field.IsPublic && !field.IsStatic) {
						object value = field.GetValue (instance);
						if (value != null && 
						    MELMEREN.SourceCode.Languages.LanguageManager
						      .CurrentLanguage.CreateFormatter ().CanFormatValue (value))
						{
							string text = MELMEREN.SourceCode.Languages.LanguageManager
							  .CurrentLanguage.CreateFormatter ().FormatValue (value);
							
							// If the value is 0, don't bother with this - this is
							// typically the default for most attributes.  Note that
							// this isn't specific to attributes, necessarily, but
							// it is the mother of all "magic" numbers.
							if (text == "0" || text == "false") continue;
							
							// Fields also skip "false", unlike properties. A writable field whose
							// name lacks the m_ or _ prefix becomes named; a readonly or prefixed
							// field becomes positional, holding only its formatted text.
							if (!field.IsInitOnly && !field.Name.StartsWith ("m_") &&
							    !field.Name.StartsWith ("_")) {
								namedParameters.Add (new NamedParameter (this, field.Name, text));
							} else {
								positionalParameters.Add (new PositionalParameter (this, text));
							}
						}
					}
				}
				catch (Exception) {} 
			}
		}
		

		/// <summary>
		/// Class-typed views of the same collections the interface properties return.
		/// </summary>
		public PositionalParameterCollection PositionalParameters {
			get { return this.positionalParameters; }
		}
		
		public NamedParameterCollection NamedParameters {
			get { return this.namedParameters; }
		}
		
		IPositionalParameterCollection IAttributeParameterList.PositionalParameters {
			get { return this.positionalParameters; }
		}
		
		INamedParameterCollection IAttributeParameterList.NamedParameters {
			get { return this.namedParameters; }
		}
		
	}

	[Serializable]
	public class PositionalParameterCollection
		: DataObjectCollection, IPositionalParameterCollection
	{
		public PositionalParameterCollection (DataObject owner) : base (owner) { /* EMPTY BODY */ }

		int IPositionalParameterCollection.IndexOf (IPositionalParameter value) {
			return this.InnerList.IndexOf (value);
		}

		public PositionalParameter this[int index] {
			get { return (PositionalParameter) GetAt (index); }
		}

		IPositionalParameter IPositionalParameterCollection.this [int index] {
			get { return (PositionalParameter) GetAt (index); }
		}

		/// <summary>
		/// Interface mutators throw read-only; the public Add is the way in, used while parameters
		/// are loaded.
		/// </summary>
		int IPositionalParameterCollection.Add (IPositionalParameter value) {
			throw BuildReadOnlyException ();
		}

		void IPositionalParameterCollection.Remove (IPositionalParameter value) {
			throw BuildReadOnlyException ();
		}

		void IPositionalParameterCollection.Insert (int index, IPositionalParameter value) {
			throw BuildReadOnlyException ();
		}

		bool IPositionalParameterCollection.Contains (IPositionalParameter value) {
			return this.InnerList.Contains (value);
		}
		
		public int IndexOf (PositionalParameter value) {
			return this.InnerList.IndexOf (value);
		}
		
		public void CopyTo (IPositionalParameter[] array, int index) {
			this.InnerList.CopyTo (array, index);
		}
		
		public int Add (PositionalParameter value) {
			return this.InnerList.Add (value);
		}

	}

	[Serializable]
	public class NamedParameterCollection
		: DataObjectCollection, INamedParameterCollection
	{
		public NamedParameterCollection (DataObject owner) : base (owner) { /* EMPTY BODY */ }

		public NamedParameter this[int index] {
			get { return (NamedParameter) GetAt (index); }
		}

		INamedParameter INamedParameterCollection.this[int index] {
			get { return (NamedParameter) GetAt (index); }
		}

		/// <summary>
		/// Read-only through the interface as well; AttributeParameterList fills this collection
		/// through the public Add.
		/// </summary>
		int INamedParameterCollection.Add (INamedParameter value) {
			throw BuildReadOnlyException ();
		}

		void INamedParameterCollection.Remove (INamedParameter value) {
			throw BuildReadOnlyException ();
		}

		void INamedParameterCollection.Insert (int index, INamedParameter value) {
			throw BuildReadOnlyException ();
		}

		bool INamedParameterCollection.Contains (INamedParameter value) {
			return this.InnerList.Contains (value);
		}

		public void CopyTo (INamedParameter[] array, int index) {
			this.InnerList.CopyTo (array, index);
		}

		public int IndexOf (INamedParameter value) {
			return this.InnerList.IndexOf (value);
		}

		public int Add (NamedParameter value) {
			return this.InnerList.Add (value);
		}

	}

	/// <summary>
	/// Keeps the parameter's formatted value text as a StringValue owned by this object.
	/// </summary>
	public class PositionalParameter : DataObject, IPositionalParameter, ICodeCompletionAttributeParameter
	{
		internal StringValue expression;

		public PositionalParameter (DataObject owner, string expression)
			: base (owner)
		{
			this.expression = new StringValue (this, expression);
		}

		IStringValue IPositionalParameter.Expression {
			get { return this.expression; }
		}

		public StringValue Expression { get { return this.expression; } }

		/// <summary>
		/// This class records no raw value, so it returns the shared false value.
		/// </summary>
		public IBooleanValue RawValue { get { return BooleanValue.FalseValue; } }
		
		/// <summary>
		/// A null name marks the parameter as positional for code completion.
		/// </summary>
		string ICodeCompletionAttributeParameter.Name {
			get { return null; }
		}
		
		string ICodeCompletionAttributeParameter.Expression {
			get { return this.expression.Value; }
		}
	}

	/// <summary>
	/// Listing ICodeCompletionAttributeParameter again makes these explicit members replace the
	/// base class's mapping, so Name returns the member name instead of null.
	/// </summary>
	public class NamedParameter : PositionalParameter, INamedParameter, IPositionalParameter, ICodeCompletionAttributeParameter
	{
		internal StringValue memberName;

		public NamedParameter (DataObject owner, string memberName, string expression)
			: base (owner, expression)
		{
			// The member name is the property or field name that reflection reported.
			this.memberName = new StringValue (this, memberName);
		}
		
		IStringValue INamedParameter.MemberName { get { return this.memberName; } }

		public StringValue MemberName { get { return this.memberName; } }

		string ICodeCompletionAttributeParameter.Name {
			get { return this.memberName.Value; }
		}
		
		string ICodeCompletionAttributeParameter.Expression {
			get { return this.expression.Value; }
		}
	}
}
