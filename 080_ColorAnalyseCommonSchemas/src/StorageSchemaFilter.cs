/*
 * Builds one ExtensibleStorageFilter at construction, keyed by the GUID that GetSchemaGuid()
 * returns, to match elements carrying that extensible-storage schema.
 */
using System;
using Autodesk.Revit.DB.ExtensibleStorage;

/// <summary>
///     Фильтр элементов по схеме доп.хранилища
/// </summary>
internal sealed partial class StorageSchemaFilter : IElementFilterProvider
{
    private readonly ExtensibleStorageFilter _filter;

    private readonly Guid _schemaGuid = new Guid(StringResources.Get(-203470070));

    public StorageSchemaFilter()
    {
        _filter = new ExtensibleStorageFilter(GetSchemaGuid());
    }
}
