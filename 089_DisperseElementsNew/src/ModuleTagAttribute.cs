/*
 * Defines an attribute applied at most once per module, carrying one integer.
 */
using System;
using System.Reflection;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleTagAttribute : Attribute
{
    public readonly int Value;

    /// <summary>
    /// The version argument is stored unchanged in Value.
    /// </summary>
    public ModuleTagAttribute(int version)
    {
        Value = version;
    }
}
