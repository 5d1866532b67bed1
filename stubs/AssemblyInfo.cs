// Lets the tests make the calls that only a test may make (the app-store answer, engine resets).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]
