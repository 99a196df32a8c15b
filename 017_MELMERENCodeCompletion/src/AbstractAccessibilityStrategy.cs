/*
 * Decides whether code-completion members of a type or namespace path can be seen from one text
 * location in a compilation unit segment. The None strategy hands out one shared resolver that
 * accepts every member. The Default strategy builds a resolver per path, segment and location that
 * maps a member's visibility flags to public, internal, protected internal, protected and private
 * rules. Each resolver computes a location fact or visibility answer at most once and keeps it as
 * a bit. Resolvers for base types are obtained through GetInheritedResolver, which carries forward
 * whether the location counts as inside a derived type.
 */
namespace MELMEREN.CodeCompletion
{
	using System;
	
	
	public abstract class AbstractAccessibilityStrategy : IAccessibilityStrategy
	{
		public abstract IAccessibilityResolver GetResolver (
			NamespaceOrTypePath path,
			ICompilationUnitSegment segment,
			TextLocation location );
		
		/// <summary>
		/// Shared instances; None answers true for every member, and its inherited resolvers are
		/// the same instance.
		/// </summary>
		public static readonly IAccessibilityStrategy None = new NoneStrategy ( );
		public static readonly IAccessibilityStrategy Default = new DefaultStrategy ( );
		
		private class NoneStrategy : AbstractAccessibilityStrategy
		{
			public override IAccessibilityResolver GetResolver (
				NamespaceOrTypePath path,
				ICompilationUnitSegment segment,
				TextLocation location )
			{
				return Resolver.Instance;
			}
			private class Resolver : IAccessibilityResolver
			{
				public static readonly Resolver Instance = new Resolver ( );
				
				public IAccessibilityResolver GetInheritedResolver ( NamespaceOrTypePath inheritedTypePath )
				{
					return Instance;
				}
				public bool IsAccessible ( ICodeCompletionObject memberObject )
				{
					return true;
				}
			}
		}
		private class DefaultStrategy : AbstractAccessibilityStrategy
		{
			public override IAccessibilityResolver GetResolver (
				NamespaceOrTypePath path,
				ICompilationUnitSegment segment,
				TextLocation location )
			{
				// The resolver's properties dereference all three arguments lazily, so checking
				// here reports a bad argument at this call instead of later inside IsAccessible.
				if ( path == null )
					throw new ArgumentNullException ( "path" );
				if ( segment == null )
					throw new ArgumentNullException ( "segment" );
				if ( location == null )
					throw new ArgumentNullException ( "location" );
				
				return new Resolver ( path, segment, location, false );
			}
			private class Resolver : IAccessibilityResolver
			{
				/// <summary>
				/// The low bits hold answers per visibility kind and the high bits hold facts about
				/// the location. A bit in cachedValues means something only when the same bit is
				/// set in validValues.
				/// </summary>
				[ Flags ]
				private enum StateValues
				{
					Public = 1,
					Protected = 2,
					Private = 4,
					ProtectedInternal = 8,
					Internal = 0x10,
					WithinCompilationUnit = 0x100,
					WithinContainerText = 0x200,
					WithinAccessibilityDomain = 0x400,
					WithinDerivedType = 0x800,
				}
				
