using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MacDrive.Tests")]
