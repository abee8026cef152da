using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Storage schema GUID provider
/// </summary>
internal sealed class SchemaGuidProvider : IPreviewStore
{
    /// <summary>
    /// Storage schema GUID
    /// </summary>
    private Guid schemaGuid = new Guid("027ce1b7-a4ae-45ed-b704-d4bdde3c223f");
}
