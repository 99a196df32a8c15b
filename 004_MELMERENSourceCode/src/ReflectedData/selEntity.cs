/*
 * Wraps reflection data for assemblies, modules and method parameters as read-only data objects
 * that also serve code completion. ReferenceCollection holds Reference objects, and each Reference
 * looks up its root namespace through RootNamespaceCache by assembly name on first use.
 * FormalParameterList splits a ParameterInfo array into fixed parameters and an optional trailing
 * params array, and shows them to code completion as one indexed sequence. The FormalParameter
 * subclasses differ mainly in how they report in, ref, out and params modifiers. Most changes
 * through the shared interfaces are refused with the read-only exception, and change events ignore
 * subscribers.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.SourceCode.ReflectedData
{
	/// <summary>
	/// Read-only through IReferenceCollection, whose Add, Remove and Insert throw; entries are put
	/// in through the public Add(Reference) by code holding the concrete type.
	/// </summary>
	public class ReferenceCollection : DataObjectCollection, IReferenceCollection, MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ICodeCompletionReference>
	{
		public ReferenceCollection(DataObject owner) : base(owner)
		{
		}

		IReference IReferenceCollection.this[int index]
		{
			get
			{
				return (IReference)this.GetAt(index);
			}
		}

		public Reference this[int index]
		{
			get
			{
				return (Reference)this.GetAt(index);
			}
		}

		int IReferenceCollection.Add(IReference value)
		{
			throw this.BuildReadOnlyException();
		}

		void IReferenceCollection.Remove(IReference value)
		{
			throw this.BuildReadOnlyException();
		}

		/// <summary>
		/// Lookup only reads the list, so it is allowed through the interface even though the
		/// mutators are not.
		/// </summary>
		bool IReferenceCollection.Contains(IReference value)
		{
			return this.InnerList.Contains(value);
		}

		void IReferenceCollection.CopyTo(IReference[] array, int index)
		{
			// Copying only reads the collection, so the interface CopyTo copies like the public
			// overload taking Reference[].
			this.InnerList.CopyTo(array, index);
		}

		public void CopyTo(Reference[] array, int index)
		{
			this.InnerList.CopyTo(array, index);
		}

		public int Add(Reference value)
		{
			return this.InnerList.Add(value);
		}

		void IReferenceCollection.Insert(int index, IReference value)
		{
			throw this.BuildReadOnlyException();
		}

		/// <summary>
		/// Adapts the non-generic enumeration of this collection to the generic interface; the
		/// foreach casts each stored entry to ICodeCompletionReference, which Reference implements.
		/// </summary>
		System.Collections.Generic.IEnumerator<MELMEREN.CodeCompletion.ICodeCompletionReference> System.Collections.Generic.IEnumerable<MELMEREN.CodeCompletion.ICodeCompletionReference>.GetEnumerator()
		{
			foreach(MELMEREN.CodeCompletion.ICodeCompletionReference reference in this)
				yield return reference;
		}
	}

	/// <summary>
	/// Stands for one referenced assembly, identified by its AssemblyName; the name properties read
	/// that AssemblyName directly.
	/// </summary>
	public class Reference : DataObject, IReference, MELMEREN.CodeCompletion.ICodeCompletionReference
	{
		/// <summary>
		/// Root namespace for the assembly, null until RootNamespace first loads it from the cache.
		/// </summary>
		private IRootNamespace ns;
		private AssemblyName assemblyName;
		private Assembly assembly;

		public Reference(DataObject creator, Assembly assembly) : base(creator)
		{
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }

			this.ns = null;
			// Taking the name from the loaded assembly means both constructors leave assemblyName
			// set, which FullName, Name and RootNamespace rely on.
			this.assemblyName = assembly.GetName();
			this.assembly = assembly;
		}

		public Reference(DataObject creator, AssemblyName assemblyName) : base(creator)
		{
			if(assemblyName == null)
				throw new ArgumentNullException("assemblyName");

			this.ns = null;
			this.assemblyName = assemblyName;
			this.assembly = null;
		}

		public IAssembly Assembly
		{
			// Goes through RootNamespace, so the first call may load it from the cache; the cast
			// requires the cached object to be a RootNamespace.
			get	{ return ((RootNamespace)this.RootNamespace).Assembly; }
		}

		public IRootNamespace RootNamespace
		{
			get
			{
                // Looked up once and kept, so later calls skip the cache; if the cache returns
                // null, the lookup runs again on the next call.
                if (this.ns == null)
                {
                    this.ns = RootNamespaceCache.GetRootNamespace(this.assemblyName);
                }
				return this.ns;
			}
		}

		public string FullName
		{
			get
			{
				return this.assemblyName.FullName;
			}
		}

		public string Name
		{
			get
			{
				return this.assemblyName.Name;
			}
		}

		MELMEREN.CodeCompletion.CodeCompletionReferenceCategory MELMEREN.CodeCompletion.ICodeCompletionReference.Category { get { return MELMEREN.CodeCompletion.CodeCompletionReferenceCategory.Assembly; } }

		AssemblyName MELMEREN.CodeCompletion.ICodeCompletionReference.AssemblyName { get { return this.assemblyName; } }
	}

	/// <summary>
	/// Wraps a reflected module; its name values, owner and assembly are read once in the
	/// constructor.
	/// </summary>
	public class Module : LanguageEntity, IModule
	{
		private System.Reflection.Module module;

		private IAssembly assembly;
		private IStringValue name;
		private IStringValue scopeName;
		private IStringValue fullyQualifiedName;

		/// <summary>
		/// Passes null to the base and sets creator afterwards, because the owner is found only
		/// through the module's assembly.
		/// </summary>
		internal Module(System.Reflection.Module module) : base(null)
		{
			if(module == null)
				throw new ArgumentNullException("module");

			this.module = module;
			this.fullyQualifiedName = new StringValue(this, module.FullyQualifiedName);
			// Both creator and assembly come from a cache lookup for the module's assembly.
			this.creator = RootNamespaceCache.InternalGetRootNamespace(module.Assembly);
			this.assembly = RootNamespaceCache.InternalGetRootNamespace(module.Assembly);
			this.name = new StringValue(this, this.module.Name);
			this.scopeName = new StringValue(this, this.module.ScopeName);
		}

        protected override void DemandAttributes(object attributes)
        {
            // Copies the module's own custom attributes into the given collection, tagged with the
            // Module target.
            CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.Module, this.module.GetCustomAttributes(false));
        }
        
        public System.Reflection.Module ModulePtr { get { return this.module; } }
		public IStringValue FullyQualifiedName { get { return this.fullyQualifiedName; } }
		public IStringValue ScopeName { get { return this.scopeName; } }
		public IAssembly Assembly { get { return this.assembly; } }
		public IStringValue Name { get { return this.name; } }
	}

	public class FormalParameterList : DataObject, IFormalParameterList, MELMEREN.CodeCompletion.ICodeCompletionParameters
	{
		/// <summary>
		/// Read-only through IFixedFormalParameterCollection, whose mutators throw; the public
		/// Add(FixedFormalParameter), used by the FormalParameterList constructor, is how it gets
		/// filled.
		/// </summary>
		public class FixedFormalParameterCollection : DataObjectCollection, IFixedFormalParameterCollection
		{
			public FixedFormalParameterCollection(FormalParameterList owner) : base(owner)
			{
			}

			IFixedFormalParameter IFixedFormalParameterCollection.this[int index]
			{
				get	{ return (IFixedFormalParameter)this.GetAt(index); }
			}

			int IFixedFormalParameterCollection.Add(IFixedFormalParameter value)
			{
				throw this.BuildReadOnlyException();
			}

			void IFixedFormalParameterCollection.Remove(IFixedFormalParameter value)
			{
				throw this.BuildReadOnlyException();
			}

			void IFixedFormalParameterCollection.Insert(int index, IFixedFormalParameter value)
			{
				throw this.BuildReadOnlyException();
			}

			bool IFixedFormalParameterCollection.Contains(IFixedFormalParameter value)
			{
				return this.InnerList.Contains(value);
			}

			public void CopyTo(IFixedFormalParameter[] array, int index)
			{
				this.InnerList.CopyTo(array, index);
			}

			public void Add(FixedFormalParameter value)
			{
				this.InnerList.Add(value);
			}
		}

		private FixedFormalParameterCollection fixedParameters;
		private ArrayFormalParameter arrayParameter;

		/// <summary>
		/// Splits the reflected parameters: if the last one carries ParamArrayAttribute it becomes
		/// the array parameter, and the others become fixed parameters in order. For (int a, params
		/// object[] b), count starts at 2 and drops to 1, pars[1] becomes the array parameter and
		/// only pars[0] is added as fixed. Each parameter gets this list's creator as its creator,
		/// not the list itself.
		/// </summary>
		public FormalParameterList(DataObject creator, ParameterInfo[] pars) : base(creator)
		{
            this.fixedParameters = new FixedFormalParameterCollection(this);

            int count = pars.Length;

            // Handle the array if it presents
            if (count > 0 && pars[count - 1].IsDefined(typeof(ParamArrayAttribute), false))
            {
                // Exclude the array param from list
                count--;

                // Create the array parameter
                if (count >= 0)
                {
                    this.arrayParameter = new ArrayFormalParameter(creator as LanguageEntity, pars[count]);
                }
            }

            // Handle the rest of the parameters
            for (int i = 0; i < count; i++)
            {
                this.fixedParameters.Add(new FixedFormalParameter(creator as LanguageEntity, pars[i]));
            }
		}

		IFixedFormalParameterCollection IFormalParameterList.FixedParameters
		{
			get
			{
				return this.fixedParameters;
			}
		}

		public FixedFormalParameterCollection FixedParameters
		{
			get
			{
				return this.fixedParameters;
			}
		}

		/// <summary>
		/// Assignment is refused, so the array parameter stays as the constructor set it.
		/// </summary>
		IArrayFormalParameter IFormalParameterList.ArrayParameter
		{
			get
			{
				return this.arrayParameter;
			}
			set
			{
                throw this.BuildReadOnlyException();
			}
		}

		public ArrayFormalParameter ArrayParameter
		{
			get
			{
                return this.arrayParameter;
			}
			set
			{
                throw this.BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Subscriptions are ignored because the array parameter cannot change.
		/// </summary>
		public event ChangeEventHandler ArrayParameterChanged { add { } remove { } }

		/// <summary>
		/// Counts the array parameter as one extra entry after the fixed ones, so two fixed
		/// parameters plus an array give 3.
		/// </summary>
		int MELMEREN.CodeCompletion.ICodeCompletionParameters.Count
		{
			get
			{
				if(this.arrayParameter == null)
					return this.fixedParameters.Count;

				return this.fixedParameters.Count+1;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionParameters.this[int index]
		{
			get
			{
				// The position just past the fixed parameters maps to the array parameter; with
				// two fixed parameters and an array, index 2 returns the array and indexes 0 and 1
				// return the fixed ones.
				if(this.arrayParameter != null && index == this.fixedParameters.Count)
					return this.arrayParameter;

				return (MELMEREN.CodeCompletion.ICodeCompletionObject)this.fixedParameters.GetAt(index);
			}
		}
	}

    /// <summary>
    /// Base for parameters built from a ParameterInfo; it acts as its own name value, and
    /// code-completion members that do not apply to a parameter throw InvalidOperationException.
    /// </summary>
    public abstract class FormalParameter : LanguageEntity, IFormalParameter, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.IHasCodeCompletionClassification, MELMEREN.CodeCompletion.ICodeCompletionAttributeSet, IStringValue
    {
        private TypeReference type;
        private ParameterInfo info;

        public FormalParameter(LanguageEntity creator, ParameterInfo info) : base(creator)
        {
            this.info = info;
            // Additionals later reads ByRef from this converted type.
            this.type = TypeReference.FromSystemType(creator, info.ParameterType);
        }

        protected override void DemandAttributes(object attributes)
        {
            CopyAttributeTo(attributes, MELMEREN.CodeCompletion.AttributeTarget.Parameter, this.info.GetCustomAttributes(false));
        }

        [CLSCompliant(false)]
        public ITypeReference Type { get { return this.type; } }

        /// <summary>
        /// Returns the parameter itself, whose IStringValue members read ParameterInfo.Name.
        /// </summary>
        public IStringValue Name { get { return this; } }

        string IStringValue.Value { get { return this.info.Name; } set { BuildReadOnlyException(); } }

        /// <summary>
        /// Subscriptions are ignored since the name comes from reflection and does not change.
        /// </summary>
        event ChangeEventHandler IGeneralValue.ValueChanged { add { } remove { } }

        object IGeneralValue.UntypedValue { get { return this.info.Name; } set { BuildReadOnlyException(); } }

        MELMEREN.CodeCompletion.ICompilationUnitSegmentRegion MELMEREN.CodeCompletion.ICodeCompletionObject.Location
        {
            get
            {
                // A parameter has no location of its own, so it reports the location of its
                // code-completion parent and throws when there is none.
                MELMEREN.CodeCompletion.ICodeCompletionObject parent = ((MELMEREN.CodeCompletion.ICodeCompletionObject)this).Parent;
                if (parent == null)
                {
                    throw new InvalidOperationException();
                }
                return parent.Location;
            }
        }

        MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionObject.Parent
        {
            get
            {
                // Skips one level: returns the parent's parent, or null when this entity has no
                // parent.
                ICodeObject ret;

                ret = this.Parent;
                if (ret != null)
                {
                    ret = ret.Parent;
                }

                return (MELMEREN.CodeCompletion.ICodeCompletionObject)ret;
            }
        }
        
        MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification { get { return MELMEREN.CodeCompletion.CodeCompletionClassification.Parameter; } }

        string MELMEREN.CodeCompletion.ICodeCompletionObject.Name { get { return this.Name.Value; } }
        MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.TypeParameters { get { return MELMEREN.CodeCompletion.AbstractCodeCompletionParameters.EmptyParameters; } }
        MELMEREN.CodeCompletion.GeneralName   MELMEREN.CodeCompletion.ICodeCompletionObject.ExplicitlyImplementedInterface          { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        MELMEREN.CodeCompletion.ICodeCompletionBaseTypes MELMEREN.CodeCompletion.ICodeCompletionObject.BaseTypes                      { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container                      { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        MELMEREN.CodeCompletion.GeneralName              MELMEREN.CodeCompletion.ICodeCompletionObject.NamespaceOrTypeName        { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        MELMEREN.CodeCompletion.ITypeLiteral             MELMEREN.CodeCompletion.ICodeCompletionObject.Type                       { get { return this.type.Value; } }
        MELMEREN.CodeCompletion.ICodeCompletionParameters       MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters        { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        MELMEREN.CodeCompletion.ICodeCompletionConstraints MELMEREN.CodeCompletion.ICodeCompletionObject.Constraints                { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        
        MELMEREN.CodeCompletion.CodeCompletionAdditionals MELMEREN.CodeCompletion.ICodeCompletionObject.Additionals
        {
            get
            {
                // A by-ref parameter with OutAttribute reports Ref only, a by-ref one without it
                // reports In and Ref, and any other parameter reports In.
                if (this.type.ByRef)
                {
                    if (this.info.GetCustomAttributes(typeof(System.Runtime.InteropServices.OutAttribute), false).Length > 0)
                        return MELMEREN.CodeCompletion.CodeCompletionAdditionals.Ref;
                    return MELMEREN.CodeCompletion.CodeCompletionAdditionals.In | MELMEREN.CodeCompletion.CodeCompletionAdditionals.Ref;
                }
                return MELMEREN.CodeCompletion.CodeCompletionAdditionals.In;
            }
        }

        MELMEREN.CodeCompletion.ICodeCompletionBoundary    MELMEREN.CodeCompletion.ICodeCompletionObject.VisibleTo      { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }

        MELMEREN.CodeCompletion.ICodeCompletionAttributeSet         MELMEREN.CodeCompletion.ICodeCompletionObject.Attributes    { get { return this; } }
        MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ICodeCompletionReference> MELMEREN.CodeCompletion.ICodeCompletionObject.References { get { throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this)); } }
        
        System.Xml.XmlReader MELMEREN.CodeCompletion.ICodeCompletionObject.XmlDocumentation { get { return CodeCompletionUtilities.GetXmlDocumentation(this); } }

        object MELMEREN.CodeCompletion.ICodeCompletionObject.UnderlyingObject { get { return this; } }

        IEnumerable<MELMEREN.CodeCompletion.ICodeCompletionAttribute> MELMEREN.CodeCompletion.ICodeCompletionAttributeSet.GetAttributes(MELMEREN.CodeCompletion.GeneralName typeName) { return this.Attributes.FilterAttributes(typeName); }
        bool MELMEREN.CodeCompletion.ICodeCompletionAttributeSet.Contains(MELMEREN.CodeCompletion.GeneralName typeName) { return this.Attributes.IsDefined(typeName); }
    }

    public class ArrayFormalParameter : FormalParameter, IArrayFormalParameter, MELMEREN.CodeCompletion.ICodeCompletionObject
    {
        public ArrayFormalParameter(LanguageEntity creator, ParameterInfo info)
            : base(creator, info)
        {
        }

        /// <summary>
        /// Reports In and ParamArray; because the class lists ICodeCompletionObject again, this
        /// Additionals replaces the base one for calls through that interface.
        /// </summary>
        MELMEREN.CodeCompletion.CodeCompletionAdditionals MELMEREN.CodeCompletion.ICodeCompletionObject.Additionals { get { return MELMEREN.CodeCompletion.CodeCompletionAdditionals.In | MELMEREN.CodeCompletion.CodeCompletionAdditionals.ParamArray; } }
    }

	/// <summary>
	/// Records in, ref or out access once at construction and derives its code-completion modifiers
	/// from that access.
	/// </summary>
	public class FixedFormalParameter : FormalParameter, IFixedFormalParameter, MELMEREN.CodeCompletion.ICodeCompletionObject
	{
		private ParameterAccessValue access;

		public static ParameterAccess GetParameterAccess(ParameterInfo info)
		{
			// IsOut is tested before IsByRef because an out parameter's type is also by-ref, so
			// this order keeps out parameters from reading as ref.
			if(info.IsOut)
				return ParameterAccess.Out;
			else if(info.ParameterType.IsByRef)
				return ParameterAccess.Ref;
			else
				return ParameterAccess.In;
		}

		public FixedFormalParameter(LanguageEntity creator, ParameterInfo info) : base(creator, info)
		{
			this.access = ParameterAccessValue.GetParameterAccessValue(GetParameterAccess(info));
		}

		public IParameterAccessValue Access { get { return this.access; } }

        /// <summary>
        /// Out gives Ref only, Ref gives In and Ref, and In gives In only; this replaces the
        /// FormalParameter version because the class lists ICodeCompletionObject again.
        /// </summary>
        MELMEREN.CodeCompletion.CodeCompletionAdditionals MELMEREN.CodeCompletion.ICodeCompletionObject.Additionals
        {
            get
            {
                MELMEREN.CodeCompletion.CodeCompletionAdditionals options = MELMEREN.CodeCompletion.CodeCompletionAdditionals.None;
                if (this.access.Value != ParameterAccess.Out)
                {
                    options |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.In;
                }
                if (this.access.Value != ParameterAccess.In)
                {
                    options |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.Ref;
                }
                return options;
            }
        }
	}

    /// <summary>
    /// Adds nothing to FormalParameter, so it reports the base Additionals, which depend on ByRef
    /// and OutAttribute.
    /// </summary>
    public class SimpleFormalParameter : FormalParameter, ISimpleFormalParameter
    {
        public SimpleFormalParameter(LanguageEntity creator, ParameterInfo info)
            : base(creator, info)
        {
        }
    }
}
