/*
 * Supplies resolutions a Resolver starts from: the system object, array and nullable types,
 * keyword types and extern aliases, each built against the given resolver; also implementing type
 * names and the compilation unit provider.
 */
namespace MELMEREN.CodeCompletion
{
	public interface IResolverOrigins
	{
		ICompilationUnitProvider CompilationUnitProvider
		{
			get;
		}
		
		ICodeCompletionObjectResolution SystemObjectResolution(Resolver resolver);
		ICodeCompletionObjectResolution SystemArrayResolution(Resolver resolver);
		ICodeCompletionObjectResolution SystemNullableResolution(Resolver resolver, ITypeLiteral underlyingType);
		ICodeCompletionObjectResolution BuiltinTypeResolution(Resolver resolver, string keyword);
		ICodeCompletionObjectResolution ExternAliasResolution(Resolver resolver, string externAlias);
		
		GeneralName ImplementingTypeNameNullable(ITypeLiteral underlyingType);
		GeneralName ImplementingTypeNameBuiltin(string keyword);
	}
}
