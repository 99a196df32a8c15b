using System;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData
{
	/// <summary>
	/// This component represents a value that is a reference to a type.
	/// </summary>
	public class TypeReference : DataObject, ITypeReference, IStringValue
	{
		#region Static methods

		/// <summary>
		/// Creates a new data-bound instance of a TypeReference.
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static TypeReference FromSystemType(Type type)
		{
			return FromSystemType(null, type);
		}
		
		/// <summary>
		/// Creates a new data-bound instance of a TypeReference.
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		public static TypeReference FromSystemType(DataObject parent)
		{
			// With no type bound, IsAssigned is false and Value stays null.
			return new TypeReference(parent, null);
		}

		/// <summary>
		/// Creates a new data-bound instance of a TypeReference.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static TypeReference FromSystemType(DataObject parent, Type type)
		{
			if ((object) type== null)
			{
				throw new ArgumentNullException("type");
			}

			return new TypeReference(parent, type);
		}
		#endregion

		private readonly Type type;
		private ITypeLiteral typeLiteral;
		private ICodeCompletionObjectResolution resolution;
		private bool byRef;

		/// <summary>
		/// Inits an instance of TypeReference.
		/// </summary>
		protected TypeReference(DataObject parent, Type type) : base(parent)
		{
			this.type = type;
		}

		/// <summary>
		/// Gets the .NET type if bound.
		/// </summary>
		public Type InternalSystemType
		{
			get {
				return type;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has a real value assigned.
		/// </summary>
		public bool IsAssigned
		{
			get {
				return type != null;
			}
		}

		/// <summary>
		/// Gets a value whether this object refers to an unsafe (pointer) type.
		/// </summary>
		public bool IsUnsafe
		{
			get {
				return CodeCompletion.Utility.IsUnsafe(Value);
			}
		}

		/// <summary>
		/// Gets the string value.
		/// </summary>
		public IStringValue StringValue
		{
			get {
				return this;
			}
		}

		/// <summary>
		/// Resolves this bound instance to a CodeCompletion object.
		/// </summary>
		/// <returns></returns>
		public ICodeCompletionObjectResolution CodeCompletionResolve()
		{
			// The resolution is computed once and cached, including an empty result.
			if (resolution== null)
			{
				resolution= PreresolvedResolutionProvider.Instance.Provide(type);
			}
			return resolution;
		}

		private class PreresolvedResolutionProvider:Utility.IPreresolvedResolutionProvider
		{
			public static readonly PreresolvedResolutionProvider Instance= new PreresolvedResolutionProvider();

			public ICodeCompletionObjectResolution Provide(Type type)
			{
				try
				{
					if ((object) type!= null)
					{
						// Open generic parameters get null, not the empty resolution.
						if ((type.IsGenericParameter))
							return null; // no substitutions yet
						if (!(type.IsPointer))
						{
							Type[] typeParams, typeArgs;
							if (type.IsGenericType)
							{
								// Arguments are read before the type is replaced with its
								// definition, so that parameter i of the definition pairs with
								// argument i.
								typeArgs= type.GetGenericArguments();
								type= type.GetGenericTypeDefinition();
								typeParams= type.GetGenericArguments();
							}
							else
							{
								typeArgs= null;
								typeParams= null;
							}
							TypeDeclaration typeDecl= TypeDeclaration.DemandTypeDeclaration(type);
							if (typeDecl!= null)
							{
								TypeSubstitutionMap map;
								if (typeParams== null)
								{
									map= TypeSubstitutionMap.EmptyMap;
								}
								else
								{
									int paramIndex;
									map= GetMap(type, typeParams, typeArgs, new ResolutionContext(typeDecl.CodeCompletionObject), out paramIndex);
								}
								DefaultCodeCompletionObjectResolution resolution= new  DefaultCodeCompletionObjectResolution();
								resolution.Add(typeDecl, map);
								return resolution;
							}
						}
					}
				}
				catch (System.Security.SecurityException)
				{
				}
				return DefaultResolutions.EmptyObjectResolution;
			}

			/// <summary>
			/// This recurses to the outermost declaring type first, so the parameters of outer
			/// types are mapped before those of nested types. paramIndex carries the position
			/// across nesting levels, because GetGenericArguments lists the outer parameters first.
			/// </summary>
			private TypeSubstitutionMap GetMap(Type type, Type[] typeParams, Type[] typeArgs, ResolutionContext context, out int paramIndex)
			{
				if ((object) type!= null)
				{
					TypeSubstitutionMap map= GetMap(type.DeclaringType, typeParams, typeArgs, context, out paramIndex);
					map= new TypeSubstitutionMap(map, TypeSubstitutionMap.EmptyMap, context);
					// Only the parameters declared on this type are consumed at this level.
					while (paramIndex< typeParams.Length && typeParams[paramIndex].DeclaringType.Equals(type))
					{
						bool argByRef;
						map[typeParams[paramIndex].Name]= CodeCompletion.Utility.BuildTypeLiteral(typeArgs[paramIndex], null, out argByRef);
						paramIndex++;
					}
					return map;
				}
				paramIndex= 0;
				return TypeSubstitutionMap.EmptyMap;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this value is a reference type, e.g.
		/// a parameter passed by reference.
		/// </summary>
		public bool ByRef
		{
			get {
				EnsureValuePresent();
				return byRef;
			}
		}

		#region ITypeLiteralValue Members

		/// <summary>
		/// Gets or sets the type of this instance.
		/// </summary>
		public ITypeLiteral Value
		{
			get {
				EnsureValuePresent();
				return typeLiteral;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		private void EnsureValuePresent()
		{
			// The literal is built lazily with the current language's builtin types, and this also
			// sets byRef. Changing the language later does not rebuild it.
			if (typeLiteral== null && type!= null)
			{
				typeLiteral= CodeCompletion.Utility.BuildTypeLiteral(type, LanguageManager.CurrentLanguage.BuiltinTypes, PreresolvedResolutionProvider.Instance, out byRef);
			}
		}
		#endregion

		#region IStringValue Members

		string IStringValue.Value
		{
			get {
				ITypeLiteral value= Value;
				if (value== null)
				{
					return string.Empty;
				}
				// The type name is formatted in the language that is current at the time of the
				// call.
				return LanguageManager.CurrentLanguage.FormatType(value);
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		#endregion

		#region IGeneralValue Members

		/// <summary>
		/// Gets or sets the untyped reference to the value (as ITypeLiteral).
		/// </summary>
		public object UntypedValue
		{
			get {
				return Value;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		#endregion

		#region IChangeNotifier Members

		/// <summary>
		/// The value is read-only, so handlers are dropped and never raised.
		/// </summary>
		public event ChangeEventHandler ValueChanged
		{
			add {
			}
			remove {
			}
		}

		#endregion
	}
}
