using System;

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
