/*
 * Attribute placed on a module, at most once, that carries a single integer exposed as Version.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class VersionAttribute : Attribute
{
    public VersionAttribute(int order)
    {
        this.Version = order;
    }

    public readonly int Version;
}
