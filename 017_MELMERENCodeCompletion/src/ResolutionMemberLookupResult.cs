/*
 * Collects the accessible members of a type into a DefaultCodeCompletionResolution for member
 * lookup, filtering by instance or static kind and letting AddControl decide what each name keeps.
 * Fields, enum members, properties, events and types may occupy a name only within one creation
 * key. Methods may overload across keys as long as their signatures differ. Type arguments written
 * on the looked-up simple name are bound to method or type parameters in the substitution map.
 * Key, scope map and resolver come from the base class, so CollectAnotherTypeDeclaration can start
 * a new key for the next type declaration while the same resolution keeps growing.
 */
using System;

namespace MELMEREN.CodeCompletion
{
    /// <summary>
    /// This type supports the CodeSmart infrastructure.
    /// </summary>
    internal sealed class ResolutionMemberLookupResult : ResolutionAbstractMemberLookupResult, DefaultCodeCompletionResolution.IAddController
    {

        #region Creation

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionMemberLookupResult"/> class.
        /// </summary>
        public ResolutionMemberLookupResult(DefaultCodeCompletionResolution resolution, bool includeInstanceMembers, bool includeStaticMembers, SimpleName.TypeArgumentCollection typeArguments, TypeSubstitutionMap valueMap, ResolutionContext valueMapContext, object initialCreationKey, TypeSubstitutionMap typeScopeMap, IAccessibilityResolver accessibilityResolver) :
            this(resolution, includeInstanceMembers, includeStaticMembers, typeArguments, valueMap, valueMapContext)
        {
            // Overwrites the null key, scope map and resolver that the chained constructor gave
            // the base class.
            this.creationKey = initialCreationKey;
            this.typeScopeMap = typeScopeMap;
            this.accessibilityResolver = accessibilityResolver;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResolutionMemberLookupResult"/> class.
        /// </summary>
        public ResolutionMemberLookupResult(DefaultCodeCompletionResolution resolution, bool includeInstanceMembers, bool includeStaticMembers, SimpleName.TypeArgumentCollection typeArguments, TypeSubstitutionMap valueMap, ResolutionContext valueMapContext) :
            base(resolution, null, null, null)
        {
            this.includeInstanceMembers = includeInstanceMembers;
            this.includeStaticMembers = includeStaticMembers;
            this.typeArguments = typeArguments;
            this.valueMap = valueMap;
            this.valueMapContext = valueMapContext;
        }
        private readonly bool includeInstanceMembers;
        private readonly bool includeStaticMembers;
        /// <summary>
        /// Null or empty means the name carried no type arguments for methods and non-type members.
        /// For type declarations, only null means that, because an empty collection still has its
        /// count checked.
        /// </summary>
        private readonly SimpleName.TypeArgumentCollection typeArguments;
        /// <summary>
        /// valueMap and valueMapContext are used only when a map is built with explicit type
        /// arguments.
        /// </summary>
        private readonly TypeSubstitutionMap valueMap;
        private readonly ResolutionContext valueMapContext;

        #endregion

        #region Methods

        public override void Add(ICodeCompletionObject ccObject)
        {
            // Instance members pass only when includeInstanceMembers is set. Any other object
            // passes when includeStaticMembers is set or it is a type declaration, so with
            // instance-only lookup a static field is skipped but a nested type is kept.
            // Accessibility is checked after that.
            if (((ccObject.Additionals & CodeCompletionAdditionals.InstanceMember) != 0 ?
                this.includeInstanceMembers :
                this.includeStaticMembers ||
                Utility.IsTypeDeclaration(ccObject.Classification)) &&
                accessibilityResolver.IsAccessible(ccObject))
                this.resolution.Add(ccObject, this);
        }
        
        #endregion

        #region Interface Members

        #region IAddController

        public object CreationKey
        {
            get { return this.creationKey; }
        }

        /// <summary>
        /// The resolution calls this with the existing entry for the object's name, if there is
        /// one, and the result decides whether the object joins that entry and under which
        /// substitution map.
        /// </summary>
        public bool AddControl(ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, out TypeSubstitutionMap map)
        {
            switch (ccObject.Classification)
            {

                // Fields, enum values, properties and events.
                case CodeCompletionClassification.Field:
                case CodeCompletionClassification.EnumMember:
                case CodeCompletionClassification.Property:
                case CodeCompletionClassification.Event:
                    {
                        // Any type argument fails these members. They also fail when the name
                        // already holds entries created under a different key, as after
                        // CollectAnotherTypeDeclaration, so a field cannot join a name that an
                        // earlier type declaration filled.
                        if ((this.typeArguments != null && this.typeArguments.Count > 0) || (resolution != null && resolution.Count > 0 && resolution.CreationKey != this.creationKey))
                            goto failure;
                        map = new TypeSubstitutionMap(this.typeScopeMap);
                        break;
                    }

                // Methods.
                case CodeCompletionClassification.Method:
                    {

                        // Generate substitution map.
                        var typeParameters = ccObject.TypeParameters;
                        // Without type arguments, the method's own type parameters stay unbound
                        // and the map rests on typeScopeMap alone.
                        if (this.typeArguments == null || this.typeArguments.Count == 0)
                        {
                            map = new TypeSubstitutionMap(this.typeScopeMap);
                        }
                        else
                        {
                            // Counts must match exactly, so Foo<int> rejects a method Foo<T, U>.
                            if (this.typeArguments.Count != typeParameters.Count)
                                goto failure;
                            map = new TypeSubstitutionMap(this.typeScopeMap, this.valueMap, this.valueMapContext);
                            for (int i = 0, n = typeParameters.Count; i < n; i++)
                            {
                                var typeParameter = typeParameters[i];
                                var typeArgument = this.typeArguments[i];
                                // A null entry in the type argument collection leaves that
                                // parameter unbound. For Foo<int> against Foo<T>, T is mapped to
                                // int.
                                if (typeArgument != null)
                                {
                                    map[typeParameter.Name] = typeArgument;
                                }
                            }
                        }

                        // Determine if the signature collides with another method.
                        if (resolution != null && resolution.Count > 0)
                            foreach (ICodeCompletionObjectResolution nameResolution in resolution)
                            {
                                foreach (ObjectResolutionItem or in nameResolution)
                                {
                                    if (or.Object.Classification == CodeCompletionClassification.Method)
                                    {
                                        var formalParameters = ccObject.FormalParameters;
                                        var resolvedFormalParameters = or.Object.FormalParameters;
                                        // Methods collide only when parameter counts, type
                                        // parameter counts and substituted parameter types all
                                        // match. Bar(int) and Bar(string) both stay, while a later
                                        // Bar(int) is dropped regardless of its creation key.
                                        if (formalParameters.Count == resolvedFormalParameters.Count &&
                                            ccObject.TypeParameters.Count == or.Object.TypeParameters.Count &&
                                            Utility.TypeParametersEquals(formalParameters, map, new ResolutionContext(ccObject), resolvedFormalParameters, or.SubstitutionMap, new ResolutionContext(or.Object)))
                                        {
                                            goto failure;
                                        }
                                    }
                                }
                            }

                        break;
                    }

                // Types.
                default:
                    {

                        // Determine whether the type makes sense of type arguments.
                        if (!Utility.IsTypeDeclaration(ccObject.Classification) ||
                            (resolution != null && resolution.Count > 0 && resolution.CreationKey != this.creationKey))
                            goto failure;


                        // Find type parameters for later.
                        var ccTypeParameters = ccObject.TypeParameters;

                        // Resolve the supplied type arguments.
                        if (this.typeArguments != null)
                        {

                            // Check type argument count.
                            if (this.typeArguments.Count != ccTypeParameters.Count)
                                goto failure;

                            // Generate type arguments.
                            map = new TypeSubstitutionMap(this.typeScopeMap, this.valueMap, this.valueMapContext);
                            // For Outer<int> against class Outer<T>, the counts are 1 and 1 and T
                            // is bound to int. An empty, non-null collection reaches this point
                            // only for types with no type parameters.
                            for (int i = 0, n = ccTypeParameters.Count; i < n; i++)
                            {
                                var typeArgument = this.typeArguments[i];
                                if (typeArgument != null)
                                    map[ccTypeParameters[i].Name] = typeArgument;
                            }

                        }
                        else
                        {

                            // This branch is reached only when typeArguments is null, and the
                            // type's parameters are left unbound on typeScopeMap.
                            map = new TypeSubstitutionMap(this.typeScopeMap);

                        }

                        break;

                    }

                // Invalid objects.
                case CodeCompletionClassification.Indexer:
                case CodeCompletionClassification.SymbolOperator:
                case CodeCompletionClassification.CastOperator:
                case CodeCompletionClassification.Constructor:
                case CodeCompletionClassification.Destructor:
                case CodeCompletionClassification.TypeInitializer:
                    // These classifications always fail even though the default section appears
                    // earlier, because the order of sections in a switch does not affect matching.
                    goto failure;

            }
            return true;
            // Every failed check lands here, clearing the map before returning false.
            failure:
            map = null;
            return false;
        }

        #endregion

        #endregion

    }
}
