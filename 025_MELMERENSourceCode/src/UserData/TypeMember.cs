/*
 * Base class for members declared inside a type. It adds the hiding flag and the declaring type,
 * and copies the hiding value in OnCreateDeepClone. The static CreateDeepClone picks the concrete
 * class from the interface the source implements and calls that class's CreateDeepClone.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public abstract class TypeMember : NamespaceMember, ITypeMember
	{
		protected TypeMember(XmlLoaderInfo info) : base(info)
		{
		}

		public TypeMember(LanguageEntity owner) : base(owner)
		{
		}

		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			base.OnCreateDeepClone(codeObject);

			// The source must implement ITypeMember, or ArgumentNullException is thrown. IsHiding
			// is copied only when the source has one.
			ITypeMember typeMember = codeObject as ITypeMember;
			if(typeMember == null)
			{
				throw new ArgumentNullException("codeObject");
			}

			if(typeMember.IsHiding != null)
			{
				this.IsHiding.Value = typeMember.IsHiding.Value;
			}
		}

		ITypeDeclaration ITypeMember.DeclaringMember
		{
			get
			{
				return this.DeclaringMember;
			}
		}

		public TypeDeclaration DeclaringMember
		{
			get
			{
				// Null when the parent is not a TypeDeclaration.
				return this.Parent as TypeDeclaration;
			}
		}

		IBooleanValue IHiding.IsHiding
		{
			get
			{
				return this.IsHiding;
			}
		}

		public abstract BooleanValue IsHiding
		{
			get;
		}

		public static TypeMember CreateDeepClone(ITypeMember member)
		{
			// The tests run in this order and the first matching interface wins, so IIndexer is
			// checked before IProperty and IConstructor before IMethod. A member that matches none
			// of them yields null.
			TypeMember result = null;
			if(member is IClass)
			{
				result = Class.CreateDeepClone((IClass)member);
			}
			else if(member is IIndexer)
			{
				result = Indexer.CreateDeepClone((IIndexer)member);
			}
			else if(member is IField)
			{
				result = Field.CreateDeepClone((IField)member);
			}
			else if(member is IConstructor)
			{
				result = Constructor.CreateDeepClone((IConstructor)member);
			}
			else if(member is ITypeConstructor)
			{
				result = TypeConstructor.CreateDeepClone((ITypeConstructor)member);
			}
			else if(member is IProperty)
			{
				result = Property.CreateDeepClone((IProperty)member);
			}
			else if(member is IMethod)
			{
				result = Method.CreateDeepClone((IMethod)member);
			}
			else if(member is IDestructor)
			{
				result = Destructor.CreateDeepClone((IDestructor)member);
			}
			else if(member is ISymbolOperator)
			{
				result = SymbolOperator.CreateDeepClone((ISymbolOperator)member);
			}
			else if(member is ICastOperator)
			{
				result = CastOperator.CreateDeepClone((ICastOperator)member);
			}
			else if(member is IEvent)
			{
				result = Event.CreateDeepClone((IEvent)member);
			}
			else if(member is IDelegate)
			{
				result = Delegate.CreateDeepClone((IDelegate)member);
			}
			else if(member is IEnumeration)
			{
				result = Enumeration.CreateDeepClone((IEnumeration)member);
			}

			return result;
		}
	}
}
