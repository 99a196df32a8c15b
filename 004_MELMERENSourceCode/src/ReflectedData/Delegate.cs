/*
 * Represents a reflected delegate type for the source-code model and for code completion, reading
 * its shape from the delegate's Invoke method. The constructor builds the generic type parameters
 * and resolves the return type from Invoke right away. The formal parameter list is built lazily
 * on first access, under SyncRoot with double-checked locking. Code completion sees the delegate
 * as its own container, which lists only its type parameters, and every other listing yields
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode.ReflectedData
{
	public class Delegate :
		TypeDeclaration,
		IDelegate,
		IHasFormalParameterList, ICodeCompletionObject, ICodeCompletionContainer
	{
		// parameters...
		GenericTypeParameterCollection typeParameters;

		// top-level member...
		FormalParameterList formalParameters;
		TypeReference returnType;

		// methods...

		protected internal Delegate( LanguageEntity parentEntity, System.Type type,
			String name, bool obfuscated )
			: base( parentEntity, type, name, obfuscated )
		{
			// Type parameters are read from the delegate type itself, so they are ready for
			// ListTypeParameters and the code completion TypeParameters view.
			typeParameters = new GenericTypeParameterCollection( this, type );

			// "Invoke"...

			MethodInfo invoke = systemType.GetMethod( "Invoke" );
			returnType = TypeReference.FromSystemType( this, invoke.ReturnType );

		}

		public IGenericTypeParameterCollection TypeParameters { get { return typeParameters; } }

		public IBooleanValue IsUnsafeMember
		{
			// Whether the delegate is unsafe is judged from the return type alone; the parameters
			// are not examined here.
			get { return BooleanValue.GetBooleanValue( returnType.IsUnsafe ); }
		}

		// attributes...

		protected override void DemandAttributes( Object attributes )
		{
			CopyAttributeTo( attributes, AttributeTarget.All, systemType.GetCustomAttributes( false ) );
		}

		// formal parameters...

		IFormalParameterList IHasFormalParameterList.FormalParameters { get { return FormalParameters; } }

		public FormalParameterList FormalParameters
		{
			get
			{
				// The outer test skips the lock once the list is built, and the inner test keeps a
				// thread that waited on SyncRoot from building a second list.
				if ( formalParameters == null )
				{
					lock ( SyncRoot )
					{
						if ( formalParameters == null )
						{
							MethodInfo invoke = systemType.GetMethod( "Invoke" );

							formalParameters = new FormalParameterList( this,
								invoke.GetParameters() );
						}
					}
				}

				return formalParameters;
			}
		}

		[CLSCompliant( false )]
		public ITypeReference ReturnType { get { return returnType; } }

		#region CodeCompletion implementation
		CodeCompletionClassification IHasCodeCompletionClassification.Classification { get { return CodeCompletionClassification.Delegate; } }
		ICodeCompletionParameters ICodeCompletionObject.TypeParameters { get { return typeParameters; } }
		ICodeCompletionContainer ICodeCompletionObject.Container { get { return this; } }
		/// <summary>
		/// The completion type of a delegate is the literal of its return type.
		/// </summary>
		ITypeLiteral ICodeCompletionObject.Type { get { return returnType.Value; } }
		ICodeCompletionParameters ICodeCompletionObject.FormalParameters { get { return FormalParameters; } }

		void ICodeCompletionContainer.ListUsingNamespaces( ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListAliases( String nameFilter, ICodeCompletionResult result ) { }

		void ICodeCompletionContainer.ListTypeParameters( String nameFilter,
			ICodeCompletionResult result )
		{
			IGenericTypeParameterCollection parameters = TypeParameters;

			for ( int i = 0, l = parameters.Count; i < l; ++i )
			{
				ICodeCompletionObject cco = (ICodeCompletionObject)parameters[ i ];

				// A null filter lists every type parameter; otherwise only exact, case-sensitive
				// name matches are added.
				if ( nameFilter == null || nameFilter == cco.Name )
					result.Add( cco );
			}
		}

		void ICodeCompletionContainer.ListNamespaces( String nameFilter, ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListTypes( String nameFilter, ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListNontypeMembers( String nameFilter, ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListVariables( string nameFilter, ICodeCompletionResult result ) { }
		#endregion
	}
}
