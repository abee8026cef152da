using System;

namespace ObsoleteStoragesManager.Attributes
{
    /// <summary>
    /// Marks the class of a plug-in assembly that Manager creates as a GUID updater for the 2024 storages (IGuidUpdaterFor24Revit).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GuidUpdaterFor24RevitAttribute : Attribute
    {
    }
}
