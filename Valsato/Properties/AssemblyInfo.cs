using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Valsato")]
[assembly: AssemblyProduct("Valsato")]
[assembly: InternalsVisibleTo("Valsato.Tests")]
