/*
 * Wraps a reflected generic parameter as a read-only data object and also serves it to code
 * completion. The constructor reads everything once from System.Type: the name, the
 * reference-or-value constraint, the class and interface constraint types, and the
 * default-constructor constraint. The public properties return those stored values. The explicit
 * code-completion members map onto this data, return fixed empty values, or throw
 * InvalidOperationException for questions a type parameter cannot answer. Constraint types are
 * exposed through a nested view that lists the class constraint before the interfaces.
 */
using System;

using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData
{
	/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter"]/*' />
	public class GenericTypeParameter : DataObject, IGenericTypeParameter, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.IHasCodeCompletionClassification, MELMEREN.CodeCompletion.ICodeCompletionConstraints
	{
		#region Fields (5) 

		/// <summary>
		/// All five values are set in the constructor and are created with this object as their
		/// owner.
		/// </summary>
		readonly StringValue		name;
		readonly TypeConstraintValue	typeConstraint;
		readonly TypeReference		classConstraintType;
		readonly TypeReferenceCollection	interfaceConstraintTypes;
		readonly BooleanValue		constructorConstraint;

		#endregion Fields 

		#region Constructors (1) 

		/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter.ctor"]/*' />
		public GenericTypeParameter(DataObject owner, Type genericParameter) : base(owner)
		{
			GenericParameterAttributes	attrs = genericParameter.GenericParameterAttributes;

			name = new StringValue(this, genericParameter.Name);
			// The reference flag is tested before the value-type flag; when neither is set the
			// constraint is None.
			if ((attrs & System.Reflection.GenericParameterAttributes.ReferenceTypeConstraint) != 0)	// reference type
			{
				typeConstraint = TypeConstraintValue.ReferenceValue;
			}
			else if ((attrs & System.Reflection.GenericParameterAttributes.NotNullableValueTypeConstraint) != 0)	// value type, not nullable
			{
				typeConstraint = TypeConstraintValue.ValueValue;
			}
			else
			{
				typeConstraint = TypeConstraintValue.NoneValue;
			}
			this.interfaceConstraintTypes = new TypeReferenceCollection(this);

			// Each constraint whose Type.IsClass is true becomes the class constraint. Every other
			// constraint, such as an interface, is added to the interface list in the order
			// reflection returns them.
			foreach (Type con in genericParameter.GetGenericParameterConstraints())
			{
				if (con.IsClass)
				{
					this.classConstraintType = TypeReference.FromSystemType(this, con);
				}
				else
				{
					this.interfaceConstraintTypes.Add(TypeReference.FromSystemType(this, con));

				}
			}

			// The field is filled even without a class constraint, so later code such as the
			// constraint view's Count can call IsAssigned on it without a null check.
			if (this.classConstraintType == null)
			{
				this.classConstraintType = TypeReference.FromSystemType(this);
			}

			// Taken from the default-constructor flag, that is, the new() constraint.
			constructorConstraint = BooleanValue.GetBooleanValue((attrs & GenericParameterAttributes.DefaultConstructorConstraint) !=0);

		}

		#endregion Constructors 

		#region Properties (5) 

		/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter.Name"]/*' />
		public IStringValue Name
		{
			get
			{
				return this.name;
			}
		}

		/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter.TypeConstraint"]/*' />
		public ITypeConstraintValue TypeConstraint
		{
			get
			{
				return this.typeConstraint;
			}
		}

		/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter.ClassConstraintType"]/*' />
		public ITypeReference ClassConstraintType
		{
			get
			{
				return this.classConstraintType;
			}
		}

		/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter.InterfaceConstraintTypes"]/*' />
		public ITypeReferenceCollection InterfaceConstraintTypes
		{
			get
			{
				return this.interfaceConstraintTypes;
			}
		}

		/// <include file='doc\GenericTypeParameter.uex' path='docs/doc[@for="GenericTypeParameter.ConstructorConstraint"]/*' />
		public IBooleanValue ConstructorConstraint
		{
			get
			{
				return this.constructorConstraint;
			}
		}

		#endregion Properties 

		#region CodeCompletion methods

		#region ICodeCompletionObject Members

		/// <summary>
		/// A type parameter has no location of its own, so it reports its parent's location; with
		/// no parent this throws InvalidOperationException.
		/// </summary>
		MELMEREN.CodeCompletion.ICompilationUnitSegmentRegion MELMEREN.CodeCompletion.ICodeCompletionObject.Location
		{
			get
			{
				MELMEREN.CodeCompletion.ICodeCompletionObject	par = ((MELMEREN.CodeCompletion.ICodeCompletionObject)this).Parent;
				if (par == null)
				{
					throw new InvalidOperationException();
				}
				return par.Location;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionObject.Parent
		{
			get
			{
				// The cast means an owner that is not a code-completion object raises
				// InvalidCastException when this is read.
				return (MELMEREN.CodeCompletion.ICodeCompletionObject)this.Owner;
			}
		}
		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification
		{
			get
			{
				return MELMEREN.CodeCompletion.CodeCompletionClassification.TypeParameterInstance;
			}
		}

		string MELMEREN.CodeCompletion.ICodeCompletionObject.Name
		{
			get
			{
				return this.name.Value;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.TypeParameters
		{
			get
			{
				return MELMEREN.CodeCompletion.AbstractCodeCompletionParameters.EmptyParameters;
			}
		}

		/// <summary>
		/// This member, like the others that throw here, has no meaning for a type parameter and
		/// throws InvalidOperationException naming this object. TypeParameters and Attributes
		/// instead return shared empty values.
		/// </summary>
		MELMEREN.CodeCompletion.GeneralName MELMEREN.CodeCompletion.ICodeCompletionObject.ExplicitlyImplementedInterface
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionBaseTypes MELMEREN.CodeCompletion.ICodeCompletionObject.BaseTypes
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.GeneralName MELMEREN.CodeCompletion.ICodeCompletionObject.NamespaceOrTypeName
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.ITypeLiteral MELMEREN.CodeCompletion.ICodeCompletionObject.Type
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionConstraints MELMEREN.CodeCompletion.ICodeCompletionObject.Constraints
		{
			get
			{
				// This object implements the constraints interface itself, so it returns itself.
				return this;
			}
		}

		MELMEREN.CodeCompletion.CodeCompletionAdditionals MELMEREN.CodeCompletion.ICodeCompletionObject.Additionals
		{
			get
			{
				return MELMEREN.CodeCompletion.CodeCompletionAdditionals.None;
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionBoundary MELMEREN.CodeCompletion.ICodeCompletionObject.VisibleTo
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		MELMEREN.CodeCompletion.ICodeCompletionAttributeSet MELMEREN.CodeCompletion.ICodeCompletionObject.Attributes
		{
			get
			{
				return MELMEREN.CodeCompletion.AbstractCodeCompletionAttributeSet.EmptyAttributeSet;
			}
		}

		MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ICodeCompletionReference> MELMEREN.CodeCompletion.ICodeCompletionObject.References
		{
			get
			{
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		System.Xml.XmlReader MELMEREN.CodeCompletion.ICodeCompletionObject.XmlDocumentation
		{
			get
			{
				return CodeCompletionUtilities.GetXmlDocumentation(this);
			}
		}

		object MELMEREN.CodeCompletion.ICodeCompletionObject.UnderlyingObject
		{
			get
			{
				return this;
			}
		}

		#endregion

		#region ICodeCompletionConstraints Members

		MELMEREN.CodeCompletion.TypeConstraint MELMEREN.CodeCompletion.ICodeCompletionConstraints.TypeConstraint
		{
			get
			{
				return this.typeConstraint.Value;
			}
		}

		MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ITypeLiteral> MELMEREN.CodeCompletion.ICodeCompletionConstraints.ConstraintTypes
		{
			get
			{
				// A new view is built on each read. It holds only the owner and reads the owner's
				// fields when counted or enumerated.
				return new CodeCompletionConstraintTypes(this);
			}
		}

		bool MELMEREN.CodeCompletion.ICodeCompletionConstraints.ConstructorConstraint
		{
			get
			{
				return this.constructorConstraint.Value;
			}
		}

		#endregion

		#region Other CC classes

		/// <summary>
		/// Lists the constraint types for code completion by reading the owner's fields directly,
		/// so its results follow the stored constraints.
		/// </summary>
		class CodeCompletionConstraintTypes : MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ITypeLiteral>
		{
			readonly GenericTypeParameter owner;

			public CodeCompletionConstraintTypes(GenericTypeParameter owner)
			{
				this.owner = owner;
			}

			#region ICountedEnumerable<ITypeLiteral> Members

			public int Count
			{
				get
				{
					// For a parameter constrained to a base class and two interfaces this gives 2
					// + 1 = 3; with interfaces only, it is the interface count alone.
					int		cnt = this.owner.interfaceConstraintTypes.Count;
					if (!this.owner.classConstraintType.IsAssigned) return	cnt;
					return cnt+1;
				}
			}

			#endregion

			#region IEnumerable<ITypeLiteral> Members

			public System.Collections.Generic.IEnumerator<MELMEREN.CodeCompletion.ITypeLiteral> GetEnumerator()
			{
				// The class constraint is yielded first and then the interfaces by index, matching
				// what Count counts.
				if (this.owner.classConstraintType.IsAssigned)
				{
					yield return this.owner.classConstraintType.Value;					
				}
				for (int i=0, n=this.owner.interfaceConstraintTypes.Count;	i<n;	i++)
				{
					yield return this.owner.interfaceConstraintTypes[i].Value;
				}
			}

			#endregion

			#region IEnumerable Members

			/// <summary>
			/// Delegates to the generic enumerator, so both give the same sequence.
			/// </summary>
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion
		}

		#endregion


		#endregion
	}
}
