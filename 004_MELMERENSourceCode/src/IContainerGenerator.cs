namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Provides functionality needed by a code generator
	/// when generating the code for the container.
	/// </summary>
	public interface IContainerGenerator
	{
		/// <summary>
		/// Adds a macro to the generation.
		/// </summary>
    void AddCustomMacro(IGeneratorWriterMacro macro);
	}
}
