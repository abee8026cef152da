using System;

namespace CurbRampCreator; // the curb ramp tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Only one of these can be applied per module, and it is not inherited.
/// </summary>
[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleIdAttribute : Attribute
{
    public readonly int ModuleId;

    public ModuleIdAttribute(int moduleId)
    {
        ModuleId = moduleId;
    }
}
