using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("Valsato.Model.BuilderUI")]
[assembly: AssemblyProduct("Valsato")]
[assembly: InternalsVisibleTo("Valsato.Tests")]
