/*
 * Saves a string-to-string map in a single extensible-storage map field on a DataStorage element
 * and loads it back. SaveSettings gets or creates the schema, reuses the first DataStorage already
 * carrying it or creates a new one, and overwrites that element's entity. Revit changes need an
 * open transaction, so its caller must provide one. LoadSettings only looks things up and returns
 * an empty dictionary when the schema is not registered or no storage carries it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class SettingsMapStorage : IKeyValueStore
{
    private Guid schemaGuid = new Guid(StringDecoder.Decode(-934435287));

    public void SaveSettings(Document document, IDictionary<string, string> settings)
    {
        Entity entity = new Entity(this.GetOrCreateSchema());
        entity.Set<IDictionary<string, string>>(StringDecoder.Decode(-934435382), settings);
        this.GetOrCreateStorage(document).SetEntity(entity);
    }

    public IDictionary<string, string> LoadSettings(Document document)
    {
        Schema schema = this.LookupSchema();
        if (!this.IsValid(schema))
            return new Dictionary<string, string>();
        DataStorage storage = this.FindStorage(document);
        // The map is read from the first DataStorage that FindStorage returns.
        return storage == null ? new Dictionary<string, string>() : storage.GetEntity(schema).Get<IDictionary<string, string>>(StringDecoder.Decode(-934435382));
    }

    private Schema GetOrCreateSchema() => this.LookupSchema() ?? this.CreateSchema();

    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(this.schemaGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName(StringDecoder.Decode(-934435262));
        schemaBuilder.AddMapField(StringDecoder.Decode(-934435382), typeof (string), typeof (string));
        return schemaBuilder.Finish();
    }

    private Schema LookupSchema()
    {
        Schema schema = Schema.Lookup(this.schemaGuid);
        return !this.IsValid(schema) ? (Schema) null : schema;
    }

    private bool IsValid(Schema schema)
    {
        return schema != null && schema.IsValidObject && !schema.GUID.Equals(Guid.Empty);
    }

    private DataStorage GetOrCreateStorage(Document document) => this.FindStorage(document) ?? this.CreateStorage(document);

    /// <summary>
    /// A new DataStorage has no entity yet, so FindStorage finds it only after SaveSettings has set
    /// one.
    /// </summary>
    private DataStorage CreateStorage(Document document) => DataStorage.Create(document);

    private DataStorage FindStorage(Document document)
    {
        // OfClass narrows the search to DataStorage elements, and the filter keeps those that
        // carry an entity of this schema.
        return Enumerable.FirstOrDefault<Element>(new FilteredElementCollector(document).OfClass(typeof (DataStorage)).WherePasses((ElementFilter) new ExtensibleStorageFilter(this.schemaGuid))) as DataStorage;
    }
}
