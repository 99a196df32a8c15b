/*
 * Models a property as name, type, get and set accessors and an optional explicit interface, each
 * owned by the property, plus XML documentation created on first use. The factory gives a
 * generated name, the int type and two accessors holding empty TextCode that shares the property's
 * SyncLock. Replacing an accessor unlinks the old child, links the new one and raises the matching
 * event and then OnChanged. For code completion the property is its own container, lists nothing,
 * and reports ReadOnly and WriteOnly flags from which accessors are declared.
 */
using System;
using System.Runtime.CompilerServices;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional=true)]
	[XMLElement(400, "setAccessor", "Set")]
	[XMLElement(600, "interfaceType", "Implements")]
	[XMLAttribute("name", "Name")]
	[XMLElement(200, "type", "Type")]
	[XMLElement(300, "getAccessor", "Get")]
	public class Property : LinkageTypeMember, IProperty, ICodeCompletionObject, ICodeCompletionContainer
	{
		/// <summary>
		/// Null until first read through XmlDocumentation, which creates it under a double-checked
		/// lock on the instance.
		/// </summary>
		protected XmlDocumentation xmlDocumentation;

		public override bool HasXmlDocumentation
		{
			get
			{
				return (xmlDocumentation != null);
			}
		}

		public override XmlDocumentation XmlDocumentation
		{
			get
			{
				if (xmlDocumentation == null)
				{
					lock (this)
					{
						if (xmlDocumentation == null)
						{
							xmlDocumentation = new XmlDocumentation(this);
						}
					}
				}

				return xmlDocumentation;
			}
		}

		public static Property CreateProperty( LanguageEntity parent)
		{
			// With a null parent the raw property pattern becomes the name.
			string name = NameCreation.NamePatterns.PropertyPattern;

			if (parent != null)
			{
				name = NameCreation.CreateName(parent, name);
			}

			// Accessors are first built with null code; the two lines after give each its own
			// TextCode.
			Property prop = new Property(
				parent, name, LanguageManager.CurrentLanguage.BuiltinTypes.intT,
				MemberAccess.PublicInternal, MemberScope.InstanceVirtual, CodeLinkage.None,
				false, null, null);

			// Both accessor texts are built on the property's SyncLock, so edits to either lock
			// the same object as the property.
			prop.GetAccessor.Code.Value = new TextCode(null, prop.SyncLock);
			prop.SetAccessor.Code.Value = new TextCode(null, prop.SyncLock);

			return prop;
		}

		protected Property(XmlLoaderInfo info): base( info)
		{}

		/// <summary>
		/// Used by deep cloning; unlike the factory, this uses the void type and an empty name.
		/// </summary>
		public Property(LanguageEntity owner)
			: this(owner, String.Empty,
			LanguageManager.CurrentLanguage.BuiltinTypes.voidT,
			MemberAccess.PublicInternal, MemberScope.InstanceVirtual, CodeLinkage.None,
			false, null, null)	{}

		public Property( LanguageEntity owner,
			string name,
			ITypeReference type,
			MemberAccess access,
			MemberScope scope,
			CodeLinkage virtuality,
			bool hidingAllowed,
			Code getCode,
			Code setCode
			) : base( owner, access, scope, hidingAllowed, virtuality)
		{
			this.name = new StringValue( this, name);
			this.type = new TypeReference( this, type);
			getAccessor = new Accessor(this, getCode);
			setAccessor = new Accessor(this, setCode);
			// Starts with a null name; ExplicitImplementingInterface and the completion interface
			// name test IsAssigned on this reference.
			interfaceType = new TypeReference(this, (GeneralName)null, true);
		}

		public static Property CreateDeepClone(IProperty property)
		{
			if (property == null)
			{
				throw new ArgumentNullException("property");
			}

			// Ownerless clone that OnCreateDeepClone then fills from the source.
			Property ret = new Property((LanguageEntity)null);
			ret.OnCreateDeepClone(property);

			return(ret);
		}

		/// <summary>
		/// Copies name, type, interface and the accessors, each accessor into the clone's own.
		/// </summary>
		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			base.OnCreateDeepClone(codeObject);

			IProperty property = codeObject as IProperty;

			if (property == null)
			{
				throw new ArgumentNullException("codeObject");
			}

			Name.Value = property.Name.Value;

			// Type and interface references become new deep clones linked as children, while each
			// accessor copies the source into itself using this property's SyncLock.
			LinkChildObject(type = TypeReference.CreateDeepClone(property.Type));
			getAccessor.CopyDeepClone(property.GetAccessor, SyncLock);
			setAccessor.CopyDeepClone(property.SetAccessor, SyncLock);
			LinkChildObject(interfaceType = TypeReference.CreateDeepClone(property.ExplicitInterface));
		}

		ITypeReference IExplicitInterfaceImplementation.ExplicitInterface
		{
			get
			{
				return interfaceType;
			}
		}

		public TypeReference ExplicitInterface
		{
			get
			{
				return interfaceType;
			}
		}

		IStringValue IHasName.Name
		{
			get
			{
				return name;
			}
		}

		ITypeReference IHasType.Type
		{
			get
			{
				return type;
			}
		}

		IAccessor IProperty.GetAccessor
		{
			get
			{
				return GetAccessor;
			}
			set
			{
				// An IAccessor that is not an Accessor throws InvalidCastException here; null goes
				// on to the setter's check.
				GetAccessor = (Accessor)value;
			}
		}

		IAccessor IProperty.SetAccessor
		{
			get
			{
				return SetAccessor;
			}
			set
			{
				SetAccessor = (Accessor)value;
			}
		}

		public StringValue Name
		{
			get
			{
				return name;
			}
		}

		public TypeReference Type
		{
			get
			{
				return type;
			}
		}

		#region Explicit accessor
		public Accessor GetAccessor
		{
			get
			{
				return getAccessor;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("GetAccessor");
				}

				// Assigning the instance already held does nothing and raises no event.
				if (value != getAccessor)
				{
					// The old accessor is unlinked before the new one is linked, so only one of
					// them is a child afterwards.
					UnlinkChildObject(getAccessor);
					getAccessor = value;
					LinkChildObject(getAccessor);
					OnGetAccessorChanged( new ChangeEventArgs(this));
				}
			}
		}

		public Accessor SetAccessor
		{
			get
			{
				return setAccessor;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("SetAccessor");
				}

				if (value != setAccessor)
				{
					UnlinkChildObject(setAccessor);
					setAccessor = value;
					LinkChildObject(setAccessor);
					OnSetAccessorChanged( new ChangeEventArgs(this));
				}
			}
		}

		/// <summary>
		/// Synchronized makes subscribing and unsubscribing lock on the instance.
		/// </summary>
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event ChangeEventHandler GetAccessorChanged;

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event ChangeEventHandler SetAccessorChanged;

		protected virtual void OnGetAccessorChanged(ChangeEventArgs e)
		{
			// The specific event fires before OnChanged, so its handlers run before the general
			// change handlers.
			if (GetAccessorChanged != null)
			{
				GetAccessorChanged(this, e);
			}

			OnChanged(e);
		}

		protected virtual void OnSetAccessorChanged(ChangeEventArgs e)
		{
			if (SetAccessorChanged != null)
			{
				SetAccessorChanged(this, e);
			}

			OnChanged(e);
		}
		#endregion Explicit accessor

		#region Explicit interface member implementation

		public bool ExplicitImplementingInterface
		{
			get
			{
				// True only when the interface reference has been assigned.
				return ExplicitInterface.IsAssigned;
			}
		}
		#endregion Explicit interface member implementation

		#region Code completion
		CodeCompletionClassification IHasCodeCompletionClassification.Classification
		{
			get
			{
				return CodeCompletionClassification.Property;
			}
		}

		string ICodeCompletionObject.Name
		{
			get
			{
				return name.Value;
			}
		}

		GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
		{
			get
			{
				// Returns null when the reference is unassigned or holds no literal; otherwise the
				// literal's name.
				if (!interfaceType.IsAssigned)
				{
					return null;
				}

				ITypeLiteral value = interfaceType.Value;

				if (value == null)
				{
					return null;
				}

				return(value.Name);
			}
		}

		ICodeCompletionContainer ICodeCompletionObject.Container
		{
			get
			{
				return(this);
			}
		}

		ITypeLiteral ICodeCompletionObject.Type
		{
			get
			{
				return type.Value;
			}
		}

		protected override CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				CodeCompletionAdditionals ret = base.CodeCompletionAdditionals;

				// A declared set accessor adds WriteOnly and a declared get accessor adds
				// ReadOnly; with both declared, both flags are set.
				if (setAccessor.IsDeclared.Value)
				{
					ret |= CodeCompletionAdditionals.WriteOnly;
				}

				if (getAccessor.IsDeclared.Value)
				{
					ret |= CodeCompletionAdditionals.ReadOnly;
				}

				return ret;
			}
		}

		/// <summary>
		/// All listing methods are empty, so completion with the property as container adds nothing
		/// from here.
		/// </summary>
		void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result)
		{}

		void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result)
		{}

		void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result)
		{}

		void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result)
		{}

		void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result)
		{}

		void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result)
		{}

		void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result)
		{}
		#endregion

		/// <summary>
		/// Created by the full constructor; type and interfaceType are replaced during deep
		/// cloning, and the accessors through their setters.
		/// </summary>
		internal StringValue name;
		internal TypeReference type;
		internal Accessor getAccessor;
		internal Accessor setAccessor;
		internal TypeReference interfaceType;
	}
}
