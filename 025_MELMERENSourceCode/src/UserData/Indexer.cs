using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Represents the data of an indexer.
	/// </summary>
	[Serializable]
	[XMLElement(100, "type", "Type")]
	[XMLElement(200, "formalParameters", "Parameters")]
	[XMLElement(300, "getAccessor", "Get")]
	[XMLElement(400, "setAccessor", "Set")]
	[XMLElement(600, "interfaceType", "Implements")]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional = true)]
	[XMLAttribute("virtuality", "Virtuality")]
	[XMLAttribute("hidingAllowed", "IsHiding", Default = false)]
	public class Indexer : AccessTypeMember, IIndexer, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.IHasCodeCompletionClassification, MELMEREN.CodeCompletion.ICodeCompletionContainer
	{
		/// <summary>
		/// Whether the member has documentation.
		/// </summary>
		public override bool HasXmlDocumentation
		{
			get
			{
				// True only once the XmlDocumentation getter has run, since that getter creates
				// the object on first read; reading XmlDocumentation therefore changes what this
				// property returns.
				return (this.xmlDocumentation) != null;
			}
		}
		/// <summary>
		/// The documentation of the type.
		/// </summary>
		public override XmlDocumentation XmlDocumentation
		{
			get
			{
				// Double-checked lazy creation: the outer test skips the lock once the object
				// exists, the inner test stops two threads that both passed the outer test from
				// creating two instances.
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
		/// <summary>
		/// The documentation of the type. Can be null, if the type has no documentation.
		/// </summary>
		protected XmlDocumentation xmlDocumentation = null;
		/// <summary>
		/// Creates a new indexer with the programming language of the current current.
		/// </summary>
		/// <param name="parent">The owner of the new indexer.</param>
		/// <returns>The indexer.</returns>
		public static Indexer CreateIndexer(LanguageEntity parent)
		{
			// The indexer starts with object as element type, public access, default linkage, no
			// hiding and no accessor code; both accessors then get empty text code.
			Indexer retVal = new Indexer(
				parent,
				LanguageManager.CurrentLanguage.BuiltinTypes.objectT,
				MemberAccess.Public,
				CodeLinkage.AbstractDefault,
				false,
				null, null);
			// The text code shares the indexer's SyncLock so that edits to the accessor bodies
			// lock the same object as the indexer.
			retVal.GetAccessor.Code.Value = new TextCode(null, retVal.SyncLock);
			retVal.SetAccessor.Code.Value = new TextCode(null, retVal.SyncLock);
			return retVal;
		}
		/// <summary>
		/// Initializes a new instance of Indexer.
		/// </summary>
		/// <param name="info">An object that contains the data for the new type.</param>
		protected Indexer(XmlLoaderInfo info)
			: base(info)
		{
		}
		/// <summary>
		/// Creates a new indexer.
		/// </summary>
		/// <param name="owner">The owner of the new indexer.</param>
		public Indexer(LanguageEntity owner)
			: this(owner, LanguageManager.CurrentLanguage.BuiltinTypes.voidT, MemberAccess.Public, CodeLinkage.AbstractDefault, false, null, null)
		{
		}
		/// <summary>
		/// Every child value is created with this indexer as owner; the explicit interface starts
		/// as an unassigned reference built from a null name.
		/// </summary>
		public Indexer(
			LanguageEntity owner,
			ITypeReference type,
			MemberAccess access,
			CodeLinkage virtuality,
			bool hidingAllowed,
			Code getCode,
			Code setCode)
			: base(owner, access)
		{
			this.type = new TypeReference(this, type);
			this.formalParameters = new FormalParameterList(this);
			this.getAccessor = new Accessor(this, getCode);
			this.setAccessor = new Accessor(this, setCode);
			this.interfaceType = new TypeReference(this, (MELMEREN.CodeCompletion.GeneralName)null, true);
			this.virtuality = new CodeLinkageValue(this, virtuality);
			this.hidingAllowed = new BooleanValue(this, hidingAllowed);
		}
		/// <summary>
		/// Creates a deep clone of an indexer.
		/// </summary>
		/// <param name="indexer">The indexer that should be cloned.</param>
		/// <returns>The indexer with the deep cloned data.</returns>
		public static Indexer CreateDeepClone(IIndexer indexer)
		{
			if (indexer == null) throw new ArgumentNullException("indexer");
			// A null owner gives a detached clone; OnCreateDeepClone then overwrites the defaults
			// with copies of the source's data.
			Indexer retVal = new Indexer((LanguageEntity)null);
			retVal.OnCreateDeepClone(indexer);
			return retVal;
		}
		/// <summary>
		/// The method cascades a OnCreateDeepClone in a correct way.
		/// </summary>
		/// <param name="codeObject">The object who copies the data into the current code object.</param>
		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			// The base copy runs first so that inherited members are filled before the indexer's
			// own data is copied.
			base.OnCreateDeepClone(codeObject);
			IIndexer indexer = codeObject as IIndexer;
			if (indexer == null) throw new ArgumentNullException("codeObject");
			// The cloned type replaces the one from the constructor and is linked as a child so
			// changes in it reach this indexer.
			LinkChildObject(this.type = TypeReference.CreateDeepClone(indexer.Type));
			// A source without a parameter list keeps the empty list from the constructor.
			if (indexer.FormalParameters != null)
			{
				if (indexer.FormalParameters.ArrayParameter != null)
				{
					this.FormalParameters.ArrayParameter = ArrayFormalParameter.CreateDeepClone(indexer.FormalParameters.ArrayParameter);
				}
				// Fixed parameters are appended in source order, so the clone keeps the same
				// positions; they are added to the existing list, which is empty only on a fresh
				// clone.
				for (int i = 0; i < indexer.FormalParameters.FixedParameters.Count; i++)
				{
					this.FormalParameters.FixedParameters.Add(
						FixedFormalParameter.CreateDeepClone(
						indexer.FormalParameters.FixedParameters[i]));
				}
			}
			// Linkage, hiding and the accessors are copied into the existing objects rather than
			// replaced, so their owner stays this indexer.
			this.virtuality.Value = indexer.Linkage.Value;
			this.hidingAllowed.Value = indexer.IsHiding.Value;
			this.getAccessor.CopyDeepClone(indexer.GetAccessor, this.SyncLock);
			this.setAccessor.CopyDeepClone(indexer.SetAccessor, this.SyncLock);
			LinkChildObject(this.interfaceType = TypeReference.CreateDeepClone(indexer.ExplicitInterface));
		}
		ITypeReference IExplicitInterfaceImplementation.ExplicitInterface
		{
			get
			{
				return this.interfaceType;
			}
		}
		ICodeLinkageValue IHasLinkage.Linkage
		{
			get
			{
				return this.virtuality;
			}
		}
		ITypeReference IHasType.Type
		{
			get
			{
				return this.type;
			}
		}
		IFormalParameterList IHasFormalParameterList.FormalParameters
		{
			get
			{
				return this.FormalParameters;
			}
		}

		IAccessor IIndexer.GetAccessor
		{
			get
			{
				return this.GetAccessor;
			}
			set
			{
				// The cast throws InvalidCastException when the interface is given an IAccessor
				// that is not an Accessor.
				this.GetAccessor = (Accessor)value;
			}
		}

		IAccessor IIndexer.SetAccessor
		{
			get
			{
				return this.SetAccessor;
			}
			set
			{
				this.SetAccessor = (Accessor)value;
			}
		}
		/// <summary>
		/// The explicit interface methode.
		/// </summary>
		public TypeReference ExplicitInterface
		{
			get
			{
				return this.interfaceType;
			}
		}
		/// <summary>
		/// The virtual state of the variable.
		/// </summary>
		public CodeLinkageValue Linkage
		{
			get
			{
				return this.virtuality;
			}
		}
		internal TypeReference type;
		/// <summary>
		/// The type of the variable object.
		/// </summary>
		public TypeReference Type
		{
			get
			{
				return this.type;
			}
		}
		internal FormalParameterList formalParameters;
		/// <summary>
		/// The list of formal parameters of the variable object.
		/// </summary>
		public FormalParameterList FormalParameters
		{
			get
			{
				return this.formalParameters;
			}
		}
		internal Accessor getAccessor;
		/// <summary>
		/// The get accessor.
		/// </summary>
		public Accessor GetAccessor
		{
			get 
			{
				return this.getAccessor;
			}
			set
			{
				// Null is rejected because the code-completion flags and other readers use both
				// accessors without null checks.
				if (value == null) throw new ArgumentNullException("GetAccessor");
				// Assigning the same accessor again neither relinks it nor raises a change event.
				if (value != this.getAccessor)
				{
					// The old accessor is unlinked before the new one is linked so that only one
					// accessor holds this indexer as parent.
					UnlinkChildObject(this.getAccessor);
					this.getAccessor = value;
					LinkChildObject(this.getAccessor);
					this.OnGetAccessorChanged(new ChangeEventArgs(this));
				}
			}
		}
		/// <summary>
		/// Raises the GetAccessorChanged event.
		/// </summary>
		/// <param name="e">Provides data for the ChangeEvent event.</param>
		protected virtual void OnGetAccessorChanged(ChangeEventArgs e)
		{
			// The specific event fires before the general Changed notification.
			if (this.GetAccessorChanged != null) this.GetAccessorChanged(this, e);
			this.OnChanged(e);
		}
		/// <summary>
		/// Represents an event handler called after the change of the get accessor.
		/// </summary>
		public event ChangeEventHandler GetAccessorChanged;
		internal Accessor setAccessor;
		/// <summary>
		/// The set accessor.
		/// </summary>
		public Accessor SetAccessor
		{
			get 
			{
				return this.setAccessor;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("SetAccessor");
				if (value != this.setAccessor)
				{
					UnlinkChildObject(this.setAccessor);
					this.setAccessor = value;
					LinkChildObject(this.setAccessor);
					this.OnSetAccessorChanged(new ChangeEventArgs(this));
				}
			}
		}
		/// <summary>
		/// Raises the SetAccessorChanged event.
		/// </summary>
		/// <param name="e">Provides data for the ChangeEvent event.</param>
		protected virtual void OnSetAccessorChanged(ChangeEventArgs e)
		{
			if (this.SetAccessorChanged != null) this.SetAccessorChanged(this, e);
			this.OnChanged(e);
		}
		/// <summary>
		/// Represents an event handler called after the change of the set accessor.
		/// </summary>
		public event ChangeEventHandler SetAccessorChanged;
		/// <summary>
		/// The scope of the member.
		/// </summary>
		public override MemberScopeValue Scope
		{
			get
			{
				// Indexers are always reported as instance members.
				return MemberScopeValue.InstanceValue;
			}
		}
		internal TypeReference interfaceType;
		internal MELMEREN.SourceCode.UserData.CodeLinkageValue virtuality;
		internal BooleanValue hidingAllowed;

		/// <summary>
		/// Can the implementation of the member hid the implementation of a parent member?
		/// </summary>
		public override BooleanValue IsHiding
		{
			get
			{
				return this.hidingAllowed;
			}
		}

		/// <summary>
		/// Is the explicit interface member in the base type?
		/// </summary>
		public bool ExplicitImplementingInterface
		{
			get
			{
				// Assigned means the indexer explicitly implements an interface member.
				return this.ExplicitInterface.IsAssigned;
			}
		}

		#region ICodeCompletionObject Members

		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification
		{
			get
			{
				return MELMEREN.CodeCompletion.CodeCompletionClassification.Indexer;
			}
		}
		
		MELMEREN.CodeCompletion.GeneralName MELMEREN.CodeCompletion.ICodeCompletionObject.ExplicitlyImplementedInterface
		{
			get
			{
				// An unassigned or unresolved interface reference yields null, meaning no explicit
				// implementation.
				if (!this.interfaceType.IsAssigned) return null;
				MELMEREN.CodeCompletion.ITypeLiteral lit = this.interfaceType.Value;
				if (lit == null) return null;
				return lit.Name;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container
		{
			get
			{
				return this;
			}
		}

		MELMEREN.CodeCompletion.ITypeLiteral MELMEREN.CodeCompletion.ICodeCompletionObject.Type
		{
			get
			{
				return this.type.Value;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters
		{
			get
			{
				return this.FormalParameters;
			}
		}

		protected override MELMEREN.CodeCompletion.CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				MELMEREN.CodeCompletion.CodeCompletionAdditionals retVal = base.CodeCompletionAdditionals;
				// A declared set accessor adds WriteOnly and a declared get accessor adds
				// ReadOnly; with both declared both flags are set.
				if (this.setAccessor.IsDeclared.Value)
				{
					retVal |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.WriteOnly;
				}
				if (this.getAccessor.IsDeclared.Value)
				{
					retVal |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.ReadOnly;
				}
				return retVal;
			}
		}

		#region ICodeCompletionContainer Members

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListUsingNamespaces(MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListAliases(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypeParameters(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNontypeMembers(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
		}

		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListVariables(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result)
		{
			// Parameters match only on an exact, case-sensitive name; a null filter lists every
			// parameter. Fixed parameters come before the array parameter.
			foreach (FormalParameter param in this.formalParameters.FixedParameters)
			{
				if ((nameFilter == null) || nameFilter == param.Name.Value)
				{
					result.Add(param);
				}
			}
			FormalParameter arrayParam = this.formalParameters.ArrayParameter;
			if (arrayParam != null)
			{
				if ((nameFilter == null) || nameFilter == arrayParam.Name.Value)
				{
					result.Add(arrayParam);
				}
			}

		}

		#endregion

		#endregion
	}
}
