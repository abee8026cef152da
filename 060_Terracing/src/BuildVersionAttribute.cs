/*
 * Module-level attribute that stores one integer build version; a module can carry it at most
 * once.
 */
using System;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
sealed class BuildVersionAttribute : Attribute
{
    public readonly int Version;

    public BuildVersionAttribute(int version)
    {
        Version = version;
    }
}
