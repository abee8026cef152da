using Autodesk.Revit.DB;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

/// <summary>
/// The find-my-host flag of the placement settings, under its own schema on an element or on the
/// document's data storage.
/// </summary>
internal static class StorageGuids2
{
    private static Schema _schemaBuilder;
    private static Guid _schemaGuid = new Guid("687DA376-60C6-4AA6-A3AB-513073F73FB1");
    private static Guid _dataStorageGuid = new Guid("31A40FB9-F82B-46C2-BB3E-1C75838FD1F1");

    /// <summary>
    /// One flag field; needs an open transaction.
    /// </summary>
    public static void SetToElement(Element element, bool value)
    {
        var entity = new Entity(GetSchema());
        entity.Set("IsFindMyHost", value);
        element.SetEntity(entity);
    }

    /// <summary>
    /// False when the element holds no flag.
    /// </summary>
    public static bool GetFromElement(Element element)
    {
        var entity = element.GetEntity(GetSchema());
        return entity != null && entity.IsValid() && entity.Get<bool>("IsFindMyHost");
    }

    /// <summary>
    /// The document keeps its flag on a data storage element; creating it needs an open transaction.
    /// </summary>
    public static void SetToDocument(Document doc, bool value)
    {
        SetToElement(FindStorage(doc) ?? DataStorage.Create(doc), value);
    }

    public static bool GetFromDocument(Document doc)
    {
        var storage = FindStorage(doc);
        return storage != null && GetFromElement(storage);
    }

    private static Schema GetSchema()
    {
        _schemaBuilder = Schema.Lookup(_schemaGuid);
        if (_schemaBuilder == null || !_schemaBuilder.IsValidObject)
        {
            var builder = new SchemaBuilder(_schemaGuid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("FindMyHostStorage");
            builder.AddSimpleField("IsFindMyHost", typeof(bool));
            _schemaBuilder = builder.Finish();
        }
        return _schemaBuilder;
    }

    private static DataStorage FindStorage(Document doc) =>
        new FilteredElementCollector(doc).OfClass(typeof(DataStorage)).WherePasses(new ExtensibleStorageFilter(_schemaGuid)).Cast<DataStorage>().FirstOrDefault();
}
