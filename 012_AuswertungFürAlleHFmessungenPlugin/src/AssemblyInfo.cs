using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Calvitro.Tests")]
