/*
 * A reference to an assembly, given by category and assembly name.
 */
using System.Reflection;
namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionReference
	{
		CodeCompletionReferenceCategory Category
		{
			get;
		}
		
		AssemblyName AssemblyName
		{
			get;
		}
	}
}
