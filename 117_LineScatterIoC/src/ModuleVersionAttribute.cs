using System;
namespace LineScatterIoC; // the line scatter tool's own classes: other parts hold global classes of the same names

/// <summary>
/// One per module; holds the Revit version number the module requires.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
    public readonly int Version;
    public ModuleVersionAttribute(int requiredRevitVersion)
    {
        Version = requiredRevitVersion;
    }

}
