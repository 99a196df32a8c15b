/*
 * Holds a GeneralName and resolves it through the Resolver in the given context, wrapping the
 * resulting object resolution as a name resolution; the constructor rejects a null name.
 */
namespace MELMEREN.CodeCompletion
{
	#region Using Directives

	using System;


	#endregion

	public class NameTypeExpression
		:
		TypeExpression
	{
		private readonly GeneralName name;

		public NameTypeExpression(GeneralName name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			this.name = name;
		}

		public override ICodeCompletionNameResolution Resolve(
			ResolutionContext resolutionContext)
		{
			Resolver resolver = new Resolver(resolutionContext);
			return new ObjectCodeCompletionNameResolution(resolver.ResolveName(name));
		}

		public GeneralName Name
		{
			get
			{
				return name;
			}
		}
	}
}
