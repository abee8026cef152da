using System;

namespace ObsoleteStoragesManager.Attributes
{
    /// <summary>
    /// Marks the class of a plug-in assembly that Manager creates as a cleaner of obsolete storages (ICleanerForObsoleteStorages).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CleanerForObsoleteStoragesAttribute : Attribute
    {
    }
}
