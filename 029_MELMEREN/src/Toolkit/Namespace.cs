namespace MELMEREN.Toolkit
{
	// Declares the namespace for the files that import it; it has no types of its own.
}
