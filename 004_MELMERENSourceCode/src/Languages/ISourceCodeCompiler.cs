/*
 * Compiles source code according to the given options and returns standard CodeDom
 * CompilerResults.
 */
using System.CodeDom.Compiler;



namespace MELMEREN.SourceCode.Languages {
	public interface ISourceCodeCompiler {
		CompilerResults Compile(SourceCodeCompilerOptions options);
	}
}
