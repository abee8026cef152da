/*
 * An attribute that tags a module with one integer, at most once per module, and is not inherited.
 */
#region Usings

using System;

#endregion

/// <summary>
/// Метка модуля
/// </summary>
[AttributeUsage(
    AttributeTargets.Module,
    AllowMultiple = false,
    Inherited = false)]
internal sealed class ModuleTagAttribute : Attribute
{
    public readonly int Tag;

    public ModuleTagAttribute(int v)
    {
        Tag = v;
    }
}
