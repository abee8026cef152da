/*
 * Stores extraction options in the Revit document as one JSON string on a DataStorage element,
 * under a fixed extensible-storage schema. SaveSelection looks up the schema or builds it, reuses
 * the first DataStorage that carries the schema or creates one, and then writes a new entity.
 * Saving creates elements and sets entities, so it needs an open transaction. LoadSelection never
 * creates anything: it returns default options when the schema is missing or invalid, when no
 * storage carries it, or when the entity fails validation. Otherwise it parses the stored JSON.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

class SelectionStorage : IContourWriter
{
    /// <summary>
    /// Stored data is found only through this GUID, so changing it leaves earlier saved options
    /// unreadable.
    /// </summary>
    private readonly Guid _schemaId = new Guid("65B4178D-125A-4923-8C09-EA8856EE7D11");

    public void SaveSelection(Document document, ExtractionOptions x)
    {
        var schema = GetSchema();
        var storage = GetStorage(document);

        var entity = new Entity(schema);
        var selectionType = x.ToJson();
        // The field name must match the field added in BuildSchema and the one read in
        // LoadSelection.
        entity.Set("SelectionType", selectionType);
        
        storage.SetEntity(entity);
    }

    private Schema GetSchema()
    {
        var existingSchema = Schema.Lookup(_schemaId);
        // A schema can be found but no longer valid, and that case is treated the same as a
        // missing one.
        if (existingSchema == null || !existingSchema.IsValidObject)
        {
            existingSchema = BuildSchema();
        }

        return existingSchema;
    }

    private Schema BuildSchema()
    {
        var schemaBuilder = new SchemaBuilder(_schemaId);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("ExtractSurfaceContours");
        // The schema has a single string field, so all options go through the JSON text.
        schemaBuilder.AddSimpleField("SelectionType", typeof(string));
        return schemaBuilder.Finish();
    }

    private Element GetStorage(Document document)
    {
        return GetExistingStorage(document) ?? CreateStorage(document);
    }

    private bool IsValidEntity(Entity entity)
    {
        // The entity must exist, be valid and belong to this schema before its field is read.
        return entity != null && entity.IsValid() && entity.IsValidObject && entity.SchemaGUID.Equals(_schemaId);
    }

    private Element CreateStorage(Document document)
    {
        return DataStorage.Create(document);
    }

    private Element GetExistingStorage(Document document)
    {
        var existingExtensibleStorageFilter = new ExtensibleStorageFilter(_schemaId);
        // Only the first DataStorage carrying this schema is used, and the result is null when
        // none exists.
        var existingStorage = new FilteredElementCollector(document).OfClass(typeof(DataStorage)).WherePasses(existingExtensibleStorageFilter).FirstElement();
        return existingStorage;
    }
    public ExtractionOptions LoadSelection(Document document)
    {
        var schema = Schema.Lookup(_schemaId);
        if (!IsValidSchema(schema))
        {
            return ExtractionOptions.CreateDefault();
        }
        var storage = GetExistingStorage(document);
        if (storage == null)
        {
            return ExtractionOptions.CreateDefault();
        }
       
        var entity = storage.GetEntity(schema);
        if (!IsValidEntity(entity))
        {
            return ExtractionOptions.CreateDefault();
        }
        var fieldValue = entity.Get<string>("SelectionType");
        return ExtractionOptions.FromJson(fieldValue);
    }

    private bool IsValidSchema(Schema schema)
    {
        // An empty GUID also counts as an invalid schema.
        return schema != null && schema.IsValidObject && !schema.GUID.Equals(Guid.Empty);
    }
}
