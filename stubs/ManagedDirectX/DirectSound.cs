// Stands in for Managed DirectX: Microsoft.DirectX.DirectSound. The tree only imports the
// namespace (020) and uses none of its members; this marker type makes the namespace exist.
namespace Microsoft.DirectX.DirectSound
{
	internal static class NamespaceMarker
	{
	}
}
