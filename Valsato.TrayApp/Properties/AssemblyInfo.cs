using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Valsato.Tests")]
