// Stands in for System.Speech: System.Speech.Synthesis.TtsEngine. The tree only imports the
// namespace (029 CreateNewTilesEventArgs.cs) and uses none of its members; this marker type makes
// the namespace exist.
namespace System.Speech.Synthesis.TtsEngine
{
	internal static class NamespaceMarker
	{
	}
}
