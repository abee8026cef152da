using System.Reflection;

[assembly: AssemblyVersion("15.2.0.0")]
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
