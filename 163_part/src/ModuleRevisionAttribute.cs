using System;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class ModuleRevisionAttribute : Attribute
{
    /// <summary>
    /// Only one instance is allowed per module.
    /// </summary>
    public readonly int Revision;

    public ModuleRevisionAttribute(int revision) => this.Revision = revision;
}
