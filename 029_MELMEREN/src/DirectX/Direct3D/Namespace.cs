namespace MELMEREN.DirectX.Direct3D
{
	// Declares the namespace for the files that import it; it has no types of its own.
}
