/*
 * Holds the extensible-storage schema and the fixed GUID that identifies the slope range schema.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;

internal sealed partial class SlopeRangeSchemaHolder
{
    private Schema _schema;

    private Guid _schemaGuid = new Guid(ProjectGuid.SimpleSlopeRangeStorageGuid);
}
