using System;

/// <summary>
/// Holds the schema GUID used to find stored elements.
/// </summary>
internal sealed class SchemaGuidProvider : IElementFinder
{
    private Guid _schemaGuid = new Guid("00000000-0000-0000-0000-000000000000");
}
