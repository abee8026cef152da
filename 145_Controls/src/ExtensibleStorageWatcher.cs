using System;
using Autodesk.Revit.DB.ExtensibleStorage;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Watches the model for elements that carry extensible storage under the schema GUID held in
/// schemaGuid.
/// </summary>
internal sealed class ExtensibleStorageWatcher : IToposolidAttacher
{
    readonly ExtensibleStorageFilter storageFilter;
    /// <summary>
    /// The GUID text comes from ConstantDecoder at construction, so every instance filters on the
    /// same schema.
    /// </summary>
    Guid schemaGuid = new Guid(ConstantDecoder.Decode(609445532));

    public ExtensibleStorageWatcher() : base()
    {
        // The filter is built from schemaGuid in the constructor, so the field initializer must
        // run first; C# runs field initializers before the constructor body.
        storageFilter = new ExtensibleStorageFilter(schemaGuid);
    }
}
