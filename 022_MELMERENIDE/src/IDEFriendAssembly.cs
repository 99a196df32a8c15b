using System.Runtime.CompilerServices;

// The IDE's start (022_MELMERENIDE/IDE.csproj, assembly MELMEREN.IDE) creates the shared IDE
// services, which are internal to this library. IDEBackground.LoadServices() is meant to do that
// from inside the library; until IDEBackground builds, the start creates them itself.
[assembly: InternalsVisibleTo("MELMEREN.IDE")]

// The tests drive the IDE's internal debugger classes (CorDebugger, SolutionDebugRunBinder).
[assembly: InternalsVisibleTo("MELMEREN.Tests")]
