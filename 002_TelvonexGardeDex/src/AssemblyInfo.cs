using System.Reflection;

[assembly: AssemblyTitle("Telvonex.GardeDex.UI")]
[assembly: AssemblyDescription("The GardeDex is a UI component of the Smart Client"
    + " that supports basic answer, hangup, call indicator"
    + " and request to door open.")]
[assembly: AssemblyCompany("MiraLia")]
[assembly: AssemblyProduct("Telvonex DoorStation plugin")]
[assembly: AssemblyVersion("1.5.48.0")]
