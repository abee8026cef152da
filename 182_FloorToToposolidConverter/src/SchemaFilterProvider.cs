using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal sealed class SchemaFilterProvider:CommandBuilder {
    private readonly ExtensibleStorageFilter storageFilter;
    private readonly Guid schemaGuid=new Guid(StringResources.pw(1176461610));
    private ConversionContext lastContext;

    public SchemaFilterProvider() {
        // The schema GUID field is initialised before the constructor body, so it is ready here.
        storageFilter=new ExtensibleStorageFilter(schemaGuid);
    }


    /// <summary>
    /// The settings of the last run in the same document, or the defaults for it.
    /// </summary>
    public ConversionContext Build(Document document) {
        return lastContext!=null&&lastContext.GetDocument()==document ? lastContext : ConversionContext.Create(document);
    }


    public void SetView(ConversionContext context) {
        lastContext=context;
    }
}
