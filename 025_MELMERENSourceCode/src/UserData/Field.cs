/*
 * Models a field declaration as four value objects owned by the field: name, type reference,
 * modifier and initial expression, plus XML documentation created on first use. The factory
 * methods default to a public, instance-virtual field with no modifier; without a type they use
 * the current language's object type, and without a name they generate one. Deep cloning builds an
 * ownerless empty field and then copies from any IField through the OnCreateDeepClone chain, base
 * classes first. For code completion the field reports itself as a Field and adds Const or
 * Volatile flags from its modifier.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLElement(100, "type", "Type")]
	[XMLAttribute("modifier", "Modifier")]
	[XMLAttribute("initExpression", "InitExpression")]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional = true)]
	[XMLAttribute("name", "Name")]
	public class Field : ScopeTypeMember, IField, ICodeCompletionObject
	{
		/// <summary>
		/// Stays null until the XmlDocumentation getter is first read, so HasXmlDocumentation can
		/// report existence without creating one.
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
				// Double-checked lock on the instance: the outer test skips locking once created,
				// and the inner test stops two threads that both saw null from each creating one.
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

		public static Field CreateField( LanguageEntity parent, string name, ITypeLiteral type)
		{
			// The literal is wrapped in an ownerless TypeReference here, and the constructor wraps
			// that again in a TypeReference owned by the new field.
			return new Field(
				parent, name, new TypeReference(null, type),
				FieldModifier.None, MemberAccess.Public,
				MemberScope.InstanceVirtual,
				false
				);
		}

		public static Field CreateField( LanguageEntity parent, string name, ITypeReference reference)
		{
			return new Field(
				parent, name, reference,
				FieldModifier.None, MemberAccess.Public,
				MemberScope.InstanceVirtual,
				false
				);
		}

		public static Field CreateField( LanguageEntity parent, string name)
		{
			return CreateField(parent, name, LanguageManager.CurrentLanguage.BuiltinTypes.objectT);
		}

		public static Field CreateField( LanguageEntity parent)
		{
			// Without a parent the raw field pattern is used as the name; with one, NameCreation
			// derives the name from the parent and the pattern.
			string fieldName = NameCreation.NamePatterns.FieldPattern;
		
			if (parent != null)
			{
				fieldName = NameCreation.CreateName(parent, fieldName);
			}

			return CreateField(parent, fieldName, LanguageManager.CurrentLanguage.BuiltinTypes.objectT);
		}

		protected Field(XmlLoaderInfo info): base( info)
		{}

      /// <summary>
      /// Used by deep cloning: empty name, null type reference and empty initial expression until
      /// OnCreateDeepClone fills them.
      /// </summary>
      public Field(LanguageEntity owner)
         : this(owner,
				String.Empty,
				null,
            FieldModifier.None,
            MemberAccess.Public,
            MemberScope.InstanceVirtual,
            false) {}

		/// <summary>
		/// Passes an empty string as the initial expression.
		/// </summary>
		public Field(LanguageEntity owner,
			string name,
			ITypeReference type,
			FieldModifier modifier,
			MemberAccess access,
			MemberScope scope,
			bool hidingAllowed) : this(
			owner,
			name,
			type,
			modifier,
			access,
			scope,
			hidingAllowed,
			String.Empty)
		{}

		public Field(LanguageEntity owner,
			string name,
			ITypeReference type,
			FieldModifier modifier,
			MemberAccess access,
			MemberScope scope,
			bool hidingAllowed,
			string initExpression) : base( owner, access, scope, hidingAllowed)
		{
			this.name = new StringValue( this, name);
			this.type = new TypeReference( this, type);
			this.modifier = new FieldModifierValue( this, modifier);
			this.initExpression = new StringValue( this, initExpression);
		}

		public static Field CreateDeepClone(IField field)
		{
			if (field == null)
			{
				throw new ArgumentNullException("field");
			}

			// The cast selects the single-owner constructor; the clone has no owner.
			Field ret = new Field((LanguageEntity)null);
			ret.OnCreateDeepClone(field);

			return(ret);
		}

		protected override void OnCreateDeepClone(ICodeObject codeObject)
		{
			// Base classes copy access, scope and hiding first; a non-null object that is not an
			// IField still throws ArgumentNullException.
			base.OnCreateDeepClone(codeObject);

			IField field = codeObject as IField;

			if (field == null)
			{
				throw new ArgumentNullException("codeObject");
			}

			// The type reference is replaced by a new deep clone and linked as a child, while
			// name, modifier and expression keep their existing value objects and only take over
			// the source's values.
			LinkChildObject(type = TypeReference.CreateDeepClone(field.Type));
			initExpression.Value = field.InitialExpression.Value;
			modifier.Value = field.Modifier.Value;
			name.Value = field.Name.Value;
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

		IFieldModifierValue IHasFieldModifier.Modifier
		{
			get
			{
				return modifier;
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

		public FieldModifierValue Modifier
		{
			get
			{
				return modifier;
			}
		}

		IStringValue IField.InitialExpression
		{
			get
			{
				return initExpression;
			}
		}

		public StringValue InitialExpression
		{
			get
			{
				return initExpression;
			}
		}

		#region Code completion
		CodeCompletionClassification IHasCodeCompletionClassification.Classification
		{
			get
			{
				return CodeCompletionClassification.Field;
			}
		}

		string ICodeCompletionObject.Name
		{
			get
			{
				return name.Value;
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
				// Starts from the base flags; a Const field becomes base | Const, a Volatile field
				// base | Volatile, and any other modifier adds nothing.
				CodeCompletionAdditionals ret = base.CodeCompletionAdditionals;

				switch (modifier.Value)
				{
					case FieldModifier.Const:
						ret |= CodeCompletionAdditionals.Const;
						break;

					case FieldModifier.Volatile:
						ret |= CodeCompletionAdditionals.Volatile;
						break;
				}

				return ret;
			}
		}
		#endregion

		internal StringValue name;
		internal TypeReference type;
		internal FieldModifierValue modifier;
		internal StringValue initExpression;
	}
}
