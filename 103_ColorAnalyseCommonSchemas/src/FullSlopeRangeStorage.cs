using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;

/// <summary>
/// Holds only a schema GUID and an unset schema field, and exposes no members.
/// </summary>
internal sealed class FullSlopeRangeStorage
{
    Schema schema;
    Guid schemaGUID = new Guid(ProjectGuid.FullSlopeRangeStorageGuid);

    public FullSlopeRangeStorage()
    {
    }
}
