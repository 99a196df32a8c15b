/*
 * Exposes a type's base type and its counted list of interfaces.
 */
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionBaseTypes
	{
		ITypeLiteral BaseType
		{
			get;
		}
		
		ICountedEnumerable<ITypeLiteral> Interfaces
		{
			get;
		}
	}
}
