namespace MELMEREN.CodeCompletion {
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
/// <summary>
/// All instance state is readonly and fixed by the constructor. Every lookup that needs a different
/// context or map builds a new Resolver rather than changing this one.
/// </summary>
public sealed class Resolver {
/// <summary>
/// Gives the starting object and location for simple-name lookup. Its UsingDirectiveMode is passed
/// as the initial ignoreAliasesAndUsingNamespaces flag to every simple-name lookup.
/// </summary>
private readonly ResolutionContext context;
/// <summary>
/// Substitutes type-parameter names in ResolveTypeLiteral and serves as the scope map for
/// simple-name and qualified-alias lookups.
/// </summary>
private readonly TypeSubstitutionMap resolutionMap;
/// <summary>
/// Handed to the result collectors. The single-map constructors pass the same map here as for
/// resolutionMap, while MemberLookupType passes the base-declaring item's own map here and its
/// scope parent as resolutionMap.
/// </summary>
private readonly TypeSubstitutionMap valueMap;
private readonly IResolverOrigins origins;
private readonly IAccessibilityStrategy accessibilityStrategy;
/// <summary>
/// These defaults are read when a constructor runs. Changing them affects only Resolvers created
/// afterwards, including the nested ones this class creates internally through the short
/// constructors.
/// </summary>
private static IResolverOrigins defaultOrigins = AbstractResolverOrigins.Default;
private static IAccessibilityStrategy defaultAccessibilityStrategy = AbstractAccessibilityStrategy.Default;
public static IResolverOrigins DefaultOrigins {
[DebuggerStepThrough]
get { return defaultOrigins; }
[DebuggerStepThrough]
set {
// Rejecting null keeps the defaults usable by the constructors, which throw on a null origins or
// strategy.
if (value == null) {
throw new ArgumentNullException();
}
defaultOrigins = value;
}
}
public static IAccessibilityStrategy DefaultAccessibilityStrategy {
[DebuggerStepThrough]
get { return defaultAccessibilityStrategy; }
[DebuggerStepThrough]
set {
// Same null guard as DefaultOrigins, for the same reason.
if (value == null) {
throw new ArgumentNullException();
}
defaultAccessibilityStrategy = value;
}
}
/// <summary>
/// Turns an alias declaration object into what it names. The lookup runs from the alias's own
/// parent and start location, so the alias target is resolved where it was written, not where it is
/// used.
/// </summary>
public static ICodeCompletionObjectResolution ResolveAlias(ICodeCompletionObject aliasObject) {
if (aliasObject == null) {
throw new ArgumentNullException("aliasObject");
}
Resolver resolver;
switch (aliasObject.Classification) {
case CodeCompletionClassification.UsingAlias:
resolver = new Resolver(new ResolutionContext(aliasObject.Parent, aliasObject.Location.Region.Start, true));
ICodeCompletionObjectResolution res = resolver.ResolveNamespaceOrTypeName(aliasObject.NamespaceOrTypeName);
// A using alias counts as resolved only when it yields a non-empty, classification-consistent
// result. Anything ambiguous collapses to the shared empty resolution.
if (res.Count > 0 && res.IsClassificationConsistent) {
return res;
} else {
return DefaultResolutions.EmptyObjectResolution;
}
case CodeCompletionClassification.ExternAlias:
resolver = new Resolver(new ResolutionContext(aliasObject.Parent, aliasObject.Location.Region.Start, true));
// Extern aliases are not looked up by name here; the origins object supplies their compilation
// unit.
return resolver.GetExternAliasCompilationUnit(aliasObject.Name);
default:
// Only using and extern aliases are accepted, so callers must check the classification first, as
// TranslateAliases does.
throw new ArgumentException();
}
}
/// <summary>
/// Public wrapper over ArrayAccessLookup. All out parameters are null, or 0 for arrayDims, when the
/// source is not an array-typed value.
/// </summary>
public static ITypeLiteral TryArray(ICodeCompletionObjectResolution sourceResolution, out int arrayDims, out ICodeCompletionObject elementResolutionObject, out TextLocation elementResolutionLoc, out TypeSubstitutionMap elementResolutionMap) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
return ArrayAccessLookup(sourceResolution, out arrayDims, out elementResolutionObject, out elementResolutionLoc, out elementResolutionMap);
}
/// <summary>
/// The one-map constructors use the given map as both resolutionMap and valueMap. The ones without
/// a map use TypeSubstitutionMap.EmptyMap for both.
/// </summary>
public Resolver(ResolutionContext context)
: this(context, TypeSubstitutionMap.EmptyMap, TypeSubstitutionMap.EmptyMap, defaultOrigins, defaultAccessibilityStrategy) {
}
public Resolver(ResolutionContext context, IAccessibilityStrategy accessibilityStrategy)
: this(context, TypeSubstitutionMap.EmptyMap, TypeSubstitutionMap.EmptyMap, defaultOrigins, accessibilityStrategy) {
}
public Resolver(ResolutionContext context, TypeSubstitutionMap resolutionMap)
: this(context, resolutionMap, resolutionMap, defaultOrigins, defaultAccessibilityStrategy) {
}
public Resolver(ResolutionContext context, TypeSubstitutionMap resolutionMap, IResolverOrigins origins)
: this(context, resolutionMap, resolutionMap, origins, defaultAccessibilityStrategy) {
}
public Resolver(ResolutionContext context, TypeSubstitutionMap resolutionMap, TypeSubstitutionMap valueMap) :
this(context, resolutionMap, valueMap, defaultOrigins, defaultAccessibilityStrategy) {
}
public Resolver(ResolutionContext context, TypeSubstitutionMap resolutionMap, TypeSubstitutionMap valueMap, IResolverOrigins origins) :
this(context, resolutionMap, valueMap, origins, defaultAccessibilityStrategy) {
}
public Resolver(ResolutionContext context, TypeSubstitutionMap resolutionMap, TypeSubstitutionMap valueMap, IResolverOrigins origins, IAccessibilityStrategy accessibilityStrategy) {
// Every argument is required non-null, so no later code path has to handle a missing context, map,
// origins or strategy.
if (context == null) {
throw new ArgumentNullException("context");
}
if (resolutionMap == null) {
throw new ArgumentNullException("resolutionMap");
}
if (valueMap == null) {
throw new ArgumentNullException("valueMap");
}
if (origins == null) {
throw new ArgumentNullException("origins");
}
if (accessibilityStrategy == null) {
throw new ArgumentNullException("accessibilityStrategy");
}
this.context = context;
this.resolutionMap = resolutionMap;
this.valueMap = valueMap;
this.origins = origins;
this.accessibilityStrategy = accessibilityStrategy;
}
public IResolverOrigins Origins {
[DebuggerStepThrough]
get { return origins; }
}
public IAccessibilityStrategy AccessibilityStrategy {
[DebuggerStepThrough]
get { return accessibilityStrategy; }
}
public ICodeCompletionObjectResolution ResolveTypeLiteral(ITypeLiteral type) {
// Type-parameter translation is on by default. MemberLookup turns it off when resolving base and
// constraint types through a dedicated resolver.
return ResolveTypeLiteral(type, true);
}
public ICodeCompletionObjectResolution ResolveTypeLiteral(ITypeLiteral type, bool typeParameterTranslation) {
if (type == null) {
throw new ArgumentNullException("type");
}
// See, if pre-resolved:
ICodeCompletionObjectResolution res = type.PreresolvedResolution;
if (res != null) {
return res;
}
switch (type.Category) {
case TypeLiteralCategory.Name:
GeneralName name = type.Name;
// First, perform the type parameter translation, if desired.
if (typeParameterTranslation && resolutionMap != null) {
TypeSubstitutionMap substMap;
ResolutionContext resolveCtx;
// When the name is a type parameter known to the map, Substitute returns the replacement literal
// together with the context and map it must be resolved in. The replacement is resolved by a new
// Resolver with translation on again, so a chain of parameters such as T mapped to U mapped to a
// concrete type is followed to its end.
ITypeLiteral replace = resolutionMap.Substitute(name, out substMap, out resolveCtx);
if (replace != null) {
return new Resolver(resolveCtx, substMap).ResolveTypeLiteral(replace);
}
// Otherwise, not? Fine, go further.
}
// The name is resolved in namespace-or-type mode, so locals, fields and other value-like names are
// not considered.
res = ResolveNamespaceOrTypeName(name);
if (!res.IsClassificationConsistent || res.Count == 0) {
return DefaultResolutions.EmptyObjectResolution;
}
// A consistent result can still be a namespace, which is not a valid type. Only type declarations
// and type parameters are kept.
if (!Utility.IsTypeDeclarationOrTypeParameter(res.Representant.Object.Classification)) {
return DefaultResolutions.EmptyObjectResolution;
}
return res;
case TypeLiteralCategory.Builtin:
return origins.BuiltinTypeResolution(this, type.Keyword);
case TypeLiteralCategory.Array:
// Any array type resolves to System.Array itself, because member lookup on an array uses
// System.Array's members. The element type is recovered separately by ArrayAccessLookup.
return origins.SystemArrayResolution(this);
case TypeLiteralCategory.Pointer:
// Pointer types have no members to offer, so they resolve to nothing.
return DefaultResolutions.EmptyObjectResolution;
case TypeLiteralCategory.Nullable:
// The underlying type literal is handed over so the origins object can build the Nullable
// resolution for it.
return origins.SystemNullableResolution(this, type.Type);
case TypeLiteralCategory.Error:
return DefaultResolutions.EmptyObjectResolution;
default:
// A category added to TypeLiteralCategory without a case here throws instead of silently resolving
// to nothing.
throw new InvalidOperationException();
}
}
public ICodeCompletionObjectResolution TranslateAliases(ICodeCompletionObjectResolution resolution) {
if (resolution == null) {
throw new ArgumentNullException("resolution");
}
// Special alias stuff...
if (resolution.Count == 1 && resolution.IsClassificationConsistent) {
ICodeCompletionObject resObject = resolution.Representant.Object;
if (resObject.Classification == CodeCompletionClassification.UsingAlias || resObject.Classification == CodeCompletionClassification.ExternAlias) {
resolution = ResolveAlias(resObject);
}
}
return resolution;
}
// --- Utility operations ---
public IEnumerable<ObjectResolutionItem> GetAllPartials(ICodeCompletionObject ccObject, TypeSubstitutionMap map) {
if (ccObject == null) {
throw new ArgumentNullException("ccObject");
}
if (map == null) {
throw new ArgumentNullException("map");
}
if (!Utility.IsNamespaceOrTypeDeclaration(ccObject.Classification)) {
throw new ArgumentException(string.Empty, "ccObject");
}
NamespaceOrTypePath path = GetNamespaceOrTypePath(ccObject, map);
return path.Objects;
}
// --- Resolution of simple names and such ---
public ICodeCompletionObjectResolution SimpleName(SimpleName name, bool namespaceOrTypeNames) {
if (name == null) {
throw new ArgumentNullException("name");
}
// The context's UsingDirectiveMode decides whether aliases and using namespaces are skipped at the
// first namespace level only. The algorithm clears the flag as soon as it moves outward.
return SimpleNameResolution(name, namespaceOrTypeNames, context.UsingDirectiveMode, resolutionMap);
}
public ICodeCompletionObjectResolution SimpleName(string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNames) {
if (identifier == null) {
throw new ArgumentNullException("identifier");
}
if (typeArguments == null) {
throw new ArgumentNullException("typeArguments");
}
return SimpleNameResolution(identifier, typeArguments, namespaceOrTypeNames, context.UsingDirectiveMode, resolutionMap);
}
public ICodeCompletionNameResolution SimpleName(string identifier, bool namespaceOrTypeNames) {
if (identifier == null) {
throw new ArgumentNullException("identifier");
}
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
// Passing null type arguments lets the block-variable and method-type-parameter steps run, because
// both steps are guarded on null or empty type arguments.
SimpleNameAlgorithm(resolution, identifier, null, namespaceOrTypeNames, context.UsingDirectiveMode, resolutionMap);
return ResultNameResolution(resolution);
}
public ICodeCompletionResolution SimpleName(bool namespaceOrTypeNames) {
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
// A null identifier disables every early return in SimpleNameAlgorithm. The walk therefore visits
// all scopes and collects every visible name, which is what a completion list needs.
SimpleNameAlgorithm(resolution, null, null, namespaceOrTypeNames, context.UsingDirectiveMode, resolutionMap);
return resolution;
}
public ICodeCompletionObjectResolution MemberAccess(ICodeCompletionObjectResolution sourceResolution, SimpleName name, bool namespaceOrTypeNames) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
if (name == null) {
throw new ArgumentNullException("name");
}
// Member access on an ambiguous or empty source yields the empty resolution, because
// MemberAccessAlgorithm returns without collecting anything.
return MemberAccessResolution(sourceResolution, name, namespaceOrTypeNames);
}
public ICodeCompletionObjectResolution MemberAccess(ICodeCompletionObjectResolution sourceResolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNames) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
if (identifier == null) {
throw new ArgumentNullException("identifier");
}
if (typeArguments == null) {
throw new ArgumentNullException("typeArguments");
}
return MemberAccessResolution(sourceResolution, identifier, typeArguments, namespaceOrTypeNames);
}
public ICodeCompletionNameResolution MemberAccess(ICodeCompletionObjectResolution sourceResolution, string identifier, bool namespaceOrTypeNames) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
if (identifier == null) {
throw new ArgumentNullException("identifier");
}
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
MemberAccessAlgorithm(sourceResolution, resolution, identifier, null, namespaceOrTypeNames);
return ResultNameResolution(resolution);
}
public ICodeCompletionResolution MemberAccess(ICodeCompletionObjectResolution sourceResolution, bool namespaceOrTypeNames) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
// A null identifier lists every accessible member of the source, and the whole multi-name
// resolution is returned without collapsing.
MemberAccessAlgorithm(sourceResolution, resolution, null, null, namespaceOrTypeNames);
return resolution;
}
public ICodeCompletionObjectResolution QualifiedAlias(string externAlias) {
if (externAlias == null) {
throw new ArgumentNullException("externAlias");
}
TypeSubstitutionMap scopeMap;
// The lookup starts from the nearest enclosing namespace or type declaration, and its scope map
// comes back through scopeMap.
ICodeCompletionObject curObject = Utility.GetNamespaceOrTypeDeclaration(context.Object, resolutionMap, out scopeMap);
NamespaceOrTypePath curPath = GetNamespaceOrTypePath(curObject, scopeMap);
IEnumerable<ObjectResolutionItem> res = QualifiedAliasAlgorithm(curPath, externAlias);
// An empty ICollection result becomes the shared empty resolution. A non-collection enumerable is
// wrapped without checking whether it is empty.
if (res is ICollection && ((ICollection)res).Count == 0) {
return DefaultResolutions.EmptyObjectResolution;
}
// The alias algorithm may already return a resolution object, which is reused directly instead of
// being wrapped.
ICodeCompletionObjectResolution result = res as ICodeCompletionObjectResolution;
if (result == null) {
result = new CollectionCodeCompletionObjectResolution(res);
}
return result;
}
// --- Constructor lookup stuff ---
public ICodeCompletionObjectResolution ListConstructors(ICodeCompletionObjectResolution sourceResolution) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
// The result is collapsed to one object resolution, so overloaded constructors come back as a
// single group.
ConstructorAccessAlgorithm(sourceResolution, resolution);
return ResultObjectResolution(resolution);
}
// --- Indexer Code comletion & resolution ---
public ICodeCompletionObjectResolution ListIndexers(ICodeCompletionObjectResolution sourceResolution) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
IndexerAccessLookup(sourceResolution, resolution);
return ResultObjectResolution(resolution);
}
/// <summary>
/// Array access is tried first. Only when the source is not an array-typed value is the indexer
/// path taken.
/// </summary>
public ICodeCompletionObjectResolution ElementAccess(ICodeCompletionObjectResolution sourceResolution, ICodeCompletionObjectResolution[] arguments) {
if (sourceResolution == null) {
throw new ArgumentNullException("sourceResolution");
}
if (arguments == null) {
throw new ArgumentNullException("arguments");
}
int arrayDims;
ICodeCompletionObject elementResolutionObject;
TextLocation elementResolutionLoc;
TypeSubstitutionMap elementResolutionMap;
// For example, with a field declared `string[] a`, the expression `a[i]` yields the literal
// `string`. It is wrapped as a value node placed at the field's parent, so it resolves in the
// scope where the field was declared.
ITypeLiteral elementTypeLiteral = ArrayAccessLookup(sourceResolution, out arrayDims, out elementResolutionObject, out elementResolutionLoc, out elementResolutionMap);
if (elementTypeLiteral != null) {
DefaultCodeCompletionObjectResolution elementResolution = new DefaultCodeCompletionObjectResolution();
elementResolution.Add(new ValueCodeNode(elementResolutionObject, elementTypeLiteral), elementResolutionMap);
return elementResolution;
}
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
IndexerAccessLookup(sourceResolution, resolution);
ICodeCompletionObjectResolution res = ResultObjectResolution(resolution);
// An empty or ambiguous indexer set gives no element type.
if (res.Count == 0 || !res.IsClassificationConsistent) {
return DefaultResolutions.EmptyObjectResolution;
}
// The representant indexer's declared type becomes the element value, placed under the indexer's
// parent with the indexer's substitution map.
ObjectResolutionItem rep = res.Representant;
DefaultCodeCompletionObjectResolution retval = new DefaultCodeCompletionObjectResolution();
retval.Add(new ValueCodeNode(rep.Object.Parent, rep.Object.Type), rep.SubstitutionMap);
return retval;
}
// --- Resolution of names ---
public ICodeCompletionObjectResolution ResolveName(GeneralName name) {
if (name == null) {
throw new ArgumentNullException("name");
}
ICodeCompletionObjectResolution res;
// A non-empty Alias means the `alias::` form was written, so aliases are handled by the qualified
// path rather than by simple-name lookup.
if (name.Alias.Length > 0) {
res = QualifiedAliasResolution(name.Alias, name.Name);
} else {
// Value mode: locals, parameters, members and types are all candidates. A single alias result is
// then replaced by its target before the tail is walked.
res = SimpleNameResolution(name.Name, false, context.UsingDirectiveMode, resolutionMap);
res = TranslateAliases(res);
}
return ResolveNameTail(res, name, false);
}
public ICodeCompletionObjectResolution ResolveNamespaceOrTypeName(GeneralName name) {
if (name == null) {
throw new ArgumentNullException("name");
}
ICodeCompletionObjectResolution res;
if (name.Alias.Length > 0) {
res = QualifiedAliasResolution(name.Alias, name.Name);
} else {
// Namespace-or-type mode: block variables and method type parameters are skipped, and members are
// restricted to nested types.
res = SimpleNameResolution(name.Name, true, context.UsingDirectiveMode, resolutionMap);
res = TranslateAliases(res);
}
return ResolveNameTail(res, name, true);
}
/// <summary>
/// Resolves a name relative to an explicit enclosing path instead of the context object. It is used
/// for using-namespace and using-alias targets, which must be resolved from their own declaration
/// scope, and it always passes instanceContext false.
/// </summary>
private ICodeCompletionObjectResolution ResolveNamespaceOrTypeName(NamespaceOrTypePath enclosingPath, GeneralName name) {
ICodeCompletionObjectResolution res;
if (name.Alias.Length > 0) {
res = QualifiedAliasResolution(enclosingPath, name.Alias, name.Name);
} else {
res = SimpleNameResolution(enclosingPath, name.Name, true, false, context.UsingDirectiveMode, resolutionMap);
res = TranslateAliases(res);
}
return ResolveNameTail(res, name, true);
}
/// <summary>
/// The caller has already resolved the head of the name. Each Tail segment is then resolved as
/// member access on the previous result: for `A.B.C`, B is looked up in A and C in B.
/// </summary>
private ICodeCompletionObjectResolution ResolveNameTail(ICodeCompletionObjectResolution resolution, QualName name, bool namespaceOrTypeNameResolution) {
if (resolution.Count == 0 || !resolution.IsClassificationConsistent) {
return DefaultResolutions.EmptyObjectResolution;
}
while ((name = name.Tail) != null) {
resolution = MemberAccessResolution(resolution, name.Name, namespaceOrTypeNameResolution);
// Any ambiguous or empty intermediate result ends the walk with the empty resolution, so partial
// matches are never returned.
if (resolution.Count == 0 || !resolution.IsClassificationConsistent) {
return DefaultResolutions.EmptyObjectResolution;
}
}
return resolution;
}
// --- Simple name stuff ---
private ICodeCompletionObjectResolution SimpleNameResolution(SimpleName name, bool namespaceOrTypeNameResolution, bool ignoreAliasesAndUsingNamespaces, TypeSubstitutionMap scopeMap) {
return SimpleNameResolution(name.Identifier, name.TypeArguments, namespaceOrTypeNameResolution, ignoreAliasesAndUsingNamespaces, scopeMap);
}
private ICodeCompletionObjectResolution SimpleNameResolution(string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNameResolution, bool ignoreAliasesAndUsingNamespaces, TypeSubstitutionMap scopeMap) {
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
SimpleNameAlgorithm(resolution, identifier, typeArguments, namespaceOrTypeNameResolution, ignoreAliasesAndUsingNamespaces, scopeMap);
return ResultObjectResolution(resolution);
}
private ICodeCompletionObjectResolution SimpleNameResolution(NamespaceOrTypePath enclosingPath, SimpleName name, bool namespaceOrTypeNameResolution, bool instanceContext, bool ignoreAliasesAndUsingNamespaces, TypeSubstitutionMap scopeMap) {
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
SimpleNameAlgorithm(enclosingPath, resolution, name.Identifier, name.TypeArguments, namespaceOrTypeNameResolution, instanceContext, ignoreAliasesAndUsingNamespaces, scopeMap);
return ResultObjectResolution(resolution);
}
private void SimpleNameAlgorithm(DefaultCodeCompletionResolution resolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNameResolution, bool ignoreAliasesAndUsingNamespaces, TypeSubstitutionMap scopeMap) {
// The walk starts at the context object and moves outward. enclosingObject is reassigned as blocks
// and members are left behind.
ICodeCompletionObject enclosingObject = context.Object;
bool instanceContext;
// Block case... only a optimization.
if (!namespaceOrTypeNameResolution && (typeArguments == null || typeArguments.Count == 0)) {
if (enclosingObject.Classification == CodeCompletionClassification.Block) {
// Ok... check for local and global variables...
ResolutionVariablesResult varResult = new ResolutionVariablesResult(resolution, context.Location, scopeMap, valueMap);
ICodeCompletionContainer container;
// Each nested block's container is asked for variables, innermost first. The loop stops at the
// first non-block ancestor, such as the method.
do {
container = enclosingObject.Container;
container.ListVariables(identifier, varResult);
enclosingObject = enclosingObject.Parent;
} while (enclosingObject.Classification == CodeCompletionClassification.Block);
container = enclosingObject.Container;
// The first non-block ancestor's container is also listed for variables.
container.ListVariables(identifier, varResult);
if (identifier != null) {
// One name entry collected for a concrete identifier means the nearest declaration was found, so
// outer scopes are not searched.
if (resolution.Count == 1) {
return;
}
}
// The first enclosing scope has now been left, so aliases and using namespaces must be honoured
// from here on.
ignoreAliasesAndUsingNamespaces = false;
}
} else while (enclosingObject.Classification == CodeCompletionClassification.Block) {
// Get outside of all the blocks..
enclosingObject = enclosingObject.Parent;
ignoreAliasesAndUsingNamespaces = false;
}
// Instance context detection for method parameters and members:
switch (enclosingObject.Classification) {
case CodeCompletionClassification.Field:
case CodeCompletionClassification.Property:
case CodeCompletionClassification.Event:
// The member's InstanceMember flag decides whether instance members of the enclosing type are
// reachable from this position.
instanceContext = (enclosingObject.Additionals & CodeCompletionAdditionals.InstanceMember) != 0;
break;
case CodeCompletionClassification.Indexer:
case CodeCompletionClassification.Constructor:
case CodeCompletionClassification.Destructor:
// These members always run with an instance, so instance members are always in scope.
instanceContext = true;
break;
case CodeCompletionClassification.Method:
// A method's own type parameters shadow outer names. They are checked before the enclosing type,
// and only for a name without type arguments.
if (typeArguments == null || typeArguments.Count == 0) {
ICodeCompletionContainer container;
// Check for the type parameters first...
container = enclosingObject.Container;
// A fresh cookie object is passed here. The type-declaration loop below creates its own cookie,
// shared with its member lookup.
ResolutionTypeParametersResult typeParamResult = new ResolutionTypeParametersResult(resolution, new Object(), scopeMap);
// There may be multiple type parameters with the same name... but that does not matter, since we just
// want to resolve the name here, not get the target...
container.ListTypeParameters(identifier, typeParamResult);
// A match on a method type parameter ends the lookup immediately.
if (identifier != null && resolution.Count == 1) {
return;
}
}
instanceContext = (enclosingObject.Additionals & CodeCompletionAdditionals.InstanceMember) != 0;
break;
default:
instanceContext = false;
break;
}
// Members such as fields and methods are not namespace or type declarations, so the walk steps up
// to their parent. The scope map steps up with it to stay aligned with the object.
if (!Utility.IsNamespaceOrTypeDeclaration(enclosingObject.Classification)) {
// Ah, this is just the last level nototification,
// (or one of the previus levels) try to go out of the type declaration,
// this is neccessary because we have a type declaration body and not
// the declaration object as the enclosing object.
enclosingObject = enclosingObject.Parent;
ignoreAliasesAndUsingNamespaces = false;
if (scopeMap != null) {
// Ok, this is neccessary to get correct namespace or type path
// the first map is of the body, not the declaration...
scopeMap = scopeMap.ScopeParentMap;
}
}
// The rest of the lookup is path-based. Both the type and namespace phases move outward through
// NamespaceOrTypePath.Parent.
NamespaceOrTypePath enclosingPath = GetNamespaceOrTypePath(enclosingObject, scopeMap);
SimpleNameAlgorithm(enclosingPath, resolution, identifier, typeArguments, namespaceOrTypeNameResolution, instanceContext, ignoreAliasesAndUsingNamespaces, scopeMap);
}
private void SimpleNameAlgorithm(NamespaceOrTypePath enclosingPath, DefaultCodeCompletionResolution resolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNameResolution, bool instanceContext, bool ignoreAliasesAndUsingNamespaces, TypeSubstitutionMap scopeMap) {
// First, try declaration namespace or type member access:
while (Utility.IsTypeDeclaration(enclosingPath.PrimaryObject.Classification)) {
// Ok, enclosingObject describes a type declaration object.
// Try the type parameters, same as above, and then...
IEnumerator<ObjectResolutionItem> primaryEnum = enclosingPath.Objects.GetEnumerator();
Object lookInCookie = new Object();
if (typeArguments == null || typeArguments.Count == 0) {
// Check for the type parameters first...
ResolutionTypeParametersResult typeParamResult = new ResolutionTypeParametersResult(resolution, lookInCookie, scopeMap);
// There may be multiple type parameters with the same name... but that does not
// matter, since we just want to resolve the name here, not get the target...
while (primaryEnum.MoveNext()) {
ICodeCompletionObject curObject = primaryEnum.Current.Object;
ICodeCompletionContainer container = curObject.Container;
container.ListTypeParameters(identifier, typeParamResult);
}
// The same enumerator is handed to MemberLookupType below. It is rewound only when the
// type-parameter loop consumed it; otherwise it has not been started.
primaryEnum.Reset();
}
// In namespace-or-type mode, both the instance and the static flags passed here are false. For
// example, resolving `Inner` as a type name inside a class can then only match the nested type
// Inner, not a field called Inner.
ResolutionMemberLookupResult memberResult = new ResolutionMemberLookupResult(resolution, namespaceOrTypeNameResolution ? false : instanceContext, !namespaceOrTypeNameResolution, typeArguments, valueMap, context, lookInCookie, scopeMap, accessibilityStrategy.GetResolver(enclosingPath, context.Object.Location.CompilationUnitSegment, context.Location));
// Detect mode follows the class base chain for classes and the interface branch for other
// declarations. The fresh list guards against visiting the same type twice within this lookup.
MemberLookupType(primaryEnum, identifier, true, false, MemberLookupTypeMode.Detect, memberResult, new List<ObjectResolutionItem>());
if (identifier != null) {
if (resolution.Count == 1) {
return;
}
}
// Moving to the containing declaration also moves to its scope parent map, so outer type
// parameters are substituted correctly.
enclosingPath = enclosingPath.Parent;
ignoreAliasesAndUsingNamespaces = false;
if (scopeMap != null) {
scopeMap = scopeMap.ScopeParentMap;
}
// Go up in the code comletion objects tree...
}
// Second try: namespace or using namespace declarations:
while (Utility.IsNamespace(enclosingPath.PrimaryObject.Classification)) {
ResolutionNamespacesOrTypesResult nsResult = new ResolutionNamespacesOrTypesResult(resolution, typeArguments, null, valueMap, context, accessibilityStrategy.GetResolver(enclosingPath, context.Object.Location.CompilationUnitSegment, context.Location));
// Namespace members include both sub-namespaces and types. The accessibility resolver is built for
// the current enclosing path.
NamespaceMemberAccess(enclosingPath.Objects, identifier, true, nsResult);
if (identifier != null) {
if (resolution.Count == 1) {
return;
}
}
// The flag can only be true at the first level visited, and only if the context's
// UsingDirectiveMode was set. Every step outward clears it.
if (!ignoreAliasesAndUsingNamespaces) {
// These two steps are only allowed on non-top-level objects.
// Switch to container mode, no long object mode!
ICodeCompletionContainer container = enclosingPath.PrimaryObject.Container;
ResolutionAliasesResult aliasResult = new ResolutionAliasesResult(resolution);
// Aliases are listed from the namespace's container, not from its Objects.
container.ListAliases(identifier, aliasResult);
if (identifier != null) {
if (resolution.Count == 1) {
return;
}
}
ResolutionUsingNamespacesResult unsResult = new ResolutionUsingNamespacesResult();
container = enclosingPath.PrimaryObject.Container;
container.ListUsingNamespaces(unsResult);
if (!unsResult.IsEmpty) {
// Collect for all objects...
Resolver memResolver = new Resolver(new ResolutionContext(enclosingPath.PrimaryObject, enclosingPath.PrimaryObject.Location.Region.Start, true));
foreach (ICodeCompletionObject usedNs in unsResult.ToEnumerable()) {
GeneralName usedNsName = usedNs.NamespaceOrTypeName;
ICodeCompletionObjectResolution usedNsRes = memResolver.ResolveNamespaceOrTypeName(enclosingPath, usedNsName);
// Only targets that resolve consistently to a namespace contribute. A using directive naming a
// type, or failing to resolve, is ignored.
if (usedNsRes.Count > 0 && usedNsRes.IsClassificationConsistent && Utility.IsNamespace(usedNsRes.Representant.Object.Classification)) {
// Yeah, processed as additionals :)
NamespaceMemberAccess(usedNsRes, identifier, false, nsResult);
}
}
}
// A hit at this level always ends the search, and the checks below run only when type arguments
// were given.
if (identifier != null && resolution.Count == 1) {
if (typeArguments != null) {
// Return as soon as a found an object :)
ICodeCompletionNameResolution nameRes = resolution.Representant;
if (!nameRes.IsClassificationConsistent) {
// Break this :)
resolution.Clear();
return;
}
ICodeCompletionObjectResolution objRes = nameRes.Representant;
ICodeCompletionObject obj = null;
TypeSubstitutionMap map = null;
// Every collected object must be a type declaration, and all must equal the first under
// Utility.TypeEquals with their maps. Otherwise the result is cleared and nothing is returned.
foreach (ObjectResolutionItem item in objRes) {
if (obj == null) {
obj = item.Object;
if (!Utility.IsTypeDeclaration(obj.Classification)) {
// clean it, wrong lookup
resolution.Clear();
break;
}
map = item.SubstitutionMap;
} else if (!Utility.TypeEquals(obj, map, item.Object, item.SubstitutionMap)) {
// Conflicting type declarations from different using namespaces: drop the result.
resolution.Clear();
break;
}
}
}
return;
}
}
// A primary object classified None ends the walk here, before moving to its parent.
if (enclosingPath.PrimaryObject.Classification == CodeCompletionClassification.None) {
return;
}
enclosingPath = enclosingPath.Parent;
ignoreAliasesAndUsingNamespaces = false;
}
}
// --- Qualified namespace alias (::) stuff ---
private ICodeCompletionObjectResolution QualifiedAliasResolution(string externAlias, SimpleName name) {
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
// Resolves the alias target first, then looks up the identifier in it as a namespace member.
QualifiedAliasAlgorithm(resolution, externAlias, name.Identifier, name.TypeArguments);
return ResultObjectResolution(resolution);
}
private ICodeCompletionObjectResolution QualifiedAliasResolution(NamespaceOrTypePath enclosingPath, string externAlias, SimpleName name) {
DefaultCodeCompletionResolution resolution = new DefaultCodeCompletionResolution();
QualifiedAliasAlgorithm(enclosingPath, resolution, externAlias, name.Identifier, name.TypeArguments);
return ResultObjectResolution(resolution);
}
private void QualifiedAliasAlgorithm(DefaultCodeCompletionResolution resolution, string externAlias, string identifier, SimpleName.TypeArgumentCollection typeArguments) {
// Ok, same as above...
TypeSubstitutionMap scopeMap;
// Starts from the nearest enclosing namespace or type declaration of the context object, with the
// scope map returned for it.
ICodeCompletionObject curObject = Utility.GetNamespaceOrTypeDeclaration(context.Object, resolutionMap, out scopeMap);
NamespaceOrTypePath curPath = GetNamespaceOrTypePath(curObject, scopeMap);
QualifiedAliasAlgorithm(curPath, resolution, externAlias, identifier, typeArguments);
}
private void QualifiedAliasAlgorithm(NamespaceOrTypePath enclosingPath, DefaultCodeCompletionResolution resolution, string externAlias, string identifier, SimpleName.TypeArgumentCollection typeArguments) {
IEnumerable<ObjectResolutionItem> res = QualifiedAliasAlgorithm(enclosingPath, externAlias);
// Resolve the name of the namespace/type (the same as MemberNamespaceResult class does it)
NamespaceMemberAccess(res, resolution, identifier, typeArguments, true);
}
private IEnumerable<ObjectResolutionItem> QualifiedAliasAlgorithm(NamespaceOrTypePath enclosingPath, string externAlias) {
// For example, with `global::System.String`, this returns the objects of the outermost path.
// System is then looked up there as a namespace member, and String by ResolveNameTail.
if (externAlias == "global") {
// Special global qualifier: ignore using aliases and use only extern aliases.
// Go outside path and search for the outermost aliass...
NamespaceOrTypePath enclPath;
// Each step reads Parent from the already advanced enclosingPath, so the loop climbs one level per
// iteration until Parent is null.
for (enclPath = enclosingPath.Parent; enclPath != null; enclPath = enclosingPath.Parent) {
enclosingPath = enclPath;
}
return enclosingPath.Objects;
}
// Type-declaration levels cannot hold aliases, so they are skipped to reach the innermost
// namespace.
while (!Utility.IsNamespace(enclosingPath.PrimaryObject.Classification)) {
// Ok, just in case we are in global object... :)
enclosingPath = enclosingPath.Parent;
}
DefaultCodeCompletionResolution aliasRes = new DefaultCodeCompletionResolution();
ResolutionAliasesResult aliasResult = new ResolutionAliasesResult(aliasRes);
// Alias scopes are searched innermost namespace outward. The first level that has any alias with
// this name decides the outcome, even when that outcome is empty.
for (; Utility.IsNamespace(enclosingPath.PrimaryObject.Classification); enclosingPath = enclosingPath.Parent) {
ICodeCompletionContainer container = enclosingPath.PrimaryObject.Container;
container.ListAliases(externAlias, aliasResult);
if (aliasRes.Count > 0) {
// We've already found some alias...
ICodeCompletionNameResolution nameRes = aliasRes.Representant;
// Several aliases with the same name and different kinds are treated as ambiguous, and nothing is
// resolved.
if (!nameRes.IsClassificationConsistent) {
// The alias is ambiguous
return ObjectResolutionItem.EmptyArray;
}
ICodeCompletionObjectResolution objRes = nameRes.Representant;
// Exactly one alias object is required. Two aliases of the same kind also yield nothing.
if (objRes.Count != 1) {
return ObjectResolutionItem.EmptyArray;
}
// Ok, what was it?
ICodeCompletionObject alias = objRes.Representant.Object;
switch (alias.Classification) {
case CodeCompletionClassification.UsingAlias:
// The using alias's target is resolved at the alias's own location, relative to the namespace
// where the alias was found.
Resolver res = new Resolver(new ResolutionContext(enclosingPath.PrimaryObject, alias.Location.Region.Start, true));
objRes = res.ResolveNamespaceOrTypeName(enclosingPath, alias.NamespaceOrTypeName);
break;
case CodeCompletionClassification.ExternAlias:
objRes = GetExternAliasCompilationUnit(alias.Name);
break;
default:
throw new InvalidOperationException();
}
// The `::` form must land on a namespace. An alias naming a type, or an inconsistent resolution,
// resolves to nothing.
if (objRes.Count > 0 && objRes.IsClassificationConsistent && Utility.IsNamespace(objRes.Representant.Object.Classification)) {
return objRes;
}
return DefaultResolutions.EmptyObjectResolution;
}
// Reaching the None-classified object without finding an alias ends the search with nothing.
if (enclosingPath.PrimaryObject.Classification == CodeCompletionClassification.None) {
return ObjectResolutionItem.EmptyArray;
}
}
return ObjectResolutionItem.EmptyArray;
}
// --- Member access stuff ---
private void MemberLookup(ICodeCompletionObjectResolution typeResolution, DefaultCodeCompletionResolution resolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool includeInstanceMembers, bool includeStaticMembers, bool includeNestedTypes) {
if (!typeResolution.IsClassificationConsistent || typeResolution.Count == 0) {
return;
}
// This collector has no cookie, scope map or accessibility resolver. Those are supplied later
// through CollectAnotherTypeDeclaration for each type visited.
ResolutionMemberLookupResult result = new ResolutionMemberLookupResult(resolution, includeInstanceMembers, includeStaticMembers, typeArguments, valueMap, context);
MemberLookup(typeResolution, identifier, includeNestedTypes, result);
}
private void MemberLookup(ICodeCompletionObjectResolution typeResolution, string identifier, bool includeNestedTypes, ResolutionAbstractMemberLookupResult result) {
if (!typeResolution.IsClassificationConsistent || typeResolution.Count == 0) {
return;
}
// Get the representant, which should be a type declaration...
ObjectResolutionItem res = typeResolution.Representant;
CodeCompletionClassification cls = res.Object.Classification;
if (Utility.IsTypeDeclaration(cls)) {
// Registers the starting type's map and accessibility rules with the collector before its members
// are listed.
result.CollectAnotherTypeDeclaration(res.SubstitutionMap, accessibilityStrategy.GetResolver(GetNamespaceOrTypePath(res), context.Object.Location.CompilationUnitSegment, context.Location));
// Nothing else to search, get base types.
MemberLookupType(typeResolution.GetEnumerator(), identifier, includeNestedTypes, false, MemberLookupTypeMode.Detect, result, new List<ObjectResolutionItem>());
} else {
// Ok, this is a type parameter, so go through all it's constraints and look-up
// as it they were bases...
List<ObjectResolutionItem> processed = new List<ObjectResolutionItem>();
// Constraint types are resolved where the type parameter is declared and with its substitution
// map, because they are written in that scope.
Resolver typeResolver = new Resolver(new ResolutionContext(res.Object.Parent, res.Object.Location.Region.Start), res.SubstitutionMap);
ICodeCompletionConstraints constraints = res.Object.Constraints;
MemberLookupTypeMode mode;
switch (constraints.TypeConstraint) {
// With a class or struct constraint, the listed constraint types are searched in InterfaceMode
// from the first one onward.
case TypeConstraint.Reference:
mode = MemberLookupTypeMode.InterfaceMode;
break;
case TypeConstraint.Value:
mode = MemberLookupTypeMode.InterfaceMode;
break;
// Without a class or struct constraint, the first constraint type decides its own mode. A class
// constraint then gets the full class base chain.
case TypeConstraint.None:
mode = MemberLookupTypeMode.Detect;
break;
default:
throw new InvalidOperationException();
}
// Constraint types are searched in order. The shared processed list stops a type that is reachable
// through several constraints from being listed twice.
foreach (ITypeLiteral constraint in constraints.ConstraintTypes) {
// look-up the constraint once and forever :)
MemberLookup(constraint, typeResolver, identifier, includeNestedTypes, mode, result, processed);
// We have collected a class, so interface mode from now on :)
mode = MemberLookupTypeMode.InterfaceMode;
}
// An unconstrained parameter, or one whose constraints all failed to resolve, still offers
// System.Object's members. A null enumerator makes MemberLookupType go straight to System.Object.
if (processed.Count == 0) {
// Oookay, just the System.Object members left... :)
// This can be enforced.
MemberLookupType(null, identifier, includeNestedTypes, false, MemberLookupTypeMode.ClassMode, result, processed);
}
}
}
/// <summary>
/// ClassMode follows the single base class chain. InterfaceMode recurses into the declaration's
/// base type and every base interface. Detect picks ClassMode for classes and InterfaceMode for any
/// other declaration.
/// </summary>
private enum MemberLookupTypeMode {
ClassMode, InterfaceMode, Detect
}
private void MemberLookup(ITypeLiteral typeLiteral, Resolver typeResolver, string identifier, bool includeNestedTypes, MemberLookupTypeMode mode, ResolutionAbstractMemberLookupResult result, List<ObjectResolutionItem> lookedUp) {
// Translation is off, so this step does not substitute type-parameter names in the literal through
// typeResolver's map.
ICodeCompletionObjectResolution interfaceResolution = typeResolver.ResolveTypeLiteral(typeLiteral, false);
if (interfaceResolution.IsClassificationConsistent && interfaceResolution.Count > 0) {
// Each constraint or base interface registers its own map and accessibility rules before its
// members are listed.
result.CollectAnotherTypeDeclaration(interfaceResolution.Representant.SubstitutionMap, accessibilityStrategy.GetResolver(GetNamespaceOrTypePath(interfaceResolution.Representant), context.Object.Location.CompilationUnitSegment, context.Location));
MemberLookupType(interfaceResolution.GetEnumerator(), identifier, includeNestedTypes, false, mode, result, lookedUp);
}
}
/// <summary>
/// Walks a type and then its bases one level per loop iteration. At each level it lists nested
/// types and non-type members from every declaration of that type, then moves to the base type,
/// finishing with System.Object. lookedUp is shared across recursive calls to avoid revisiting
/// types.
/// </summary>
private void MemberLookupType(IEnumerator<ObjectResolutionItem> typeDeclarationEnum, string identifier, bool includeNestedTypes, bool inheritedOnly, MemberLookupTypeMode mode, ResolutionAbstractMemberLookupResult result, List<ObjectResolutionItem> lookedUp) {
bool returnSystemObject = false;
bool firstTime = true;
while (true) {
ObjectResolutionItem baseType = null;
bool alreadyLookedUp = false;
if (typeDeclarationEnum != null) {
while (typeDeclarationEnum.MoveNext()) {
ObjectResolutionItem item = typeDeclarationEnum.Current;
// Only the first item of the starting type is checked against lookedUp. Base classes reached later
// are added to lookedUp when they are chosen.
if (firstTime) {
if (SearchInLookedUp(lookedUp, item)) {
// Nothing to do here, we already scanned this/these.
alreadyLookedUp = true;
break;
}
lookedUp.Add(item);
firstTime = false;
}
if (Utility.IsBaseTyped(item.Object.Classification)) {
// Take only the first one on each level:
ICodeCompletionBaseTypes baseTypes = item.Object.BaseTypes;
// Among several declarations of one type, the first that declares any base class or interface
// supplies the bases for the next level.
if (baseType == null) {
if (baseTypes.BaseType != null || baseTypes.Interfaces.Count > 0) {
baseType = item;
}
}
}
// inheritedOnly skips the members of the starting type. It is how `base.` access lists only
// inherited members, and it is cleared after the first level.
if (!inheritedOnly) {
// Ok, resolve the containers and append them to the list...
ICodeCompletionContainer container = item.Object.Container;
if (includeNestedTypes) {
container.ListTypes(identifier, result);
}
container.ListNontypeMembers(identifier, result);
}
}
}
if (!alreadyLookedUp && !inheritedOnly && identifier != null) {
// Hiding rule: once a concrete identifier has matched a non-method, non-indexer member at some
// level, bases are not searched. For example, with a field X in class B and a method X in its base
// A, looking up X on B returns only the field.
ICodeCompletionNameResolution nameRes = result.Resolution[identifier];
if (nameRes.Count > 0) {
// Mixed classifications under one name stop the walk with the ambiguous result left in place.
if (!nameRes.IsClassificationConsistent) {
// Ooooops, no more code completion here...
return;
}
ICodeCompletionObjectResolution objRes = nameRes.Representant;
if (objRes.Count > 0) {
switch (objRes.Representant.Object.Classification) {
// Methods and indexers can be overloaded across levels, so the walk continues upward to collect
// more overloads.
case CodeCompletionClassification.Method:
case CodeCompletionClassification.Indexer:
// Continue processing those guys, possibly collecting another overloaded versions :)
break;
default:
// Satisfied, return... no more processing here:
return;
}
}
}
}
// Ok, now we are all processed, get us out!
inheritedOnly = false;
// System.Object has been listed, which is the last level.
if (returnSystemObject) {
// We are in System.Object enforced mode!! Get out from here!!
return;
}
bool useSystemObject = true;
if (baseType != null) {
// Ok, get it's base class and continue/start from there :)
ICodeCompletionObject obj = baseType.Object.Parent;
// A missing parent means a partial type.
if (obj != null) {
TypeSubstitutionMap my = baseType.SubstitutionMap;
TypeSubstitutionMap scopeMap = my.ScopeParentMap;
// The base-type literal is written in the declaring type's parent scope. It is resolved there,
// using the scope parent map for substitution and the declaring item's own map as valueMap.
Resolver typeResolver = new Resolver(new ResolutionContext(obj, baseType.Object.Location.Region.Start), scopeMap != null ? scopeMap : TypeSubstitutionMap.EmptyMap, my);
ITypeLiteral type = baseType.Object.BaseTypes.BaseType;
// The ternary applies Detect by classification: a class takes this branch and any other
// declaration takes the interface branch. An explicit mode overrides the classification.
if (mode == MemberLookupTypeMode.Detect ? baseType.Object.Classification == CodeCompletionClassification.Class : mode == MemberLookupTypeMode.ClassMode) {
// Get the real base class.
if (type != null) {
ICodeCompletionObjectResolution baseRes = null;
switch (type.Category) {
case TypeLiteralCategory.Builtin:
// Yeah... Integer has no base type... but Object does :)
// Let the resolver handle this...
baseRes = origins.BuiltinTypeResolution(typeResolver, type.Keyword);
break;
case TypeLiteralCategory.Name:
// Named base classes are resolved in namespace-or-type mode from the declaring scope.
baseRes = typeResolver.ResolveNamespaceOrTypeName(type.Name);
break;
case TypeLiteralCategory.Error:
break;
default:
throw new InvalidOperationException();
}
// An inconsistent or empty resolution means an error in the source...
if (baseRes != null && baseRes.IsClassificationConsistent && baseRes.Count > 0) {
ObjectResolutionItem resItem = baseRes.Representant;
ICodeCompletionObject resObj = resItem.Object;
// Wrong source or extern alias, or a cyclic dependency, are skipped.
if (Utility.IsClassOrStructTypeDeclaration(resObj.Classification) && (resObj.Additionals & CodeCompletionAdditionals.Sealed) == 0 && !SearchInLookedUp(lookedUp, resItem)) {
lookedUp.Add(resItem);
baseType = resItem;
// The next iteration enumerates all declarations of the base class.
typeDeclarationEnum = baseRes.GetEnumerator();
useSystemObject = false;
}
}
}
} else {
// We are collecting interface members now
// Get the base type also :)
if (type != null) {
// In interface mode, the declared base type and every base interface are searched by recursion
// with the shared lookedUp list. After that, this level still falls through to System.Object.
MemberLookup(type, typeResolver, identifier, includeNestedTypes, MemberLookupTypeMode.Detect, result, lookedUp);
}
foreach (ITypeLiteral baseInterface in baseType.Object.BaseTypes.Interfaces) {
MemberLookup(baseInterface, typeResolver, identifier, includeNestedTypes, MemberLookupTypeMode.InterfaceMode, result, lookedUp);
}
}
}
}
if (useSystemObject) {
returnSystemObject = true;
// System.Object special case:
ICodeCompletionObjectResolution systemObjectResolution = SystemObjectResolution;
// When the origins object offers no System.Object, the walk ends without it.
if (systemObjectResolution.Count == 0) {
return;
}
// If System.Object was already visited in this lookup, it is not listed again.
if (SearchInLookedUp(lookedUp, systemObjectResolution.Representant)) {
return;
}
baseType = systemObjectResolution.Representant;
typeDeclarationEnum = systemObjectResolution.GetEnumerator();
}
// Ok, continue then :)
{
// Inherited levels derive their accessibility rules from the current resolver, so visibility is
// judged relative to the inheriting type. A fresh resolver is built only when the collector has
// none yet.
IAccessibilityResolver cResolver = result.AccessibilityResolver;
cResolver = (cResolver != null) ? cResolver.GetInheritedResolver(GetNamespaceOrTypePath(baseType)) : accessibilityStrategy.GetResolver(GetNamespaceOrTypePath(baseType), context.Object.Location.CompilationUnitSegment, context.Location);
result.CollectAnotherTypeDeclaration(baseType.SubstitutionMap, cResolver);
}
}
}
// Not very speedy algorithm...
private static bool SearchInLookedUp(List<ObjectResolutionItem> lookedUp, ObjectResolutionItem item) {
// Search in the list...
for (int i = 0, count = lookedUp.Count; i < count; ++i) {
ObjectResolutionItem clItem = lookedUp[i];
if (Utility.TypeEquals(clItem.Object, clItem.SubstitutionMap, item.Object, item.SubstitutionMap)) {
// Ok, searched :)
return true;
}
}
return false;
}
private ICodeCompletionObjectResolution MemberAccessResolution(ICodeCompletionObjectResolution sourceResolution, SimpleName name, bool namespaceOrTypeNameResolution) {
return MemberAccessResolution(sourceResolution, name.Identifier, name.TypeArguments, namespaceOrTypeNameResolution);
}
private ICodeCompletionObjectResolution MemberAccessResolution(ICodeCompletionObjectResolution sourceResolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNameResolution) {
DefaultCodeCompletionResolution res = new DefaultCodeCompletionResolution();
// Collapses the multi-name result to one object resolution, which is what ResolveNameTail needs to
// continue the walk.
MemberAccessAlgorithm(sourceResolution, res, identifier, typeArguments, namespaceOrTypeNameResolution);
return ResultObjectResolution(res);
}
private void MemberAccessAlgorithm(ICodeCompletionObjectResolution sourceResolution, DefaultCodeCompletionResolution resolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool namespaceOrTypeNameResolution) {
// Empty or ambiguous sources produce no members.
if (!sourceResolution.IsClassificationConsistent || sourceResolution.Count == 0) {
return;
}
ObjectResolutionItem item = sourceResolution.Representant;
CodeCompletionClassification cls = item.Object.Classification;
// `Ns.Name` lists both sub-namespaces and types of every declaration of the namespace.
if (Utility.IsNamespace(cls)) {
// We need to use namespace member access for namespaces.
NamespaceMemberAccess(sourceResolution, resolution, identifier, typeArguments, true);
return;
}
switch (cls) {
case CodeCompletionClassification.Field:
case CodeCompletionClassification.EnumMember:
case CodeCompletionClassification.Property:
case CodeCompletionClassification.Parameter:
case CodeCompletionClassification.LocalVariable:
case CodeCompletionClassification.Value:
ICodeCompletionObject valObj = item.Object;
// The value's declared type is resolved where the value was declared and with its map. Only
// instance members are then collected, without nested types.
Resolver resolver = new Resolver(new ResolutionContext(valObj.Parent, valObj.Location.Region.Start), item.SubstitutionMap);
ICodeCompletionObjectResolution valObjResolution = resolver.ResolveTypeLiteral(valObj.Type);
// A value whose type cannot be resolved offers no members.
if (valObjResolution.Count == 0) {
return;
}
MemberLookup(valObjResolution, resolution, identifier, typeArguments, true, false, false);
break;
case CodeCompletionClassification.ThisValue:
case CodeCompletionClassification.BaseValue:
TypeSubstitutionMap map;
bool isInstanceContext;
// For `this` and `base`, the nearest enclosing namespace or type declaration and its map are found
// from the value's parent. The fourth output tells whether that position has an instance.
ICodeCompletionObject curObject = Utility.GetNamespaceOrTypeDeclaration(item.Object.Parent, item.SubstitutionMap, out map, out isInstanceContext);
// Static contexts, and positions directly inside a namespace, give no `this` or `base` members.
if (!isInstanceContext || Utility.IsNamespace(curObject.Classification)) {
return;
}
// Whatta... special resolution needed... static "access" to base class... really strange...
NamespaceOrTypePath curPath = GetNamespaceOrTypePath(curObject, map);
ResolutionMemberLookupResult memberResult = new ResolutionMemberLookupResult(resolution, true, false, typeArguments, valueMap, context, new Object(), map, accessibilityStrategy.GetResolver(curPath, context.Object.Location.CompilationUnitSegment, context.Location));
// ClassMode is forced, and `base` sets inheritedOnly, so the current type's own members are
// skipped while its base classes are still searched.
MemberLookupType(curPath.Objects.GetEnumerator(), identifier, false, cls == CodeCompletionClassification.BaseValue, MemberLookupTypeMode.ClassMode, memberResult, new List<ObjectResolutionItem>());
break;
default:
// Members, methods and similar classifications have no members to access.
if (!Utility.IsTypeDeclaration(cls)) {
// Lookup in non-type declarations doesn't make sense.
return;
}
// Start for the source object.
// Non-instance member might be enfoced inside namespaceOrTypeNameResolution
MemberLookup(sourceResolution, resolution, identifier, typeArguments, false, !namespaceOrTypeNameResolution, true);
break;
}
}
// --- Namespace member access stuff ---
private void NamespaceMemberAccess(IEnumerable<ObjectResolutionItem> namespaceObjects, DefaultCodeCompletionResolution resolution, string identifier, SimpleName.TypeArgumentCollection typeArguments, bool includeNamespaces) {
// Accessibility here is judged from the context object's compilation unit path with an empty map,
// not from the namespace being searched.
ResolutionNamespacesOrTypesResult result = new ResolutionNamespacesOrTypesResult(resolution, typeArguments, null, valueMap, context, accessibilityStrategy.GetResolver(GetNamespaceOrTypePath(Utility.GetCompilationUnit(context.Object), TypeSubstitutionMap.EmptyMap), context.Object.Location.CompilationUnitSegment, context.Location));
NamespaceMemberAccess(namespaceObjects, identifier, includeNamespaces, result);
}
private static void NamespaceMemberAccess(IEnumerable<ObjectResolutionItem> namespaceObjects, string identifier, bool includeNamespaces, ResolutionNamespacesOrTypesResult result) {
IEnumerator<ObjectResolutionItem> enm = namespaceObjects.GetEnumerator();
// Each declaration of the namespace contributes its own members, so a namespace spread over
// several declarations is searched in full.
while (enm.MoveNext()) {
ICodeCompletionObject obj = enm.Current.Object;
ICodeCompletionContainer cont = obj.Container;
if (includeNamespaces) {
cont.ListNamespaces(identifier, result);
}
cont.ListTypes(identifier, result);
}
}
// --- Array access stuff --- (only for primary-expressions)
// Trys to resolve the given source resolution as the primary-expression in the "primary-expression [index]" form.
// Returns the type literal of the array type.
private static ITypeLiteral ArrayAccessLookup(ICodeCompletionObjectResolution sourceResolution, out int arrayDims, out ICodeCompletionObject elementResolutionObject, out TextLocation elementResolutionLoc, out TypeSubstitutionMap elementResolutionMap) {
// Only the representant is examined. An ambiguous or empty source is treated as not an array.
if (sourceResolution.IsClassificationConsistent && sourceResolution.Count > 0) {
// resolve the source thing as a variable:
CodeCompletionClassification cls = sourceResolution.Representant.Object.Classification;
switch (cls) {
case CodeCompletionClassification.Field:
case CodeCompletionClassification.EnumMember:
case CodeCompletionClassification.Property:
case CodeCompletionClassification.Parameter:
case CodeCompletionClassification.LocalVariable:
case CodeCompletionClassification.Value:
// Resolve as type name:
ObjectResolutionItem item = sourceResolution.Representant;
ICodeCompletionObject obj = item.Object;
ITypeLiteral type = obj.Type;
// Only the value's own declared type is checked, so a value whose type is a named type, or a type
// parameter standing for an array, is not treated as an array here.
if (type.Category == TypeLiteralCategory.Array) {
arrayDims = type.ArrayDimensions;
// The element type is written where the array value was declared, so its parent, start location
// and map are returned for resolving it later.
elementResolutionObject = obj.Parent;
elementResolutionLoc = obj.Location.Region.Start;
elementResolutionMap = item.SubstitutionMap;
return type.Type;
}
break;
}
}
// All outputs are assigned on this path too, as out parameters require.
arrayDims = 0;
elementResolutionObject = null;
elementResolutionLoc = null;
elementResolutionMap = null;
return null;
}
// --- Indexer access stuff ---
private void IndexerAccessLookup(ICodeCompletionObjectResolution sourceResolution, DefaultCodeCompletionResolution resolution) {
if (!sourceResolution.IsClassificationConsistent || sourceResolution.Count == 0) {
return;
}
ObjectResolutionItem item = sourceResolution.Representant;
CodeCompletionClassification cls = item.Object.Classification;
switch (cls) {
case CodeCompletionClassification.Field:
case CodeCompletionClassification.EnumMember:
case CodeCompletionClassification.Property:
case CodeCompletionClassification.Parameter:
case CodeCompletionClassification.LocalVariable:
case CodeCompletionClassification.Value:
// Simple type:
ICodeCompletionObject valueObject = item.Object;
// The value's type is resolved in its declaring scope. It is then searched with String.Empty as
// the identifier and without nested types, and the indexer collector decides what is kept.
Resolver res = new Resolver(new ResolutionContext(valueObject.Parent, valueObject.Location.Region.Start), item.SubstitutionMap);
ICodeCompletionObjectResolution valueResolution = res.ResolveTypeLiteral(valueObject.Type);
// A value whose type does not resolve consistently gives no indexers.
if (!valueResolution.IsClassificationConsistent || valueResolution.Count == 0) {
return;
}
ResolutionIndexerLookupResult memberResult = new ResolutionIndexerLookupResult(resolution);
MemberLookup(valueResolution, String.Empty, false, memberResult);
break;
case CodeCompletionClassification.ThisValue:
case CodeCompletionClassification.BaseValue:
// Member access on an instance context:
TypeSubstitutionMap map;
bool isInstanceContext;
ICodeCompletionObject curObject = Utility.GetNamespaceOrTypeDeclaration(item.Object.Parent, item.SubstitutionMap, out map, out isInstanceContext);
if (!isInstanceContext || Utility.IsNamespace(curObject.Classification)) {
return;
}
// Whatta... special resolution needed... static "access" to base class... really strange...
NamespaceOrTypePath curPath = GetNamespaceOrTypePath(curObject, map);
// Indexers on `this` or `base` use the enclosing type's map and accessibility rules, with a fresh
// cookie object.
ResolutionIndexerLookupResult instanceResult = new ResolutionIndexerLookupResult(resolution, new Object(), map, accessibilityStrategy.GetResolver(curPath, context.Object.Location.CompilationUnitSegment, context.Location));
// As in member access, `base` skips the current type's own indexers and lists only inherited ones.
MemberLookupType(curPath.Objects.GetEnumerator(), String.Empty, false, cls == CodeCompletionClassification.BaseValue, MemberLookupTypeMode.ClassMode, instanceResult, new List<ObjectResolutionItem>());
break;
}
}
// --- Constructor access stuff ---
private void ConstructorAccessAlgorithm(ICodeCompletionObjectResolution sourceResolution, DefaultCodeCompletionResolution resolution) {
if (!sourceResolution.IsClassificationConsistent || sourceResolution.Count == 0) {
return;
}
ObjectResolutionItem item = sourceResolution.Representant;
CodeCompletionClassification cls = item.Object.Classification;
// Namespaces, members and type parameters yield no constructors.
if (!Utility.IsTypeDeclaration(cls)) {
// Constructors are only for types (at least the kind of types that can be instantiated :) )
return;
}
// Accessibility is judged from the representant's path, but constructors are listed from every
// declaration in the source resolution.
ResolutionConstructorLookupResult constructorResult = new ResolutionConstructorLookupResult(resolution, new Object(), item.SubstitutionMap, accessibilityStrategy.GetResolver(GetNamespaceOrTypePath(item), context.Object.Location.CompilationUnitSegment, context.Location));
foreach (ObjectResolutionItem objectRes in sourceResolution) {
ICodeCompletionContainer container = objectRes.Object.Container;
// Constructors are listed from every declaration's container, not only the representant's.
container.ListNontypeMembers(String.Empty, constructorResult);
}
}
// --- Extern alias resolution ---
private ICodeCompletionObjectResolution GetExternAliasCompilationUnit(string externAlias) {
// Extern aliases are handed to the origins object together with this resolver, so it can resolve
// in this resolver's context.
return origins.ExternAliasResolution(this, externAlias);
}
// --- Namespace or type path stuff ---
private NamespaceOrTypePath GetNamespaceOrTypePath(ObjectResolutionItem item) {
// Both helpers build the path in the object's own compilation unit and use the origins'
// compilation unit provider. This overload takes the map from the item itself.
return NamespaceOrTypePath.CreateInternal(item.Object, item.Object.Location.CompilationUnitSegment.CompilationUnit, item.SubstitutionMap, origins.CompilationUnitProvider);
}
private NamespaceOrTypePath GetNamespaceOrTypePath(ICodeCompletionObject ccObject, TypeSubstitutionMap scopeMap) {
// This overload takes the scope map from the caller, so the map must belong to ccObject's level in
// the declaration tree.
return NamespaceOrTypePath.CreateInternal(ccObject, ccObject.Location.CompilationUnitSegment.CompilationUnit, scopeMap, origins.CompilationUnitProvider);
}
// --- Special object stuff ---
// This does not really belong here, but is put here to simplify the algorithms...
private ICodeCompletionObjectResolution SystemObjectResolution {
get {
// Not cached: each access asks the origins object again.
return origins.SystemObjectResolution(this);
}
}
// -- Resolution result processing --
private ICodeCompletionNameResolution ResultNameResolution(ICodeCompletionResolution resolution) {
// An empty resolution maps to the shared empty name resolution. Otherwise only the first name
// entry is taken, which is the only entry when a concrete identifier was looked up.
if (resolution.Count == 0) {
return DefaultResolutions.EmptyNameResolution;
}
return resolution.Representant;
}
private ICodeCompletionObjectResolution ResultObjectResolution(ICodeCompletionResolution resolution) {
ICodeCompletionNameResolution nameResolution = ResultNameResolution(resolution);
// A name that resolved to nothing, or to mixed classifications, yields the empty resolution.
if (nameResolution.Count == 0 || !nameResolution.IsClassificationConsistent) {
return DefaultResolutions.EmptyObjectResolution;
}
// When the name holds a single object group, that group is returned directly, or the empty
// resolution if the group is empty.
if (nameResolution.Count == 1) {
ICodeCompletionObjectResolution resolution2 = nameResolution.Representant;
if (resolution2.Count > 0) {
// Ah, this can be the representant...
return resolution2;
} else {
return DefaultResolutions.EmptyObjectResolution;
}
}
// Several object groups under one name, for example overloads collected from several base levels,
// are combined in a union view instead of being copied.
return new UnionCodeCompletionObjectResolution(nameResolution);
}
}}
