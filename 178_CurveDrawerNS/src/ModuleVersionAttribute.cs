using System;

/// <summary>
/// Applies to a module, at most once.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleVersionAttribute : Attribute
{
    public readonly int Version;
    public ModuleVersionAttribute(int version) => Version = version;
}