				public Resolver ( NamespaceOrTypePath path, ICompilationUnitSegment segment, TextLocation location, bool withinDerivedType )
				{
					this.path		= path;
					this.segment	= segment;
					this.location	= location;
					
					// WithinDerivedType is fixed by the caller and marked valid at once, so it is
					// never recomputed.
					cachedValues = withinDerivedType ? StateValues.WithinDerivedType : 0;
					validValues = StateValues.WithinDerivedType;
				}
				public IAccessibilityResolver GetInheritedResolver ( NamespaceOrTypePath inheritedTypePath )
				{
					// A base type's resolver counts as derived when this one already was or when
					// the location lies inside the text of a type on this path. For example, a
					// location inside class B's body that looks up members of B's base A gets a
					// resolver in which A's protected members pass.
					return new Resolver ( inheritedTypePath, segment, location, IsWithinDerivedType || IsWithinContainerText );
				}
				public bool IsAccessible ( ICodeCompletionObject memberObject )
				{
					// A null member, or one whose classification carries no visibility, is treated
					// as accessible.
					if ( memberObject == null || !Utility.IsVisibilityProvided ( memberObject.Classification ) )
						return true;
					
					CodeCompletionAdditionals additionals = memberObject.Additionals;
					
					if ( ( additionals & CodeCompletionAdditionals.VisibilityPublic ) != 0 )
					{
						if ( ( validValues & StateValues.Public ) == 0 )
						{
							// A public member is visible when the path is not a type, or when the
							// type itself is reachable from its parent.
							if ( !IsNested || IsWithinAccessibilityDomain )
								cachedValues	|= StateValues.Public;
							validValues		|= StateValues.Public;
						}
						return ( cachedValues & StateValues.Public ) != 0;
					}
					// Below a namespace, any non-public member is visible only when it is declared
					// in the same compilation unit as the segment.
					if ( !IsNested )
					{
						return memberObject.Location.CompilationUnitSegment.CompilationUnit.Equals (
								segment.CompilationUnit );
					}
					if ( ( additionals & CodeCompletionAdditionals.VisibilityAssembly ) != 0 )
					{
						if ( ( additionals & CodeCompletionAdditionals.VisibilityFamily ) != 0 )
						{
							if ( ( validValues & StateValues.ProtectedInternal ) == 0 )
							{
								// Protected internal needs either derived-type access or the same
								// compilation unit, and in both cases the type must be within its
								// accessibility domain.
								if ( IsWithinDerivedType || IsWithinCompilationUnit )
								{
									if ( IsWithinAccessibilityDomain )
										cachedValues	|= StateValues.ProtectedInternal;
								}
								validValues		|= StateValues.ProtectedInternal;
							}
							return ( cachedValues & StateValues.ProtectedInternal ) != 0;
						}
						if ( ( validValues & StateValues.Internal ) == 0 )
						{
							if ( IsWithinCompilationUnit && IsWithinAccessibilityDomain )
								cachedValues	|= StateValues.Internal;
							validValues		|= StateValues.Internal;
						}
						return ( cachedValues & StateValues.Internal ) != 0;
					}
					if ( ( additionals & CodeCompletionAdditionals.VisibilityFamily ) != 0 )
					{
						if ( ( validValues & StateValues.Protected ) == 0 )
						{
							// Protected accepts the same place inside the container text as
							// derived access, still gated by the domain.
							if ( IsWithinDerivedType || IsWithinContainerText )
							{
								if ( IsWithinAccessibilityDomain )
									cachedValues	|= StateValues.Protected;
							}
							validValues		|= StateValues.Protected;
						}
						return ( cachedValues & StateValues.Protected ) != 0;
					}
					// Any remaining visibility is treated as private: it is visible only from
					// inside the text of a type on the path, and no domain check is made.
					if ( ( validValues & StateValues.Private ) == 0 )
					{
						if ( IsWithinContainerText )
							cachedValues	|= StateValues.Private;
						validValues		|= StateValues.Private;
					}
					return ( cachedValues & StateValues.Private ) != 0;
				}
				
				private bool IsNested
				{
					get { return Utility.IsTypeDeclaration ( path.PrimaryObject.Classification ); }
				}
				private bool IsWithinCompilationUnit
				{
					get
					{
						if ( ( validValues & StateValues.WithinCompilationUnit ) == 0 )
						{
							if ( path.PrimaryObject.Location.CompilationUnitSegment.CompilationUnit.Equals ( segment.CompilationUnit ) )
								cachedValues		|= StateValues.WithinCompilationUnit;
							validValues			|= StateValues.WithinCompilationUnit;
						}
						return ( cachedValues & StateValues.WithinCompilationUnit ) != 0;
					}
				}
				private bool IsWithinContainerText
				{
					get
					{
						if ( ( validValues & StateValues.WithinContainerText ) == 0 )
						{
							// Each object on the path is tried. The region is half-open, so for a
							// region running from 10 to 50, location 50 falls outside.
							foreach ( ObjectResolutionItem item in path.Objects )
							{
								ICompilationUnitSegmentRegion location = item.Object.Location;
								if ( location.CompilationUnitSegment.Equals ( segment ) )
								{
									TextRegion region = location.Region;
									if ( TextLocation.Compare ( region.Start, this.location ) <= 0 &&
											TextLocation.Compare ( this.location, region.End ) < 0 )
									{
										cachedValues	|= StateValues.WithinContainerText;
										break;
									}
								}
							}
							validValues			|= StateValues.WithinContainerText;
						}
						return ( cachedValues & StateValues.WithinContainerText ) != 0;
					}
				}
				private bool IsWithinAccessibilityDomain
				{
					get
					{
						if ( ( validValues & StateValues.WithinAccessibilityDomain ) == 0 )
						{
							// A type is inside its domain when its parent path's resolver accepts
							// it. This recurses upward and stops at a non-type path, which always
							// counts as inside its domain.
							if ( Utility.IsTypeDeclaration ( path.PrimaryObject.Classification ) )
							{
								NamespaceOrTypePath parent = path.Parent;
								if ( new Resolver ( parent, segment, location, false ).IsAccessible ( path.PrimaryObject ) )
									cachedValues	|= StateValues.WithinAccessibilityDomain;
							}
							else
								cachedValues	|= StateValues.WithinAccessibilityDomain;
							validValues			|= StateValues.WithinAccessibilityDomain;
						}
						return ( cachedValues & StateValues.WithinAccessibilityDomain ) != 0;
					}
				}
				private bool IsWithinDerivedType
				{
					get { return ( cachedValues & StateValues.WithinDerivedType ) != 0; }
				}
				
				private readonly NamespaceOrTypePath path;
				private readonly ICompilationUnitSegment segment;
				private readonly TextLocation location;
				
				/// <summary>
				/// Both fields start with only WithinDerivedType valid and grow as properties are
				/// first read.
				/// </summary>
				private StateValues cachedValues;
				private StateValues validValues;
			}
		}
	}
}
