/*
 * Declares find, replace, replace-all and match counting, each driven by a provider that carries
 * the search settings; one counting overload also takes cancel event arguments.
 */
using System.ComponentModel;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IFindAndReplaceController {
        int CountMatches(IFindAndReplaceProvider provider);
        int CountMatches(IFindAndReplaceProvider provider, CancelEventArgs e);
        void Find(IFindAndReplaceProvider provider);
        void Replace(IFindAndReplaceProvider provider);
        void ReplaceAll(IFindAndReplaceProvider provider);
        void CancelStopCoordinates(IFindAndReplaceProvider provider);
    }
}
