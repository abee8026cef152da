using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal sealed class SchemaFilterProvider:CommandBuilder {
    private readonly ExtensibleStorageFilter storageFilter;
    private readonly Guid schemaGuid=new Guid(StringResources.pw(1176461610));

    public SchemaFilterProvider() {
        // The schema GUID field is initialised before the constructor body, so it is ready here.
        storageFilter=new ExtensibleStorageFilter(schemaGuid);
    }
}
