using System;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Holds the extension GUID for the key-value store.
/// </summary>
internal sealed class ExtensionGuidProvider : IKeyValueStore
{
    private Guid _extensionGuid = new Guid("00000000-0000-0000-0000-000000000000");
}
