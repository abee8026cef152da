/*
 * Builds one ExtensibleStorageFilter for the multilayer storage GUID at construction and keeps it,
 * so every caller of an instance shares the same filter.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Misc.ExstensionsNS;

internal sealed class StorageFilterProvider : IElementFilterSource
{
    private readonly ExtensibleStorageFilter _eSfilter;

    /// <summary>
    /// Field initializers run before the constructor body, so this GUID is already set when the
    /// filter is built.
    /// </summary>
    private readonly Guid guid = new Guid(SchemaFieldGuids.multilayerStorage_Guid);

    public StorageFilterProvider()
    {
        _eSfilter = new ExtensibleStorageFilter(guid);
    }
}
