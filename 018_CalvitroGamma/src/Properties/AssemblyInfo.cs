using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Mesprove")]
[assembly: AssemblyProduct("Mesprove")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Calvitro.Tests")]
