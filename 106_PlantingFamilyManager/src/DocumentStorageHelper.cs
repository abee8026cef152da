/*
 * Stores named string values on Revit elements through extensible storage, under one schema with
 * ten string fields named UpdaterField0 to UpdaterField9. Document-level reads and writes use the
 * first DataStorage element that carries an entity of that schema. A write creates that element
 * when none exists, while a read returns an empty string instead. Every read or write looks the
 * schema up again by its GUID and builds it only when the lookup finds nothing or finds an object
 * that is no longer valid.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

internal static class DocumentStorageHelper {
    /// <summary>
    /// Overwritten by each GetSchema call, so it only holds the latest lookup result.
    /// </summary>
    private static Schema _storageSchema;
    private static Guid _storageGuid = new Guid(StringLookup.ke(726345634));

    private static Schema GetSchema() {
        _storageSchema = Schema.Lookup(_storageGuid);
        if (_storageSchema == null || !_storageSchema.IsValidObject) {
            CreateSchema();
        }
        return _storageSchema;
    }

    private static void CreateSchema() {
        var schemaBuilder = new SchemaBuilder(_storageGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("StorageNewGenerator");
        for (int i = 0; i < 10; i++) {
            schemaBuilder.AddSimpleField("UpdaterField" + i.ToString(), typeof(string));
        }
        _storageSchema = schemaBuilder.Finish();
    }

    public static string ReadString(Element elementWithData, string nameField) {
        try {
            _storageSchema = GetSchema();
            var dataEntity = elementWithData.GetEntity(_storageSchema);
            if (!IsValid(dataEntity)) {
                return string.Empty;
            }
            // Any exception here, from the lookup or from Get, gives an empty string, so callers
            // cannot tell a failure from a stored empty value.
            return dataEntity.Get<string>(nameField);
        }
        catch {
            return string.Empty;
        }
    }

    /// <summary>
    /// Must run inside an open transaction on the element's document, since SetEntity changes the
    /// model. An existing entity is reused, so the other nine fields keep their values.
    /// </summary>
    public static void WriteString(Element elementWithData, string nameField, string value) {
        _storageSchema = GetSchema();
        var storageEntity = elementWithData.GetEntity(_storageSchema);
        if (!IsValid(storageEntity)) {
            storageEntity = new Entity(_storageSchema);
        }
        storageEntity.Set(nameField, value);
        elementWithData.SetEntity(storageEntity);
    }

    public static void WriteString(Document doc, string nameField, string value) {
        var storageElement = GetStorage(doc);
        WriteString(storageElement, nameField, value);
    }

    public static string ReadString(Document doc, string nameField) {
        var storageElement = GetStorageIfExists(doc);
        if (storageElement == null) { return string.Empty; }
        return ReadString(storageElement, nameField);
    }

    private static DataStorage GetStorage(Document doc) {
        var storageElement = GetStorageIfExists(doc);
        return storageElement ?? CreateStorage(doc);
    }

    private static DataStorage CreateStorage(Document doc) {
        return DataStorage.Create(doc);
    }

    private static DataStorage GetStorageIfExists(Document doc) {
        return new FilteredElementCollector(doc)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_storageGuid))
            .Cast<DataStorage>()
            .FirstOrDefault();
    }

    internal static Guid GetSchemaGuid() {
        return _storageGuid;
    }

    private static bool IsValid(Entity entity) {
        return entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
    }
}
