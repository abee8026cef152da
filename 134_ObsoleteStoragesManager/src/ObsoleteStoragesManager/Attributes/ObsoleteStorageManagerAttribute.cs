using System;

namespace ObsoleteStoragesManager.Attributes
{
    /// <summary>
    /// Marks the class of a plug-in assembly that Manager creates as an obsolete storage manager (IObsoleteStorageManager).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ObsoleteStorageManagerAttribute : Attribute
    {
    }
}
