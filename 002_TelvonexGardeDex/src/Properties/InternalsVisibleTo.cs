using System.Runtime.CompilerServices;

// The assembly attributes are not generated (AssemblyInfo.cs has them), so these are written here: the tests and the
// example that plays the host's part use the plug-in's internal types.
[assembly: InternalsVisibleTo("GardeDex.Tests")]
[assembly: InternalsVisibleTo("SmartClient")]
