using System.Runtime.CompilerServices;

// The tests (tests/Mobile) reach the client's internal classes.
[assembly: InternalsVisibleTo("ValnoVo.Tests")]
