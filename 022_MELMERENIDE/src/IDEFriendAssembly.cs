using System.Runtime.CompilerServices;

// The IDE's start (022_MELMERENIDE/IDE.csproj, assembly MELMEREN.IDE) calls
// IDEBackground.LoadServices(), which creates the shared IDE services (internal to this library)
// from inside it; the services the start creates itself are public.
[assembly: InternalsVisibleTo("MELMEREN.IDE")]

// The tests drive the IDE's internal debugger classes (CorDebugger, SolutionDebugRunBinder).
[assembly: InternalsVisibleTo("MELMEREN.Tests")]
