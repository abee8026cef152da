using System.Reflection;

[assembly: AssemblyVersion("15.2.0.0")]
