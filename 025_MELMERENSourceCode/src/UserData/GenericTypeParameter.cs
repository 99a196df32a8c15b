/*
 * Represents a generic type parameter as a data object that owns child value objects for its name,
 * type constraint, optional class constraint, interface constraints and constructor-constraint
 * flag. The class attributes map these fields to XML attributes, an element and a collection. The
 * public constructor creates every child, while the loader constructor creates only the interface
 * collection. The parameter also serves code completion as an object whose location comes from its
 * parent; the completion members that do not apply to a type parameter throw
 * InvalidOperationException. Its constraint view lists the class constraint first and then the
 * interfaces.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Represents a generic type parameter specification in a type or method declaration.
	/// </summary>
	[XMLCollectionAttribute(300, "interfaceConstraintTypes", "InterfaceConstraints", typeof(TypeReference))]
	[XMLAttributeAttribute("constructorConstraint", "ConstructorConstraint", Default = false)]
	[XMLElementAttribute(200, "classConstraintType", "ClassConstraint")]
	[XMLAttributeAttribute("typeConstraint", "TypeConstraint", Default = MELMEREN.CodeCompletion.TypeConstraint.None)]
	[XMLAttributeAttribute("name", "Name")]
	public class GenericTypeParameter:
		DataObject, IGenericTypeParameter, ICodeCompletionConstraints, ICodeCompletionObject
	{																											 
		internal StringValue name;
		internal TypeConstraintValue typeConstraint;
		internal TypeReference classConstraintType;
		internal TypeReferenceCollection interfaceConstraintTypes;
		internal BooleanValue constructorConstraint;

		protected GenericTypeParameter(XmlLoaderInfo info)
		:	base(info)
		{
			// Only the interface collection is created here, and it is owned by this parameter.
			interfaceConstraintTypes = new TypeReferenceCollection(this);
		}

		public GenericTypeParameter(LanguageEntity parent, string name, TypeConstraint typeConstraint, bool constructorConstraint)
		:	base(parent)
		{
			interfaceConstraintTypes = new TypeReferenceCollection(this);
			this.name = new StringValue(this, name);
			this.typeConstraint = new TypeConstraintValue(this, typeConstraint);
			// A TypeReference wrapping null is created so that a reference object is present even
			// when there is no class constraint; CodeCompletionConstraintTypes checks IsAssigned
			// before using its value.
			classConstraintType = new TypeReference(this, (ITypeReference)null);
			this.constructorConstraint = new BooleanValue(this, constructorConstraint);
		}

		/// <summary>
		/// Copies a type parameter with its name and constraints, for the deep clone of its type or
		/// method.
		/// </summary>
		public static GenericTypeParameter CreateDeepClone(IGenericTypeParameter parameter)
		{
			// The copy is created with a null parent and is returned unattached.
			GenericTypeParameter typeParameter = new GenericTypeParameter(null, parameter.Name.Value,
				parameter.TypeConstraint.Value, parameter.ConstructorConstraint.Value);
			// The placeholder reference made by the constructor is replaced by a deep clone of the
			// source's class constraint, which is linked as a child of the copy.
			typeParameter.LinkChildObject(typeParameter.classConstraintType = TypeReference.CreateDeepClone(parameter.ClassConstraintType));
			// Each interface constraint is deep-cloned in source order into the copy's own
			// collection, so the copy shares no TypeReference objects with the source.
			for (int i = 0; i < parameter.InterfaceConstraintTypes.Count; i++)
				typeParameter.InterfaceConstraintTypes.Add(TypeReference.CreateDeepClone(parameter.InterfaceConstraintTypes[i]));
			return typeParameter;
		}

		#region Properties

		/// <summary>
		/// Name of the type parameter.
		/// </summary>
		public StringValue Name
		{
			get { return name; }
		}

		IStringValue IGenericTypeParameter.Name
		{
			get { return name; }
		}

		/// <summary>
		/// Type constriant of the parameter.
		/// </summary>
		public TypeConstraintValue TypeConstraint
		{
			get { return typeConstraint; }
		}

		ITypeConstraintValue IGenericTypeParameter.TypeConstraint
		{
			get { return typeConstraint; }
		}

		/// <summary>
		/// Class the type parameter derives from, if any.
		/// </summary>
		public TypeReference ClassConstraintType
		{
			get { return classConstraintType; }
		}

		ITypeReference IGenericTypeParameter.ClassConstraintType
		{
			get { return classConstraintType; }
		}

		/// <summary>
		/// Interfaces the parameter implements.
		/// </summary>
		public TypeReferenceCollection InterfaceConstraintTypes
		{
			get { return interfaceConstraintTypes; }
		}

		ITypeReferenceCollection IGenericTypeParameter.InterfaceConstraintTypes
		{
			get { return interfaceConstraintTypes; }
		}

		/// <summary>
		/// Flag that determines whether a type argument has to define a parameterless constructor.
		/// </summary>
		public BooleanValue ConstructorConstraint
		{
			get { return constructorConstraint; }
		}

		IBooleanValue IGenericTypeParameter.ConstructorConstraint
		{
			get { return constructorConstraint; }
		}
		#endregion

		#region implementation of ICodeCompletionObject

		ICompilationUnitSegmentRegion ICodeCompletionObject.Location
		{
			get
			{
				// Location comes from the parent, and a parameter without a completion parent
				// throws InvalidOperationException.
				ICodeCompletionObject ownerAsCCObj = ((ICodeCompletionObject)this).Parent;
				if (ownerAsCCObj == null)
				{
					throw new InvalidOperationException();
				}
				else
				{
					return ownerAsCCObj.Location;
				}
			}
		}

		ICodeCompletionObject ICodeCompletionObject.Parent
		{
			get
			{
				IChangeNotifier owner = this.Owner;
				// A non-null Owner that does not implement ICodeCompletionObject makes this cast
				// throw InvalidCastException.
				return (ICodeCompletionObject)owner;
			}
			
		}

		CodeCompletionClassification IHasCodeCompletionClassification.Classification
		{
			get { return CodeCompletionClassification.GenericTypeParameter; }
		}

		string ICodeCompletionObject.Name
		{
			get { return this.name.Value; }
		}

		ICodeCompletionParameters ICodeCompletionObject.TypeParameters
		{
			// A type parameter has no type parameters of its own, so the shared empty set is
			// returned.
			get { return AbstractCodeCompletionParameters.EmptyParameters; }
		}

		GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
		{
			// The message includes this object through ToString so that the failing parameter can
			// be identified.
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		ICodeCompletionContainer ICodeCompletionObject.Container
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		GeneralName ICodeCompletionObject.NamespaceOrTypeName
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		ITypeLiteral ICodeCompletionObject.Type
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		ICodeCompletionParameters ICodeCompletionObject.FormalParameters
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		ICodeCompletionConstraints ICodeCompletionObject.Constraints
		{
			// The parameter implements ICodeCompletionConstraints itself, so its constraints are
			// read from the same fields.
			get { return this; }
		}

		CodeCompletionAdditionals ICodeCompletionObject.Additionals
		{
			get { return CodeCompletionAdditionals.None; }
		}

		ICodeCompletionBoundary ICodeCompletionObject.VisibleTo
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		ICodeCompletionAttributeSet ICodeCompletionObject.Attributes
		{
			get { return AbstractCodeCompletionAttributeSet.EmptyAttributeSet; }
		}

		ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References
		{
			get { throw new InvalidOperationException("Not valid for '" + this + "'."); }
		}

		System.Xml.XmlReader ICodeCompletionObject.XmlDocumentation
		{
			get { return CodeCompletionUtilities.GetXmlDocumentation(this); }
		}

		object ICodeCompletionObject.UnderlyingObject
		{
			get { return this; }
		}
		#endregion

		/// <summary>
		/// Gives a live view of the constraint types that reads the owner's fields on each use
		/// instead of copying them.
		/// </summary>
		class CodeCompletionConstraintTypes:
			ICountedEnumerable<ITypeLiteral>
		{
			readonly GenericTypeParameter owner;
			
			public CodeCompletionConstraintTypes(GenericTypeParameter owner)
			{
				this.owner = owner;
			}

			public int Count
			{
				get
				{
					int count = owner.interfaceConstraintTypes.Count;
					// The class constraint counts only when it is assigned; for example, an
					// assigned class constraint and two interfaces give 3.
					if (owner.classConstraintType.IsAssigned)
					{
						++count;
					}

					return count;
				}
			}

			public System.Collections.Generic.IEnumerator<ITypeLiteral> GetEnumerator()
			{
				if (owner.classConstraintType.IsAssigned)
				{
					// The class constraint is yielded before the interfaces, matching the order in
					// which Count adds them up.
					yield return owner.classConstraintType.Value;
				}
				
				// n is read once, when the enumeration reaches this loop.
				for (int i = 0, n = owner.interfaceConstraintTypes.Count; i < n; ++i)
				{
					yield return owner.interfaceConstraintTypes[i].Value;
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
		
		#region implementation of ICodeCompletionConstraints

		TypeConstraint ICodeCompletionConstraints.TypeConstraint
		{
			get { return typeConstraint.Value; }
		}

		ICountedEnumerable<ITypeLiteral> ICodeCompletionConstraints.ConstraintTypes
		{
			// Each access returns a new view over the current fields, so later changes to the
			// constraints show through it.
			get { return new CodeCompletionConstraintTypes(this); }
		}

		bool ICodeCompletionConstraints.ConstructorConstraint
		{
			get { return constructorConstraint.Value; }
		}
		#endregion
	}
}
