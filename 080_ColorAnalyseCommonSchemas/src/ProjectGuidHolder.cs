/*
 * Parses a GUID from the ProjectGuid.Storage_2022_Guid constant and keeps it for each instance.
 */
using System;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed class ProjectGuidHolder : IEnvRangeStore
{
    private Guid _rangesHolderGuid = new Guid(ProjectGuid.Storage_2022_Guid);
}
