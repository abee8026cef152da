using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal sealed class SchemaFilterProvider:CommandBuilder {
    // The schema GUID is a hidden string; it is read when the filter is first used, not when the
    // tool starts.
    private readonly Lazy<ExtensibleStorageFilter> storageFilter=new Lazy<ExtensibleStorageFilter>(() => new ExtensibleStorageFilter(new Guid(StringResources.pw(1176461610))));
    private ConversionContext lastContext;

    public SchemaFilterProvider() {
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
