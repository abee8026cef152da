/*
 * Module-level attribute, allowed once and not inherited, that carries one integer revision
 * number.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleRevisionAttribute : Attribute
{
    public readonly int Revision;

    public ModuleRevisionAttribute(int revision)
    {
        Revision = revision;
    }
}
