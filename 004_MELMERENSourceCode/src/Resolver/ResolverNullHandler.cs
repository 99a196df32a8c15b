/*
 * Callback signature in the resolver namespace that takes no arguments and returns nothing.
 */
namespace MELMEREN.SourceCode.Resolver {
	public delegate void ResolverNullHandler();
}
