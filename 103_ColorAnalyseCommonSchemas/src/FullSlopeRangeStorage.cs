using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;

/// <summary>
/// One analysis type of the first storage on an analysis shape: the type, the element it was made
/// on, its area and its ranges (the readers are in FullSlopeRangeStorage.Reader.cs).
/// </summary>
internal sealed partial class FullSlopeRangeStorage
{
    Schema schema;
    Guid schemaGUID = new Guid(ProjectGuid.FullSlopeRangeStorageGuid);

    public FullSlopeRangeStorage()
    {
    }
}
