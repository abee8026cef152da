using System;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// Holds the schema GUID used to find stored elements.
/// </summary>
internal sealed class SchemaGuidProvider : IElementFinder
{
    private Guid _schemaGuid = new Guid("00000000-0000-0000-0000-000000000000");
}
