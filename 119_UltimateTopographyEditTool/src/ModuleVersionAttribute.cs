using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Only one may be applied per module.
/// </summary>
[AttributeUsage(System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : System.Attribute
{
    public readonly int Version;

    public ModuleVersionAttribute(int version)
    {
        Version = version;
    }
}
