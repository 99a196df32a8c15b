/*
 * Callback signature that receives a search cache and one code object that was found.
 */
using MELMEREN.SourceCode;

namespace MELMEREN.Documentation
{
    public delegate void SearchResultFoundCallbackHandler(SearchCache cache, MELMEREN.SourceCode.ICodeObject result);
}
