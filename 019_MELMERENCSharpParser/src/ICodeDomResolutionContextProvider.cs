/*
 * Declares a contract that returns a resolution context for given text coordinates.
 */
namespace MELMEREN.CSharpParser
{
    using MELMEREN.SourceCode;
    using MELMEREN.CodeCompletion;

    public interface ICodeDomResolutionContextProvider
    {
        ResolutionContext GetResolutionContext(TextCoordinates coordinates);
    }
}
