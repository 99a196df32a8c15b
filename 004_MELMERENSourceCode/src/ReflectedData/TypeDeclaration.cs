/*
 * Base for reflected type declarations built from a System.Type. A process-wide table keeps one
 * declaration per System.Type. CreateTypeDeclaration checks the table before building,
 * InternalCreateTypeDeclaration picks Enumeration, Delegate or Class and registers the result, and
 * DemandTypeDeclaration finds a declaration for any type by loading its assembly's root namespace
 * or its declaring class as needed. Each instance cuts the generic arity suffix from its name,
 * derives its access from reflection flags, and lazily caches its module, assembly and persistent
 * reference.
 */
using System;
using MELMEREN.CodeCompletion;
using TextRegionImplementation = MELMEREN.CodeCompletion.DefaultCompilationUnitSegmentRegion;
using System.Collections.Generic;

namespace MELMEREN.SourceCode.ReflectedData
{
	// TypeDeclaration -- Base class for all types declared in programming languages

	public abstract class TypeDeclaration :
		TypeMember,
		ITypeDeclaration,
		Namespace.IMember,
		IStringValue, ICodeCompletionObject
	{
		#region Initializing tables with access modifiers
		private IModule module;
		private IAssembly asm;
		private MemberAccessValue access;
		private BooleanValue hidingAllowed;

		protected System.Type systemType;

		/// <summary>
		/// Checks run in this order, and a type that matches none is public. Nested assembly and
		/// family-and-assembly types and non-public top-level types count as internal, and
		/// System.__ComObject is forced to internal.
		/// </summary>
		protected static MemberAccess GetAccessModifierFor( System.Type systemType, String name )
		{
			if ( systemType.IsNestedAssembly || systemType.IsNestedFamANDAssem || systemType.IsNotPublic )
				return MemberAccess.Internal;

			if ( systemType.IsNestedPrivate )
				return MemberAccess.Private;

			if ( systemType.IsNestedFamily )
				return MemberAccess.Protected;

			if ( systemType.IsNestedFamORAssem )
				return MemberAccess.ProtectedInternal;

			if ( name == "__ComObject" && systemType.FullName == "System.__ComObject" )
				return MemberAccess.Internal;

			return MemberAccess.Public;
		}
		#endregion

		public IModule Module
		{
			get
			{
				// Resolved through ModuleCache on first use and reused afterwards.
				if ( module == null )
				{
					module = ModuleCache.GetModule( systemType.Module );
				}

				return module;
			}
		}

		public IAssembly Assembly
		{
			get
			{
				if ( asm == null )
				{
					asm = RootNamespaceCache.InternalGetRootNamespace( systemType.Assembly );
				}

				return asm;
			}
		}

		/// <summary>
		/// Global cache of one declaration per System.Type. It holds entries for the process
		/// lifetime, and every lookup and add here is done under a lock on the table.
		/// </summary>
		private static Dictionary<System.Type, TypeDeclaration> typeTable =
			new Dictionary<System.Type, TypeDeclaration>( 2048 );

		/// <summary>
		/// If the type is missing, loading its assembly's root namespace may register it, so the
		/// table is checked again. Failing that, the type is handled as nested: its declaring type
		/// is demanded recursively and asked to add it. If that class has meanwhile finished
		/// loading its members, the loop retries the lookup instead of adding the type again.
		/// </summary>
		public static TypeDeclaration DemandTypeDeclaration( System.Type type )
		{
			TypeDeclaration result;

			while ( true )
			{
				lock ( typeTable )
				{
					if ( typeTable.TryGetValue( type, out result ) )
					{
						// ah-ha, it WAS in the cache.
						return result;
					}
				}

				// Called for its effect only; the result is discarded, and the table is checked
				// again afterwards.
				RootNamespaceCache.InternalGetRootNamespace( type.Assembly );

				lock ( typeTable )
				{
					if ( typeTable.TryGetValue( type, out result ) )
					{
						// ah-ha, it WAS in the cache.
						return result;
					}
				}

				// nope, we would have to load the assembly, this is slow business...
				// but it is done now and will be cached for next demands...

				System.Type declaringType = type.DeclaringType;

				// The cast expects the declaring type's declaration to be a Class; any other kind
				// throws InvalidCastException.
				Class declaringTypeDeclaration =
					(Class)DemandTypeDeclaration( declaringType );

				lock ( declaringTypeDeclaration.SyncRoot )
				{
					if ( declaringTypeDeclaration.membersCompletelyLoaded )
						// some other thread completed this step in the meantime
						// -- retry map-lookup!
						continue;

					result = declaringTypeDeclaration.AddNestedTypeDeclaration( type );
				}

				break;
			}

			return result;
		}

		internal static TypeDeclaration CreateTypeDeclaration(
			LanguageEntity parentEntity, System.Type type,
			String name, bool obfuscated )
		{
			if ( type == null )
				throw new ArgumentNullException( "type" );

			if ( name == null )
				throw new ArgumentNullException( "name" );

			TypeDeclaration result;

			bool found;
			lock ( typeTable )
				found = typeTable.TryGetValue( type, out result );

			// Lookup and creation are separate steps, so InternalCreateTypeDeclaration checks
			// again under the lock, and racing callers end up with the same registered instance.
			if ( !found )
				result = InternalCreateTypeDeclaration( parentEntity, type, name,
					obfuscated );

			return result;
		}

		private static TypeDeclaration InternalCreateTypeDeclaration(
			LanguageEntity parentEntity, System.Type type,
			String name, bool obfuscated )
		{
			// Generic parameters such as T are rejected; only declared types get a declaration.
			if ( type.IsGenericParameter )
				throw new ArgumentException( string.Empty, "type" );

			TypeDeclaration result;

			// Order matters: an enum becomes Enumeration, a System.Delegate subclass with an
			// Invoke method becomes Delegate, and everything else, structs and interfaces
			// included, becomes Class.
			if ( type.IsEnum )
				result = new Enumeration( parentEntity, type, name, obfuscated );
			else if ( type.IsSubclassOf( typeof( System.Delegate ) ) &&
				type.GetMethod( "Invoke" ) != null )
				result = new Delegate( parentEntity, type, name, obfuscated );
			else
				result = new Class( parentEntity, type, name, obfuscated );

			// Dictionary.Add throws if the type is already present, so an entry that another
			// thread added first is returned instead.
			lock ( typeTable )
			{
				TypeDeclaration existing;
				if ( typeTable.TryGetValue( type, out existing ) )
					return existing;

				typeTable.Add( type, result );
			}

			return result;
		}

		protected TypeDeclaration( LanguageEntity parentEntity, System.Type systemType,
			String name, bool parentObfuscated )
			: base( parentEntity, parentObfuscated, systemType )
		{
			this.systemType = systemType;

			// calculate name...

			int t = name.IndexOf( '`' );
			// A generic name such as Dictionary`2 is cut at the backtick to Dictionary; a name
			// without one is kept whole.
			this.name = t >= 0 ? name.Substring( 0, t ) : name;

			access = MemberAccessValue.GetMemberAccessValue(
				GetAccessModifierFor( systemType, this.name ) );

			// Reflected type declarations always report that they do not hide.
			hidingAllowed = BooleanValue.GetBooleanValue( false );
		}

		public IMemberAccessValue Access { get { return access; }	}

		public override IBooleanValue IsHiding { get { return hidingAllowed; } }

		TypeReference reference;
		[CLSCompliant( false )]
		public ITypeReference CreatePersistantReference()
		{
			// Built once from the System.Type and reused.
			if ( reference == null )
				reference = TypeReference.FromSystemType( systemType );

			return reference;
		}

		#region Name property, IStringValue implementation
		public String FullName
		{
			get
			{
				// Reflection writes nested types with '+', which becomes '.', so Outer+Inner gives
				// Outer.Inner.
				return systemType.FullName.Replace( "+", "." );
			}
		}

		public System.Type InternalSystemType
		{
			get
			{
				return systemType;
			}
		}

		private String name;

		public IStringValue Name { get { return this; } }

		String IStringValue.Value
		{
			get { return name; }
			set { BuildReadOnlyException(); }
		}

		event ChangeEventHandler IGeneralValue.ValueChanged
		{
			add { }
			remove { }
		}

		object IGeneralValue.UntypedValue
		{
			get { return name; }
			set { BuildReadOnlyException(); }
		}
		#endregion

		#region ICodeCompletionObject implementation

		public ICodeCompletionObject CodeCompletionObject { get { return this; } }
		String ICodeCompletionObject.Name { get { return name; } }

		protected override CodeCompletionAdditionals CodeCompletionAdditionals
		{
			get
			{
				CodeCompletionAdditionals result = base.CodeCompletionAdditionals;

				// Each access level adds one access flag to the base flags; private adds none, and
				// any other value throws.
				switch ( access.Value )
				{
					case MemberAccess.Public:
						result |= CodeCompletionAdditionals.PublicAccess;
						break;

					case MemberAccess.Protected:
						result |= CodeCompletionAdditionals.ProtectedAccess;
						break;

					case MemberAccess.ProtectedInternal:
						result |= CodeCompletionAdditionals.ProtInternalAccess;
						break;

					case MemberAccess.Internal:
						result |= CodeCompletionAdditionals.InternalAccess;
						break;

					case MemberAccess.Private:
						break;

					default:
						throw new InvalidOperationException();
				}

				return result;
			}
		}

		#region Required for Namespace interface

		ICodeCompletionObject Namespace.IMember.CodeCompletionObject { get { return this; } }

		void Namespace.IMember.UpdateCodeCompletionLocations( ICompilationUnitSegment segment, ref TextCoordinates locationCoords )
		{
			TextLocation startLocation = new FixedTextLocation( locationCoords );

			// Advances one character and wraps to the next line on overflow, as the namespace walk
			// does, so each type gets its own position.
			if ( ++locationCoords.Character < 0 )
				locationCoords = new TextCoordinates( locationCoords.Line + 1, 0 );

			location = new TextRegionImplementation( segment,
				new FixedTextRegion( 
					new FixedTextLocation( locationCoords ) ) );
		}
		#endregion
		#endregion
	}
}
