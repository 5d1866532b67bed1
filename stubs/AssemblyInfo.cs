// Lets the tests make the calls that only a test may make (the app-store answer, engine resets),
// and the example, which does the engine's scene loading, create assets (materials, clips) and set
// the serialized values that Unity's loader would.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("Example")]
