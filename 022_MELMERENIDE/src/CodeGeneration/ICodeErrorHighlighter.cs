/*
 * A contract for showing parser errors for one project item at a code location, and for clearing
 * them again.
 */
using System.CodeDom.Compiler;

using MELMEREN.SourceCode.Project;
using MELMEREN.Parser;

namespace MELMEREN.IDE.CodeGeneration
{
	public interface ICodeErrorHighlighter
	{
		void Clear();

		void ShowErrors(System.Collections.Generic.List<ParserError> errors, MELMEREN.SourceCode.CodeLocation location, ProjectItem projectItem);
	}
}
