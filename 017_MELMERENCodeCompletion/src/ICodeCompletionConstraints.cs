/*
 * Holds a type parameter's kind constraint, constraint types and constructor constraint flag.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionConstraints
	{
		TypeConstraint TypeConstraint
		{
			get;
		}
		
		ICountedEnumerable<ITypeLiteral> ConstraintTypes
		{
			get;
		}
		
		bool ConstructorConstraint
		{
			get;
		}
	}
}
