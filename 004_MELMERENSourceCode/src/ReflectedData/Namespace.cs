/*
 * Models a reflected namespace as a tree node whose members are nested namespaces and type
 * declarations, and exposes it to code completion. UpdateNamespaces is given a type and its
 * namespace split into parts, and walks or creates one NestedNamespace per part before adding the
 * type's declaration at the last level. Members are kept both in insertion order and in a name
 * index, so completion can look up candidates by exact name. UpdateCodeCompletionLocations later
 * gives each member a synthetic text region by advancing a shared coordinate through the tree. XML
 * documentation is looked up by cref and cached through a weak reference.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Security;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.XmlDoc;
using TextRegionImplementation = MELMEREN.CodeCompletion.DefaultCompilationUnitSegmentRegion;

namespace MELMEREN.SourceCode.ReflectedData
{
	public abstract class Namespace :
		LanguageEntity,
		INamespace,
		MELMEREN.CodeCompletion.ICodeCompletionContainer, MELMEREN.CodeCompletion.ICodeCompletionObject
	{
		#region NamespaceMemberCollection, ActualMember

		/// <summary>
		/// Read-only to outside callers: the public interface Add and Remove throw, and members
		/// enter only through AddInternal, which keeps the name index and the ordered list in step.
		/// </summary>
		protected class NamespaceMemberCollection :
			DataObjectCollection,
			INamespaceMemberCollection
		{
			/// <summary>
			/// Maps a member name to an ArrayList of every member with that name, since several
			/// members can share one name.
			/// </summary>
			private readonly Hashtable nameMap;

			public NamespaceMemberCollection( DataObject parent )
				: base( parent )
			{
				nameMap = new Hashtable();
			}

			INamespaceMember INamespaceMemberCollection.this[ int index ]
			{
				get { return (INamespaceMember)InnerList[ index ]; }
			}

			public INamespaceMember this[ int index ]
			{
				get { return (INamespaceMember)InnerList[ index ]; }
			}

			internal IMember GetMember( int index )
			{
				return (IMember)InnerList[ index ];
			}

			int INamespaceMemberCollection.Add( INamespaceMember value )
			{
				throw BuildReadOnlyException();
			}

			void INamespaceMemberCollection.Remove( INamespaceMember value )
			{
				throw BuildReadOnlyException();
			}

			bool INamespaceMemberCollection.Contains( INamespaceMember value )
			{
				return InnerList.Contains( value );
			}

			public void CopyTo( INamespaceMember[] array, int index )
			{
				InnerList.CopyTo( array, index );
			}

			internal void AddInternal( IMember value )
			{
				// The name comes from the member's code completion view, so for a type declaration
				// the generic arity suffix is already cut off; List`1 is filed under List.
				String name = value.CodeCompletionObject.Name;

				ArrayList members = (ArrayList)nameMap[ name ];

				if ( members == null )
					nameMap.Add( name, members = new ArrayList() );

				members.Add( value );
				InnerList.Add( value );
			}

			/// <summary>
			/// Returns null, not an empty list, when no member has the name, and callers check for
			/// that.
			/// </summary>
			internal ArrayList GetMembersByName( String name )
			{
				return (ArrayList)nameMap[ name ];
			}
		}

		/// <summary>
		/// Implemented by each entry placed in a namespace's members; it supplies the name used for
		/// indexing and a hook for assigning locations.
		/// </summary>
		internal interface IMember : INamespaceMember
		{
			ICodeCompletionObject CodeCompletionObject { get; }
			void UpdateCodeCompletionLocations( ICompilationUnitSegment segment, ref TextCoordinates locationCoords );
		}
		#endregion

		private readonly NamespaceMemberCollection members;
		[CLSCompliant( false )]
		protected bool obfuscated;

		public Namespace( LanguageEntity creator, bool obfuscated )
			: base( creator )
		{
			members = new NamespaceMemberCollection( this );
			this.obfuscated = obfuscated;
		}

		public INamespaceMemberCollection Members
		{
			get { return members; }
		}


		/// <summary>
		/// Reflected namespaces carry no imports, so this is always null.
		/// </summary>
		public IImportedNamespaceCollection Imports { get { return null; } }


		#region Localized XML documentation

		public string GetXmlDocumentationOuter()
		{
			String innerDoc = GetXmlDocumentationInner();

			// A missing or empty inner document yields null rather than an empty wrapper element.
			if ( innerDoc == null ||
				innerDoc.Length == 0 )
			{
				return null;
			}

			return "<xml>" + innerDoc + "</xml>";
		}

		// memorize the documentation the language entity maps onto...
		readonly WeakReference node = new WeakReference( null );

		/// <summary>
		/// The result is held in the weak reference node, so the garbage collector can drop it and
		/// it is then looked up again. A null result is not cached and is looked up on every call.
		/// The lock on this serializes lookups for this namespace, and any exception is swallowed
		/// and reported as null.
		/// </summary>
		public String GetXmlDocumentationInner()
		{
			try
			{
				lock ( this )
				{
					String memorized = (String)node.Target;

					if ( memorized != null )
						return memorized;

					String cref = XmlCrefComposer.ComposeCref( this );

					// An empty cref means there is nothing to look up.
					if ( cref.Length == 0 )
						return null;

					// Documentation is found through the root namespace of the tree, reached from
					// this node.
					RootNamespace ra = (RootNamespace)Utils.GetRootNamespace( this );

					memorized = ra.DocumentationManager.FindDocByCRef( cref );
					node.Target = memorized;

					return memorized;
				}
			}
			catch
			{
			}

			return null;
		}
		#endregion

		#region Update reflected data from reflection
		internal void UpdateNamespaces(
			System.Type type,
			String name,
			String fullName,
			String[] nsParts,
			int currentPart )
		{
			// currentPart indexes nsParts: while parts remain, the call descends one level, and
			// once they run out, this namespace holds the type. For a type in A.B, the root is
			// called with part 0 and finds or creates A. A is called with part 1 and finds or
			// creates B, and B gets part 2 and adds the type.
			if ( currentPart < nsParts.Length )
			{
				String nextName = nsParts[ currentPart ];

				// A linear scan for an existing nested namespace with this name; the first match
				// is followed and no new node is made.
				for ( int i = 0, l = members.Count; i < l; ++i )
				{
					NestedNamespace nn = members[ i ] as NestedNamespace;

					if ( nn != null && nn.Name.Value == nextName )
					{
						nn.UpdateNamespaces( type, name, fullName, nsParts,
							currentPart + 1 );
						return;
					}
				}

				// No match was found, so a new nested namespace is created with this node's flag,
				// added, and then descended into.
				NestedNamespace newNS = new NestedNamespace(
					this, Obfuscated, nextName );

				// The new namespace's flag is set separately only when the detector fires for the
				// type's assembly and also for the type's name, for a second-level part under one
				// fixed prefix, or for a full name starting with another fixed prefix.
				if ( ObfuscationDetector.Detect( type.Assembly ) )
				{
					if ( ObfuscationDetector.Detect( name ) ||
						( fullName.StartsWith( "MELMEREN.Activation" ) && currentPart == 1 ) ||
						fullName.StartsWith( "Xenocode" ) )
					{
						newNS.obfuscated = true;
					}
				}

				members.AddInternal( newNS );
				newNS.UpdateNamespaces( type, name, fullName, nsParts,
					currentPart + 1 );

				return;
			}

			// The declaration comes from the global table or is newly built, and its flag combines
			// this namespace's flag with a check of the type's own name.
			try
			{
				members.AddInternal(
					TypeDeclaration.CreateTypeDeclaration( this,
					type, name, Obfuscated || ObfuscationDetector.Detect( name ) ) );
			}
			catch ( SecurityException )
			{
				// can't access types that require elevated permissions
			}
		}

		/// <summary>
		/// Positions are assigned depth first. Each member is placed after a one-character advance,
		/// and the coordinate passed by ref carries on into nested members, so each node gets its
		/// own position. The namespace's region runs from the starting coordinate to one step past
		/// its last member.
		/// </summary>
		internal void UpdateCodeCompletionLocations( ICompilationUnitSegment segment, ref TextCoordinates locationCoords )
		{
			TextLocation startLocation = new FixedTextLocation( locationCoords );

			for ( int i = 0, l = members.Count; i < l; ++i )
			{
				// When Character overflows to a negative value on increment, the position wraps to
				// column 0 of the next line.
				if ( ++locationCoords.Character < 0 )
					locationCoords = new TextCoordinates( locationCoords.Line + 1, 0 );

				members.GetMember( i ).UpdateCodeCompletionLocations( segment, ref locationCoords );
			}

			if ( ++locationCoords.Character < 0 )
				locationCoords = new TextCoordinates( locationCoords.Line + 1, 0 );

			location = new TextRegionImplementation( segment,
				new FixedTextRegion( startLocation,
					new FixedTextLocation( locationCoords ) ) );
		}
		#endregion

		#region ICCO implementation

		public bool Obfuscated
		{
			get { return obfuscated; }
		}
		ICompilationUnitSegmentRegion location;
		ICompilationUnitSegmentRegion ICodeCompletionObject.Location { get { return location; } }
		/// <summary>
		/// The parent is cast directly, so it must itself implement the code completion interface.
		/// </summary>
		ICodeCompletionObject ICodeCompletionObject.Parent { get { ICodeObject parent = Parent; return (ICodeCompletionObject)parent; } }
		CodeCompletionClassification IHasCodeCompletionClassification.Classification { get { return CodeCompletionClassification.Namespace; } }
		/// <summary>
		/// A namespace reports an empty completion name; its members are reached through the
		/// container listings instead.
		/// </summary>
		String ICodeCompletionObject.Name { get { return String.Empty; } }
		ICodeCompletionParameters ICodeCompletionObject.TypeParameters { get { return AbstractCodeCompletionParameters.EmptyParameters; } }
		/// <summary>
		/// Properties with no meaning for a namespace throw InvalidOperationException instead of
		/// returning a default.
		/// </summary>
		GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ICodeCompletionContainer ICodeCompletionObject.Container { get { return this; } }
		GeneralName ICodeCompletionObject.NamespaceOrTypeName { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ITypeLiteral ICodeCompletionObject.Type { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ICodeCompletionParameters ICodeCompletionObject.FormalParameters { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ICodeCompletionConstraints ICodeCompletionObject.Constraints { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		/// <summary>
		/// Always public access; a flagged namespace is also marked Ephemeral.
		/// </summary>
		CodeCompletionAdditionals ICodeCompletionObject.Additionals { get { return obfuscated ? CodeCompletionAdditionals.PublicAccess | CodeCompletionAdditionals.Ephemeral : CodeCompletionAdditionals.PublicAccess; } }
		ICodeCompletionBoundary ICodeCompletionObject.VisibleTo { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ICodeCompletionAttributeSet ICodeCompletionObject.Attributes { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References { get { throw new InvalidOperationException( String.Format( "Not valid for '{0}'.", this ) ); } }
		System.Xml.XmlReader ICodeCompletionObject.XmlDocumentation { get { return CodeCompletionUtilities.GetXmlDocumentation( this ); } }
		Object ICodeCompletionObject.UnderlyingObject { get { return this; } }

		void ICodeCompletionContainer.ListUsingNamespaces( ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListAliases( String nameFilter, ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListTypeParameters( String nameFilter, ICodeCompletionResult result ) { }

		void ICodeCompletionContainer.ListNamespaces( String nameFilter, ICodeCompletionResult result )
		{
			// With a filter, the name index gives the candidates directly instead of a scan over
			// all members, and an unknown name adds nothing.
			if ( nameFilter != null )
			{
				ArrayList candidates = members.GetMembersByName( nameFilter );

				if ( candidates == null )
					return;

				for ( int i = 0, l = candidates.Count; i < l; ++i )
				{
					ICodeCompletionObject cco = (ICodeCompletionObject)candidates[ i ];

					if ( cco.Classification == CodeCompletionClassification.Namespace )
						result.Add( cco );
				}

				return;
			}

			// Without a filter, every member is scanned in insertion order and each nested
			// namespace is added.
			for ( int i = 0, l = members.Count; i < l; ++i )
			{
				ICodeCompletionObject cco = members.GetMember( i ).CodeCompletionObject;

				if ( cco.Classification == CodeCompletionClassification.Namespace )
				{
					if ( nameFilter == null || nameFilter == cco.Name )
						result.Add( cco );
				}
			}
		}

		void ICodeCompletionContainer.ListTypes( String nameFilter, ICodeCompletionResult result )
		{
			if ( nameFilter != null )
			{
				ArrayList candidates = members.GetMembersByName( nameFilter );

				if ( candidates == null )
					return;

				for ( int i = 0, l = candidates.Count; i < l; ++i )
				{
					ICodeCompletionObject cco = (ICodeCompletionObject)candidates[ i ];

					// Utility.IsTypeDeclaration decides which classifications count as types, so
					// nested namespaces are left out.
					if ( Utility.IsTypeDeclaration( cco.Classification ) )
						result.Add( cco );
				}

				return;
			}

			for ( int i = 0, l = members.Count; i < l; ++i )
			{
				ICodeCompletionObject cco = members.GetMember( i ).CodeCompletionObject;

				if ( Utility.IsTypeDeclaration( cco.Classification ) )
				{
					if ( nameFilter == null || nameFilter == cco.Name )
						result.Add( cco );
				}
			}
		}

		void ICodeCompletionContainer.ListNontypeMembers( String nameFilter, ICodeCompletionResult result ) { }
		void ICodeCompletionContainer.ListVariables( string nameFilter, ICodeCompletionResult result ) { }
		#endregion
	}
}
